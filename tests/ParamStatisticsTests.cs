/*
 * Checks the run statistics of object parameters and resources by building one scenario in the
 * test database and querying it. MakeRun makes a chain of two processes, puts work parameters,
 * resources and an object on their operations, runs the simulation under a fresh key, then changes
 * A's Температура and Загрузка and saves a third token's samples for A alone. Each fact builds its
 * own run with its own key and compares the summed figures, the listings of non-summed items and
 * their average, maximum and minimum against values worked out by hand. The work list table
 * T_LIST_PROC_RUN and a run key with no run are tested on their own.
 */
using System;
using System.Data;
using System.Linq;
using GaldaZa;
using Xunit;
using static Tests.Make;

namespace Tests
{
    // Run statistics of object parameters and resources (MODEL_SUM_PARAM_FOR_REPORT, Cl_MODEL_NONSUM_PARAM_FOR_REPORT)
    // over a run of a chain of two processes: the run samples the working parameters and resources of each operation
    // for each token (two batches); a third token reached only the first process (sampled as the simulator does,
    // after its parameter and resource were changed)
    public class ParamStatisticsTests
    {
        /// <summary>
        /// Connection string passed to every call, so all facts share one database and keep apart
        /// only through fresh names and keys.
        /// </summary>
        private static readonly string Cs = Db.ConnectionString;

        // the run: A (Партия -> Проверка -> Проверено) then B (Проверено -> Упаковка -> Упаковано).
        // Per token: Масса (summed) 5 kg in A, 3 kg in B; Температура (not summed) 20 C in A, 26 C for token 3;
        // Сварщик (summed) 2 h in A, 1 h in B; Загрузка (not summed) 80 % in A, 50 % for token 3.
        internal class Run
        {
            /// <summary>
            /// Run key that every report query below filters on; it comes from
            /// SimulationTests.NewKey.
            /// </summary>
            public string Key;
            /// <summary>
            /// Ids of the two processes, their input events, operations and output events, and of
            /// the object whose parameters are sampled.
            /// </summary>
            public long ProcA, ProcB, InA, OpA, OutA, InB, OpB, OutB, Obj;
        }

        /// <summary>
        /// Parameters and resources must sit on the operations before ModelingRun so the run
        /// samples them for both tokens; the changes made after the run reach only the samples
        /// saved for token 3.
        /// </summary>
        internal static Run MakeRun()
        {
            // A fresh id in every name keeps this run's processes and events apart from those of
            // other facts in the same database.
            string tag = NewId().ToString();
            // Process A; elements 1 to 4 of the array are taken as its process, input event,
            // operation and output event.
            long[] m = SimulationTests.Model(tag);
            // Process B starts from the event named "Проверено " + tag, the name of A's output,
            // which is what joins the two processes into a chain.
            long[] b = StatisticsTests.Step("Упаковщик " + tag, "Упаковка " + tag, "Проверено " + tag, "Упаковка", 20, "Упаковано " + tag, 5,
                "Упаковка партии");
            var r = new Run { ProcA = m[1], InA = m[2], OpA = m[3], OutA = m[4], ProcB = b[1], InB = b[2], OpB = b[3], OutB = b[4],
                Obj = NewId(), Key = SimulationTests.NewKey() };

            Cl_OBJECT_OPERATION.INSERT_OBJECT(Cs, r.Obj, "Деталь", 2);
            // The leading 1 or 0 of each #-separated item marks Масса as summed and Температура as
            // not summed.
            Assert.Equal(0, Cl_OBJECT_OPERATION.WRITE_OBJECT_WORK_PARAM_FOR_OPERATION(Cs, r.OpA, r.Obj, r.Obj, "1@Масса@кг@5@5# 0@Температура@C@20@20"));
            Assert.Equal(0, Cl_OBJECT_OPERATION.WRITE_OBJECT_WORK_PARAM_FOR_OPERATION(Cs, r.OpB, r.Obj, r.Obj, "1@Масса@кг@3@3"));
            // The last argument marks the resource as summed (1) or not (0), matching Сварщик and
            // Загрузка in the class comments.
            Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, r.ProcA, r.OpA, "Сварщик", "ч", 2, 2, 1);
            Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, r.ProcA, r.OpA, "Загрузка", "%", 80, 80, 0);
            Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, r.ProcB, r.OpB, "Сварщик", "ч", 1, 1, 1);

            // The run must report "ok"; everything after it builds on the samples of its two
            // tokens.
            Assert.Equal("ok", CL_NEW_MODELING_RUN.ModelingRun(Cs, r.Key, r.InA, 1000, 2, 30, 2, 1, "0", 1));

            // A's parameters are deleted and written again so Масса stays 5 while Температура
            // becomes 26 for token 3.
            Assert.Equal(0, Cl_OBJECT_OPERATION.DELETE_WORK_PARAM_FOR_OPERATION(Cs, r.OpA));
            Assert.Equal(0, Cl_OBJECT_OPERATION.WRITE_OBJECT_WORK_PARAM_FOR_OPERATION(Cs, r.OpA, r.Obj, r.Obj, "1@Масса@кг@5@5# 0@Температура@C@26@26"));
            // The resource list is split on '$' into items and on '@' into fields; the fifth field
            // of the Загрузка item is used as the id of the row to update.
            string load = Cl_OBJECT_OPERATION.StringListRESOURCE_OPERATION(Cs, r.OpA.ToString()).Split('$').Single(s => s.StartsWith("Загрузка@"));
            Assert.Equal(0, Cl_OBJECT_OPERATION.UPDATE_RESOURCE_OPERATION(Cs, Convert.ToInt64(load.Split('@')[4]), "Загрузка", "%", 50, 50, 0));
            // Saves A's parameters and resources as samples for token 3, which never reaches B.
            Assert.Equal(0, Cl_OBJECT_OPERATION.SAVE_PARAM_OBJECT_FOR_OPERATION_TO_RUN(Cs, r.Key, r.ProcA, r.OpA, 3));
            Assert.Equal(0, Cl_OBJECT_OPERATION.SAVE_RESOURCE_FOR_OPERATION_TO_RUN(Cs, r.Key, r.ProcA, r.OpA, 3, 0, 0));
            return r;
        }

        [Fact]
        public void ChainOfRunPlanIsListedFromItsInputToItsOutput()
        {
            Run r = MakeRun();
            // A's only input event comes back as its id in text.
            Assert.Equal(r.InA.ToString(), Cl_MODEL_SUM_PARAM_FOR_REPORT.ListInputEventForProc(Cs, r.ProcA));
            // A's output launches B's input: they share a code on the run's plan
            var chain = Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_LIST_PROC_OF_MODELING_CHAIN(Cs, r.Key, r.InA, r.OutB);
            Assert.Equal(new[] { r.ProcA, r.ProcB }, chain.Select(p => p.propID1));
            // Each process of the chain carries its own propID2.
            Assert.NotEqual(chain[0].propID2, chain[1].propID2);
            // The list used for summed parameters gives the same processes in the same order.
            Assert.Equal(new[] { r.ProcA, r.ProcB }, Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_LIST_PROC_OF_MODELING_FOR_SUM_PARAM(Cs, r.Key, r.InA, r.OutB).Select(p => p.propID1));
            // the chain ends at the process of its output; none when its input is not on the way there
            Assert.Equal(new[] { r.ProcA }, Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_LIST_PROC_OF_MODELING_CHAIN(Cs, r.Key, r.InA, r.OutA).Select(p => p.propID1));
            // With the ends swapped there is no path, so the list is empty.
            Assert.Empty(Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_LIST_PROC_OF_MODELING_CHAIN(Cs, r.Key, r.InB, r.OutA));
        }

        [Fact]
        public void SummedParameterIsTakenPerTokenAlongChainAndOverTheRun()
        {
            Run r = MakeRun();
            // per token 5 + 3, 5 + 3 and 5 (token 3 only in A)
            Assert.Equal(F4(5), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_MIN_SUM_PARAM_FOR_CHAIN(Cs, r.Key, r.InA, r.OutB, "Масса", "кг"));
            Assert.Equal(F4(8), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_MAX_SUM_PARAM_FOR_CHAIN(Cs, r.Key, r.InA, r.OutB, "Масса", "кг"));
            Assert.Equal(F4(7), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_AVG_SUM_PARAM_FOR_CHAIN(Cs, r.Key, r.InA, r.OutB, "Масса", "кг"));
            // a chain from B's input: A comes before it and is left out
            Assert.Equal(F4(3), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_MIN_SUM_PARAM_FOR_CHAIN(Cs, r.Key, r.InB, r.OutB, "Масса", "кг"));
            Assert.Equal(F4(3), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_AVG_SUM_PARAM_FOR_CHAIN(Cs, r.Key, r.InB, r.OutB, "Масса", "кг"));
            // no chain from B's input to A's output, a parameter that is not summed, a unit that is not its own: nothing
            Assert.Equal(F4(0), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_MAX_SUM_PARAM_FOR_CHAIN(Cs, r.Key, r.InB, r.OutA, "Масса", "кг"));
            Assert.Equal(F4(0), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_MAX_SUM_PARAM_FOR_CHAIN(Cs, r.Key, r.InA, r.OutB, "Температура", "C"));
            Assert.Equal(F4(0), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_MAX_SUM_PARAM_FOR_CHAIN(Cs, r.Key, r.InA, r.OutB, "Масса", "г"));

            // These take no endpoints and cover all tokens of the run, giving the same 5, 8 and 7.
            Assert.Equal(F4(5), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_MIN_SUM_PARAM_FOR_CHAIN_TOKEN(Cs, r.Key, "Масса", "кг"));
            Assert.Equal(F4(8), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_MAX_SUM_PARAM_FOR_CHAIN_TOKEN(Cs, r.Key, "Масса", "кг"));
            Assert.Equal(F4(7), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_AVG_SUM_PARAM_FOR_CHAIN_TOKEN(Cs, r.Key, "Масса", "кг"));
            // the list of processes that the report built is taken as it is
            var list = new DataTable();
            list.Columns.Add("ID_PROC", typeof(long));
            list.Columns.Add("H_KOD", typeof(int));
            list.Rows.Add(r.ProcB, 2);
            // Only B is on the list, so the average is B's 3 per token although the endpoints span
            // A as well.
            Assert.Equal(F4(3), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_AVG_SUM_PARAM_FOR_CHAIN_FROM_XP(Cs, r.Key, r.InA, r.OutB, "Масса", "кг", list));
        }

        [Fact]
        public void SummedResourceIsTakenOverListOfProcesses()
        {
            Run r = MakeRun();
            // The processes of the chain are joined by '='.
            string both = r.ProcA + "=" + r.ProcB;
            // per token 2 + 1, 2 + 1 and 2
            Assert.Equal(F4(2), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_MIN_SUM_RESOURCE_OPERATION_FOR_CHAIN(Cs, r.Key, "Сварщик", "ч", both));
            Assert.Equal(F4(3), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_MAX_SUM_RESOURCE_OPERATION_FOR_CHAIN(Cs, r.Key, "Сварщик", "ч", both));
            // Token totals 3, 3 and 2 average to 8 / 3.
            Assert.Equal(F4(8.0 / 3), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_AVG_SUM_RESOURCE_OPERATION_FOR_CHAIN(Cs, r.Key, "Сварщик", "ч", both));
            // The total over all tokens is 3 + 3 + 2 = 8.
            Assert.Equal(F4(8), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_SUM_RESOURCE_OPERATION_FOR_CHAIN(Cs, r.Key, "Сварщик", "ч", both));
            // B alone gives 1 h for each of its two tokens.
            Assert.Equal(F4(2), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_SUM_RESOURCE_OPERATION_FOR_CHAIN(Cs, r.Key, "Сварщик", "ч", r.ProcB.ToString()));
            // Загрузка is not summed, so it adds nothing.
            Assert.Equal(F4(0), Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_SUM_RESOURCE_OPERATION_FOR_CHAIN(Cs, r.Key, "Загрузка", "%", both));
        }

        [Fact]
        public void WorkListOfProcessesIsEmptiedAndWritten()
        {
            long a = NewId(), b = NewId();
            // The table holds no run key, so it is emptied first and the count checks against a
            // known state.
            Cl_MODEL_SUM_PARAM_FOR_REPORT.TRUNCATE_TableListProcRun(Cs);
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM T_LIST_PROC_RUN")));
            Assert.Equal(0, Cl_MODEL_SUM_PARAM_FOR_REPORT.INSERT_MODELING_TableListProcRun(Cs, a, 1));
            Assert.Equal(0, Cl_MODEL_SUM_PARAM_FOR_REPORT.INSERT_MODELING_TableListProcRun(Cs, b, 2));
            // Read back in ID_AUX order, the rows keep their insertion order as ID_PROC:H_KOD
            // pairs.
            Assert.Equal(a + ":1 " + b + ":2", Db.Scalar("SELECT STRING_AGG(ID_PROC || ':' || H_KOD, ' ' ORDER BY ID_AUX) FROM T_LIST_PROC_RUN"));
            Cl_MODEL_SUM_PARAM_FOR_REPORT.TRUNCATE_TableListProcRun(Cs);
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM T_LIST_PROC_RUN")));
        }

        [Fact]
        public void NonSummedItemsOfRunAreListedByProcessOperationAndObject()
        {
            Run r = MakeRun();
            // The process name is read straight from T_BP to build the expected "name@id" item.
            string procA = (string)Db.Scalar("SELECT NAME_BP FROM T_BP WHERE ID_BP = @p", "@p", r.ProcA);
            // B samples no non-summed item
            Assert.Equal(procA + "@" + r.ProcA, Cl_MODEL_NONSUM_PARAM_FOR_REPORT.StringListProcForNonSumParamRun(Cs, r.Key));
            Assert.Equal(procA + "@" + r.ProcA, Cl_MODEL_NONSUM_PARAM_FOR_REPORT.StringListProcForNonSumResource(Cs, r.Key));
            Assert.Equal("Проверка партии@" + r.OpA, Cl_MODEL_NONSUM_PARAM_FOR_REPORT.StringListOperationProcForNonSumParamRun(Cs, r.Key, r.ProcA));
            Assert.Equal("Проверка партии@" + r.OpA, Cl_MODEL_NONSUM_PARAM_FOR_REPORT.StringListOperationProcForNonSumResourceRun(Cs, r.Key, r.ProcA));
            // B has no non-summed parameter, so the list is an empty string.
            Assert.Equal("", Cl_MODEL_NONSUM_PARAM_FOR_REPORT.StringListOperationProcForNonSumParamRun(Cs, r.Key, r.ProcB));
            Assert.Equal("Деталь@" + r.Obj, Cl_MODEL_NONSUM_PARAM_FOR_REPORT.StringListObjectOperationForNonSumParamRun(Cs, r.Key, r.OpA));
            Assert.Equal("Температура@C", Cl_MODEL_NONSUM_PARAM_FOR_REPORT.StringListNonSumParamForObjectOfOperationRun(Cs, r.Key, r.OpA, r.Obj));
            Assert.Equal("Загрузка@%", Cl_MODEL_NONSUM_PARAM_FOR_REPORT.StringListNonSumResourceOfOperationRun(Cs, r.Key, r.OpA));
            // A key with no run lists nothing and throws no exception, unlike the figures at the
            // end.
            Assert.Equal("", Cl_MODEL_NONSUM_PARAM_FOR_REPORT.StringListProcForNonSumParamRun(Cs, SimulationTests.NewKey()));

            // what remains to report of an operation: one parameter and one resource of A, nothing of B
            Assert.Equal(1, Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_COUNT_OPERATION_FOR_NONSUM_PARAM_RUN(Cs, r.Key, r.ProcA, r.OpA));
            Assert.Equal(1, Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_COUNT_OPERATION_FOR_NONSUM_RESOURCE_RUN(Cs, r.Key, r.ProcA, r.OpA));
            Assert.Equal(0, Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_COUNT_OPERATION_FOR_NONSUM_PARAM_RUN(Cs, r.Key, r.ProcB, r.OpB));
            Assert.Equal(0, Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_COUNT_OPERATION_FOR_NONSUM_RESOURCE_RUN(Cs, r.Key, r.ProcB, r.OpB));
        }

        [Fact]
        public void NonSummedItemIsAveragedAndBoundedOverItsSamples()
        {
            Run r = MakeRun();
            // Температура 20, 20, 26; Загрузка 80, 80, 50
            Assert.Equal(F4(22), Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_AVG_NONSUM_PARAM_FOR_OPERATION(Cs, r.Key, r.ProcA, r.OpA, r.Obj, " Температура ", "C"));
            Assert.Equal(F4(26), Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_MAX_NONSUM_PARAM_FOR_OPERATION(Cs, r.Key, r.ProcA, r.OpA, r.Obj, "Температура", "C"));
            Assert.Equal(F4(20), Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_MIN_NONSUM_PARAM_FOR_OPERATION(Cs, r.Key, r.ProcA, r.OpA, r.Obj, "Температура", "C"));
            // (80 + 80 + 50) / 3 = 70, with 50 the value saved for token 3.
            Assert.Equal(F4(70), Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_AVG_NONSUM_RESOURCE_FOR_OPERATION(Cs, r.Key, r.ProcA, r.OpA, "Загрузка", "%"));
            Assert.Equal(F4(80), Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_MAX_NONSUM_RESOURCE_FOR_OPERATION(Cs, r.Key, r.ProcA, r.OpA, "Загрузка", "%"));
            Assert.Equal(F4(50), Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_MIN_NONSUM_RESOURCE_FOR_OPERATION(Cs, r.Key, r.ProcA, r.OpA, "Загрузка", "%"));
            // a summed parameter is not one of them
            Assert.Equal(F4(0), Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_MAX_NONSUM_PARAM_FOR_OPERATION(Cs, r.Key, r.ProcA, r.OpA, r.Obj, "Масса", "кг"));
        }

        [Fact]
        public void FiguresOfRunThatIsNotThereAreRefused()
        {
            // A fresh key that no run uses.
            string key = SimulationTests.NewKey();
            // Both figure queries reject a key with no run by throwing an ApplicationException
            // whose message names that key.
            Assert.Contains(key, Assert.Throws<ApplicationException>(() =>
                Cl_MODEL_SUM_PARAM_FOR_REPORT.GET_AVG_SUM_PARAM_FOR_CHAIN_TOKEN(Cs, key, "Масса", "кг")).Message);
            Assert.Contains(key, Assert.Throws<ApplicationException>(() =>
                Cl_MODEL_NONSUM_PARAM_FOR_REPORT.GET_MIN_NONSUM_RESOURCE_FOR_OPERATION(Cs, key, 1, 2, "Загрузка", "%")).Message);
        }
    }
}

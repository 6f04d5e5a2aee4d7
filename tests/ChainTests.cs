using System;
using System.Collections.Generic;
using System.Linq;
using GaldaZa;
using Xunit;
using static Tests.Make;

namespace Tests
{
    // Chains of processes in a modelling run (Cl_MODEL_GRAF_CHAIN): the processes of a chain, its roles and their
    // loads, its labour cost, the finished events, the times in the queues, the start event of the whole process
    public class ChainTests
    {
        private static readonly string Cs = Db.ConnectionString;

        // A chain of two processes, batches 30 s apart from 30 s on: the checker (one workplace, pay 8200-16400) checks a
        // batch 60 s and passes it on 10 s later ("Проверено"), which starts the packer's process (two workplaces, piece
        // pay 16400-32800): packing 40 s, "Упаковано" 10 s later. With two batches: token 1 checked 30..100, packed
        // 100..150; token 2 waits 60..100, checked 100..170, packed 170..220.
        private sealed class Chain
        {
            public string Key, Tag;
            public long PostA, A, Start, Checked, PostB, B, Input, Packed;
        }

        private static Chain RunChain(int batches)
        {
            // The fresh id is put into every name, so the run's rows match only this chain.
            string tag = NewId().ToString();
            long[] m = SimulationTests.Model(tag);
            long[] p = Packing(tag, 40);
            var c = new Chain { Tag = tag, PostA = m[0], A = m[1], Start = m[2], Checked = m[4],
                PostB = p[0], B = p[1], Input = p[2], Packed = p[4] };
            SimulationTests.OutputDelay(c.Packed, "Упаковано " + tag, 10, 10);
            // no job writes the pay of a post or its kind
            Db.Scalar("UPDATE T_POST SET PAY_FROM_POSITION = 8200, PAY_FROM_POSITION_UP = 16400 WHERE ID_POST = @p", "@p", c.PostA);
            Db.Scalar("UPDATE T_POST SET PAY_FROM_POSITION = 16400, PAY_FROM_POSITION_UP = 32800, SALARY_TYPE = 2 WHERE ID_POST = @p", "@p", c.PostB);
            c.Key = SimulationTests.NewKey();
            // With the start event, 30 s between batches and the batch count; "ok" means the run
            // finished.
            Assert.Equal("ok", CL_NEW_MODELING_RUN.ModelingRun(Cs, c.Key, c.Start, 1000, 2, 30, batches, 1, "0", 1));
            return c;
        }

        // the packer's process (two workplaces): "Проверено" -> packing -> "Упаковано"; the ids of the post, the process,
        // the input event, the operation and the output event
        private static long[] Packing(string tag, int seconds)
        {
            // The 2 gives the packer's post two workplaces.
            long post = NewPost("Упаковщик " + tag, 2), bp = NewProc("Упаковка " + tag, post);
            long input = AddBo(bp, 4, "Проверено " + tag), pack = AddBo(bp, 1, "Упаковка"), packed = AddBo(bp, 6, "Упаковано " + tag);
            Connect(bp, new[] { input, pack, 0L }, new[] { pack, packed, 0L });
            SimulationTests.Operation(pack, "Упаковка партии", seconds);
            return new[] { post, bp, input, pack, packed };
        }

        private static string N(double value)
        {
            // Convert.ToString follows the current culture, so expected fractions get the same
            // decimal separator as the reports produce.
            return Convert.ToString(value);
        }

        [Fact]
        public void ProcessesOfChainAreFoundByTokensThatReachedItsEnd()
        {
            Chain c = RunChain(2);
            string ab = c.A + "=" + c.B;
            // Only tokens that reached the given event count: both reached "Упаковано", and none
            // ends at the start event.
            Assert.Equal(new[] { 1, 2 }, Cl_MODEL_GRAF_CHAIN.CHAIN_GET_LIST_TOKEN_ON_FINISH(Cs, c.Key, c.Packed));
            Assert.Empty(Cl_MODEL_GRAF_CHAIN.CHAIN_GET_LIST_TOKEN_ON_FINISH(Cs, c.Key, c.Start));
            // the events a token reached: its arrivals and the end events of its processes
            Assert.Equal(new[] { c.Start + "/" + c.A + "/" + c.PostA + "/Контроль " + c.Tag, c.Checked + "/" + c.A + "/" + c.PostA + "/Контроль " + c.Tag,
                c.Input + "/" + c.B + "/" + c.PostB + "/Упаковка " + c.Tag, c.Packed + "/" + c.B + "/" + c.PostB + "/Упаковка " + c.Tag },
                Cl_MODEL_GRAF_CHAIN.CHAIN_GET_LIST_EVENT_PROC_ROLE_BY_TOKEN(Cs, c.Key, 2).Select(e => e.propID_EVENT + "/" + e.propID_PROC + "/" + e.propID_ROLE + "/" + e.propNAME_PROC));

            // by the layers of the run's plan, from the start's process up to the one that owns the end event
            Assert.Equal(ab, Cl_MODEL_GRAF_CHAIN.SELECT_LIST_EVENT_PROC_BY_TOKEN(Cs, c.Key, c.Start, c.Packed, 1));
            Assert.Equal(c.A.ToString(), Cl_MODEL_GRAF_CHAIN.SELECT_LIST_EVENT_PROC_BY_TOKEN(Cs, c.Key, c.Start, c.Checked, 1));
            Assert.Equal(ab, Cl_MODEL_GRAF_CHAIN.GET_FULL_ROLL_PROC_CHAIN(Cs, c.Key, c.Start, c.Packed));
            // Starting from the packer's input event, the chain holds only process B.
            Assert.Equal(c.B.ToString(), Cl_MODEL_GRAF_CHAIN.GET_FULL_ROLL_PROC_CHAIN(Cs, c.Key, c.Input, c.Packed));
            Assert.Equal(0, Cl_MODEL_GRAF_CHAIN.GET_MODELING_CHAIN(Cs, c.Key, c.Start, c.Packed));
            // every process on the tokens' way to the end event
            Assert.Equal(ab, Cl_MODEL_GRAF_CHAIN.GET_LIST_PROC_ALL_CHAIN(Cs, c.Key, c.Packed));
            Assert.Equal(c.A.ToString(), Cl_MODEL_GRAF_CHAIN.GET_LIST_PROC_ALL_CHAIN(Cs, c.Key, c.Checked));
            // Nothing comes before the start event, so the list is empty.
            Assert.Equal("", Cl_MODEL_GRAF_CHAIN.GET_LIST_PROC_ALL_CHAIN(Cs, c.Key, c.Start));
        }

        [Fact]
        public void RolesOfChainAreListedWithTheirLoads()
        {
            Chain c = RunChain(2);
            string ab = c.A + "=" + c.B, a = "Контролёр " + c.Tag, b = "Упаковщик " + c.Tag;
            // The fields are split by "#@$": name, workplaces, post id, and the pay range with two
            // decimals.
            Assert.Equal(a + "#@$1#@$" + c.PostA + "#@$8200.00#@$16400.00", Cl_MODEL_GRAF_CHAIN.GET_NAME_VACANCY_ROLE_BY_ID_BP(Cs, c.A));

            // the seconds the role's workplaces were held for the chain: A 70 + 70, B 50 + 50; none outside it
            Assert.Equal(140, Cl_MODEL_GRAF_CHAIN.GET_MODELING_ZAGRUZKA_ROLE_CHAIN(Cs, c.Key, c.PostA, c.Start, c.Packed));
            Assert.Equal(100, Cl_MODEL_GRAF_CHAIN.GET_MODELING_ZAGRUZKA_ROLE_CHAIN(Cs, c.Key, c.PostB, c.Start, c.Packed));
            // Starting from B's input leaves A out, and ending at "Проверено" leaves B out.
            Assert.Equal(0, Cl_MODEL_GRAF_CHAIN.GET_MODELING_ZAGRUZKA_ROLE_CHAIN(Cs, c.Key, c.PostA, c.Input, c.Packed));
            Assert.Equal(0, Cl_MODEL_GRAF_CHAIN.GET_MODELING_ZAGRUZKA_ROLE_CHAIN(Cs, c.Key, c.PostB, c.Start, c.Checked));

            // loads over a static regime of 200 s: 140 / (1 * 200), 100 / (2 * 200)
            Assert.Equal(new[] { "1=" + c.PostA + "=" + a + "=1=" + N(0.7), "2=" + c.PostB + "=" + b + "=2=" + N(0.25) },
                Cl_MODEL_GRAF_CHAIN.UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE(Cs, c.Key, c.Start, c.Packed, ab, 200));
            // Loads are shown as whole percents: 0.7 as 70%, 0.25 as 25%.
            Assert.Equal(new[] { "1=" + a + "=1=70%", "2=" + b + "=2=25%" }, Cl_MODEL_GRAF_CHAIN.CHAIN_MAKE_TABLE_ZAGRUZKA(Cs, c.Key, c.Start, c.Packed, ab, 200));
            Assert.Equal(new[] { c.PostA + "=" + N(0.7), c.PostB + "=" + N(0.25) }, Cl_MODEL_GRAF_CHAIN.CHAIN_MAKE_LIST_ZAGRUZKA_AUX(Cs, c.Key, c.Start, c.Packed, ab, 200));
            // Process A listed twice still gives its role only once.
            Assert.Equal(new[] { "1=" + a + "=1", "2=" + b + "=2" }, Cl_MODEL_GRAF_CHAIN.CHAIN_MAKE_TABLE_RESOURCE(Cs, c.Key, c.Start, c.Packed, ab + "=" + c.A));

            // within the regime 100..200: A holds 100..170 (70 s), B 100..150 and 170..200 (80 s)
            Assert.Equal(new[] { "1=" + c.PostA + "=" + a + "=1=" + N(0.7), "2=" + c.PostB + "=" + b + "=2=" + N(0.4) },
                Cl_MODEL_GRAF_CHAIN.UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW(Cs, c.Key, 100, 200, ab));
            // With only B in the list, it becomes row 1.
            Assert.Equal(new[] { "1=" + c.PostB + "=" + b + "=2=" + N(0.4) }, Cl_MODEL_GRAF_CHAIN.UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW(Cs, c.Key, 100, 200, c.B.ToString()));
            // by the end event: the kind of pay, the workplaces and the load of each role on the tokens' way there
            Assert.Equal(new[] { "1=" + c.PostA + "=" + a + "=1=1=" + N(0.7), "2=" + c.PostB + "=" + b + "=2=2=" + N(0.4) },
                Cl_MODEL_GRAF_CHAIN.UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW_AUX(Cs, c.Key, 100, 200, c.Packed));
            Assert.Equal(new[] { "1=" + c.PostA + "=" + a + "=1=1=" + N(0.7) }, Cl_MODEL_GRAF_CHAIN.UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW_AUX(Cs, c.Key, 100, 200, c.Checked));
        }

        [Fact]
        public void LabourCostOfChainFollowsFromLoadsAndPay()
        {
            Chain c = RunChain(2);
            string ab = c.A + "=" + c.B, a = "Контролёр " + c.Tag, b = "Упаковщик " + c.Tag;
            // Each role counts its two tokens' exits; A has none on the way from B's input to
            // "Проверено".
            Assert.Equal(2, Cl_MODEL_GRAF_CHAIN.GET_CHAIN_COUNT_VIX_EVENT_FOR_ROLE(Cs, c.Key, c.Start, c.Packed, c.PostA));
            Assert.Equal(2, Cl_MODEL_GRAF_CHAIN.GET_CHAIN_COUNT_VIX_EVENT_FOR_ROLE(Cs, c.Key, c.Input, c.Packed, c.PostB));
            Assert.Equal(0, Cl_MODEL_GRAF_CHAIN.GET_CHAIN_COUNT_VIX_EVENT_FOR_ROLE(Cs, c.Key, c.Input, c.Checked, c.PostA));

            // 10 hours of static regime, two runs of the chain: A 10 h * 0.7 * 1 / 2 at 75 an hour, B 10 h * 0.25 * 2 / 2 at 150
            List<Cl_List_IdRole_Loading_level> loads = Cl_MODEL_GRAF_CHAIN.CHAIN_MAKE_LIST_ZAGRUZKA_AUX(Cs, c.Key, c.Start, c.Packed, ab, 200)
                .Select(r => new Cl_List_IdRole_Loading_level { IdRole = long.Parse(r.Split('=')[0]), Loading_level = Convert.ToDouble(r.Split('=')[1]) }).ToList();
            // 36000 s is 10 h. A gives 3.5 h at 75 = 262.5 and B 2.5 h at 150 = 375, so the total
            // is 6 h, 637.5 and 3 workplaces.
            Assert.Equal(new[] { "1=" + a + "=1=" + N(3.5) + "=" + N(262.5), "2=" + b + "=2=" + N(2.5) + "=375", "2=Итого:=3=6=" + N(637.5) },
                Cl_MODEL_GRAF_CHAIN.CHAIN_MAKE_TABLE_LABOR_COST(Cs, c.Key, c.Start, c.Packed, ab, loads, 0, 0, 36000, 0));

            // from the roles of the end event, a chain run taking 2 hours: time pay by the workplaces, piece pay by the load too
            List<string> roles = Cl_MODEL_GRAF_CHAIN.UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW_AUX(Cs, c.Key, 100, 200, c.Packed);
            // 7200 s is 2 h. A is 2 h × 1 workplace × 75 = 150, and B is 2 h × 2 × 0.4 = 1.6 h at
            // 150 = 240.
            Assert.Equal(new[] { "1=" + a + "=Повременная=1=2=150", "2=" + b + "=Сдельная=2=" + N(1.6) + "=240", "-=Итого:=-=3=" + N(3.6) + "=390" },
                Cl_MODEL_GRAF_CHAIN.CHAIN_MAKE_TABLE_LABOR_COST_NEW(Cs, c.Key, c.Packed, roles, 0, 0, 7200));
            // Without the load factor B is the full 2 h × 2 = 4 h at 150 = 600.
            Assert.Equal(new[] { "1=" + a + "=1=2=150", "2=" + b + "=2=4=600", "-=Итого:=3=6=750" },
                Cl_MODEL_GRAF_CHAIN.CHAIN_MAKE_TABLE_LABOR_COST_MINUS_FACTOR(Cs, c.Key, c.Packed, roles, 0, 0, 7200));
        }

        // A chain of hours (the chain above takes seconds, which its hours round away): orders every hour from 1 h on (four);
        // the checker (one workplace) checks one 30 min, the packer (two workplaces) packs it 30 min more. The first order
        // is packed at 2 h, the last comes at 4 h: 2 h of static regime, four runs of the chain.
        [Fact]
        public void LabourCostOfChainFromItsStaticRegimeAndRuns()
        {
            string tag = NewId().ToString();
            long[] a = StatisticsTests.Step("Контролёр " + tag, "Контроль " + tag, "Партия " + tag, "Проверка", 1800, "Проверено " + tag, 0);
            long[] b = Packing(tag, 1800);
            Db.Scalar("UPDATE T_POST SET PAY_FROM_POSITION = 8200, PAY_FROM_POSITION_UP = 16400 WHERE ID_POST = @p", "@p", a[0]);
            Db.Scalar("UPDATE T_POST SET PAY_FROM_POSITION = 16400, PAY_FROM_POSITION_UP = 32800 WHERE ID_POST = @p", "@p", b[0]);
            string key = SimulationTests.NewKey();
            // The run starts from the checker's first event: 3600 s between orders, four orders.
            Assert.Equal("ok", CL_NEW_MODELING_RUN.ModelingRun(Cs, key, a[2], 100000, 2, 3600, 4, 1, "0", 1));

            // a quarter of the 2 h for each workplace: the checker 0.5 h at 75 an hour, the packer 2 x 0.5 h at 150; a role
            // of two processes of the list once
            Assert.Equal(new[] { "1=Контролёр " + tag + "=1=" + N(0.5) + "=" + N(37.5), "2=Упаковщик " + tag + "=2=1=150",
                "2=Итого:=3=" + N(1.5) + "=" + N(187.5) },
                Cl_MODEL_GRAF_CHAIN.CHAIN_MAKE_TABLE_LABOR_COST_MINUS_FACTOR_OLD(Cs, key, a[2], b[4], a[1] + "=" + b[1] + "=" + a[1]));
        }

        [Fact]
        public void FinishedEventsAreCounted()
        {
            Chain c = RunChain(2);
            // "Проверено" starts the packing: only "Упаковано" finishes the whole process
            Assert.Equal(new[] { "1=Упаковано " + c.Tag + "=2", "-=Итого:=2" }, Cl_MODEL_GRAF_CHAIN.CHAIN_MAKE_TABLE_COUNT_FIN_EVENT_FOR_REPORT(Cs, c.Key));
            // "Проверено" ends process A, so both tokens count there, while the start event ends
            // none.
            Assert.Equal(2, Cl_MODEL_GRAF_CHAIN.GET_COUNT_FIN_EVENT_FOR_REPORT(Cs, c.Key, c.Checked));
            Assert.Equal(0, Cl_MODEL_GRAF_CHAIN.GET_COUNT_FIN_EVENT_FOR_REPORT(Cs, c.Key, c.Start));
        }

        private static void Step(string key, long proc, long eventId, int token, int time, string kind)
        {
            // This writes one simulator row directly. Kind "70" is an order entering and "72" one
            // leaving, as the calls below use them.
            Assert.Equal(0, WriteBD.INSERT_MODELING_DATA(Cs, new Cl_MODELING_DATA { propDATE_TIME = key, propID_ROLE = 601, propNAME_ROLE = "Склад",
                propITEM_RES = -999, propNAME_PROC = "Накопление", propID_PROC = proc, propNAME_EVENT = "Заказ", propID_EVENT = eventId,
                propH_KOD = token, propINT_TIME = time, propKIND_EVENT = kind }));
        }

        [Fact]
        public void QueueTimesOfCentresAndBunkersAreSummedUp()
        {
            // three batches: the second waits for the checker 60..100, the third 90..170; the packer has two workplaces
            Chain c = RunChain(3);
            // The waits are 100 − 60 = 40 and 170 − 90 = 80, averaging 60.
            Assert.Equal(new[] { 60, 40, 80 }, new[] { Cl_MODEL_GRAF_CHAIN.GET_AVG_TIME_QUEUE_CHAIN(Cs, c.Key),
                Cl_MODEL_GRAF_CHAIN.GET_MIN_TIME_QUEUE_CHAIN(Cs, c.Key), Cl_MODEL_GRAF_CHAIN.GET_MAX_TIME_QUEUE_CHAIN(Cs, c.Key) });
            // This run has no bunker, so its bunker queue is 0.
            Assert.Equal(0, Cl_MODEL_GRAF_CHAIN.GET_MAX_TIME_QUEUE_BUNKER(Cs, c.Key));

            // a bunker collecting two orders, as the simulator logs it: orders enter at 100 and 130, the batch leaves at
            // 170; the third order is still waiting when the run ends
            string key = SimulationTests.NewKey();
            SimulationTests.Head(key, 101, "<vroot/>");
            Step(key, 501, 101, 1, 100, "70");
            Step(key, 501, 101, 2, 130, "70");
            Step(key, 501, 101, 1, 170, "72");
            Step(key, 501, 101, 2, 170, "72");
            Step(key, 501, 101, 3, 200, "70");
            // The waits are 170 − 100 = 70 and 170 − 130 = 40, averaging 55. Token 3 never leaves,
            // so it adds no wait.
            Assert.Equal(new[] { 55, 40, 70 }, new[] { Cl_MODEL_GRAF_CHAIN.GET_AVG_TIME_QUEUE_BUNKER(Cs, key),
                Cl_MODEL_GRAF_CHAIN.GET_MIN_TIME_QUEUE_BUNKER(Cs, key), Cl_MODEL_GRAF_CHAIN.GET_MAX_TIME_QUEUE_BUNKER(Cs, key) });
            // Bunker rows do not count as chain queues.
            Assert.Equal(0, Cl_MODEL_GRAF_CHAIN.GET_AVG_TIME_QUEUE_CHAIN(Cs, key));
        }

        [Fact]
        public void StartEventOfWholeProcessIsThatOfItsRun()
        {
            string key = SimulationTests.NewKey();
            long start = NewId();
            SimulationTests.Head(key, start, "<vroot/>");
            // The run key maps to its modelling id, whose start event is the one given to Head.
            Assert.Equal(start, Cl_MODEL_GRAF_CHAIN.GET_ID_START_EVENT_TOTAL_PROCESS(Cs, CL_GRAPH_PROC.GET_ID_MODELING_BY_ID_RUN(Cs, key)));
            // An unknown modelling id gives 0, not an error.
            Assert.Equal(0L, Cl_MODEL_GRAF_CHAIN.GET_ID_START_EVENT_TOTAL_PROCESS(Cs, -1));
        }

        [Fact]
        public void ProcessWithoutPostHasNoRoleForChainTables()
        {
            // The fresh id is a post that does not exist.
            long bp = NewProc("Без должности", NewId());
            var ex = Assert.Throws<ApplicationException>(() => Cl_MODEL_GRAF_CHAIN.GET_NAME_VACANCY_ROLE_BY_ID_BP(Cs, bp));
            Assert.StartsWith("GetNameCurrentRole error. Процесса " + bp + " с должностью нет", ex.Message);
            // The table builder passes the role error on with its own prefix.
            ex = Assert.Throws<ApplicationException>(() => Cl_MODEL_GRAF_CHAIN.CHAIN_MAKE_TABLE_RESOURCE(Cs, "", 0, 0, bp.ToString()));
            Assert.StartsWith("CHAIN_MAKE_TABLE_RESOURCE: 1 error", ex.Message);
        }
    }
}

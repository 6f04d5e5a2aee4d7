/*
 * Drives the simulator against one shared database and checks what it writes. Most checks read
 * rows back through Db.Scalar and compare them as whole strings. Small helpers build the test
 * data: a run key from NewId, fixed operation times and output delays, a one-post process through
 * StatisticsTests.Step, and a run head, which must exist before any other row of its run is
 * accepted. Trace and TimeLine put stored rows into the text forms the expected values are written
 * in, so one comparison checks both content and order. Most tests tag their names with NewId to
 * stay apart from other rows, and the two site-run tests wait a second because those runs are
 * keyed by the second they start in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GaldaZa;
using Xunit;
using static Tests.Make;

namespace Tests
{
    // The simulator (modelling runs): a run of a small model, the run's rows (head, centres, data, time line) and
    // their readers, the run's status, list and deletion, the walk and run time of one procedure, the bunker's steps,
    // parameter blocks, queues and the signal file
    public class SimulationTests
    {
        /// <summary>
        /// One connection string is shared by every call here, so all tests read and write the same
        /// database and stay apart only through fresh ids and keys.
        /// </summary>
        private static readonly string Cs = Db.ConnectionString;

        // a run's key, "yyyyMMdd_HHmmss" in form, unique by a new identifier
        internal static string NewKey()
        {
            // NewId is the only source of uniqueness, since both halves of the key are slices of
            // it.
            long id = NewId();
            // The low six digits follow "19" and the next six follow the underscore: for id
            // 1234567890123, 890123 and 234567 give "19890123_234567". Digits above the twelfth
            // are dropped, so two ids that differ only there give the same key.
            return "19" + (id % 1000000).ToString("000000") + "_" + (id / 1000000 % 1000000).ToString("000000");
        }

        internal static void Operation(long bo, string name, int seconds)
        {
            // Min and max time are set to the same value, so the operation always takes exactly
            // the given seconds and the traced times stay predictable. The update must return 0.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, new CL_ATTR_BO { propID_BO = bo, propNAME_BO = name, propSHORT_NAME_BO = name,
                propKOD_BO = "OP", propDESCRIPTION = "-", propMIN_TIME = TimeSpan.FromSeconds(seconds), propMAX_TIME = TimeSpan.FromSeconds(seconds) }));
        }

        internal static void OutputDelay(long bo, string name, int minSeconds, int maxSeconds)
        {
            // Writes the output event's delay bounds. Tests pass equal bounds where a fixed delay
            // is needed, like the 10 s that ends up in the end times traced below.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_OUTPUT(Cs, new CL_ATTR_EVENT_OUTPUT { propID_BO = bo, propNAME_BO = name,
                propSHORT_NAME_BO = name, propKOD_BO = "E", propDESCRIPTION = "-",
                propDELAY_MIN = TimeSpan.FromSeconds(minSeconds), propDELAY_MAX = TimeSpan.FromSeconds(maxSeconds) }));
        }

        // a post of one workplace with its process: input event -> operation (60 s) -> output event (delay 10 s);
        // the ids of the post, the process and the blocks
        internal static long[] Model(string tag)
        {
            // Tests index the result as m[0] for the post (the centre whose time line is read),
            // m[1] for the process and m[2] for the start event given to the runs.
            return StatisticsTests.Step("Контролёр " + tag, "Контроль " + tag, "Партия " + tag, "Проверка", 60, "Проверено " + tag, 10,
                "Проверка партии");
        }

        internal static void Head(string key, long startEvent, string centres)
        {
            // Writes a head with three start events in the "10=20=30=" list and mark 2, which the
            // run list and mark tests read back. The graph is an empty vroot and the centres come
            // in as XML.
            Assert.Equal(0, WriteBD.INSERT_MODELING_HEAD(Cs, new Cl_MODELING_HEAD { propDATE_TIME = key, propNUMBER_EVENT = 3,
                propPERIOD = 500, propSTRING_EVENT = "10=20=30=", propTYPE_STREAM = 2, propSIGN_UNIT_TIME = 1,
                propID_START_EVENT = startEvent, propMARK_RUN = 2 }, "<vroot/>", centres));
        }

        // the run's trace: kind@time@token@workplace@event, in the order written
        private static string Trace(string key)
        {
            // Rows are joined in ID_AUX order, which is write order, with '@' between fields and a
            // space between rows. When the run has no rows, the aggregate is NULL.
            return (string)Db.Scalar("SELECT STRING_AGG(KIND_EVENT || '@' || INT_TIME || '@' || H_KOD || '@' || ITEM_RES || '@' || NAME_EVENT, ' ' " +
                "ORDER BY ID_AUX) FROM T_MODELING_DATA WHERE DATE_TIME = @k", "@k", key);
        }

        // the time line as CL_GRAPH_PROC reads it from (time, busy workplaces, queue) triples of one centre
        private static string TimeLine(long role, params int[] v)
        {
            // Each triple becomes time=role=busy=queue, and the records are joined by '$'. For
            // role 5, TimeLine(5, 30,1,0, 60,1,1) gives "30=5=1=0$60=5=1=1". Values past the last
            // full triple are ignored.
            return string.Join("$", Enumerable.Range(0, v.Length / 3).Select(i => v[3 * i] + "=" + role + "=" + v[3 * i + 1] + "=" + v[3 * i + 2]));
        }

        private static object MarkOf(string key)
        {
            // The value comes back boxed. Assert.Equal(1, MarkOf(...)) then compares as object and
            // passes only if the column comes back as a 32-bit int. The marks used here are 2 from
            // Head, 1 after a finished run, and 3 after an overrun or an explicit update.
            return Db.Scalar("SELECT MARK_RUN FROM T_MODELING_HEAD WHERE DATE_TIME = @k", "@k", key);
        }

        [Fact]
        public void ModellingRunWritesItsCentresTraceAndTimeLine()
        {
            // A fresh tag keeps this test's post, process and event names apart from earlier runs
            // of the same test in the same database.
            string tag = NewId().ToString();
            long[] m = Model(tag);
            string key = NewKey(), p = "Партия " + tag, f = "Проверено " + tag;

            // two batches 30 s apart (a fixed interval): the second waits in the queue while the first is checked
            Assert.Equal("ok", CL_NEW_MODELING_RUN.ModelingRun(Cs, key, m[2], 1000, 2, 30, 2, 1, "0", 1));
            // A run that finishes is marked 1.
            Assert.Equal(1, MarkOf(key));
            // One centre, the post with its single workplace, in id#name#count form.
            Assert.Equal(m[0] + "#Контролёр " + tag + "#1", ReadBD.StringListCenter(Cs, key));
            // Reads 2 for this run. A head written by Head reads 3 in a later test.
            Assert.Equal(2, A_CLASS_PERFOM.TAKE_COUNT_FLOW_START_EVENT(Cs, key));
            // Batch 1 arrives at 30 and batch 2 is queued at 60 (kind 50). The "Perfom" rows carry
            // the 60 s duration, not a moment in time. Batch 1 ends at 30 + 60 + 10 = 100 and
            // frees the centre; batch 2 takes it at 100 (-6) and ends at 100 + 60 + 10 = 170.
            Assert.Equal(string.Join(" ", "4@30@1@-1@" + p, "-5@30@1@-1@" + p, "Perfom@60@1@0@" + f, "60@30@1@-1@" + p,
                "4@60@2@-1@" + p, "50@60@2@-1@" + p, "6@100@1@0@" + f, "-4@100@0@0@Free_Center",
                "-6@100@2@0@" + p, "Perfom@60@2@0@" + f, "6@170@2@0@" + f, "-4@170@0@0@Free_Center"), Trace(key));
            // time, centre, busy workplaces, queue
            Assert.Equal(TimeLine(m[0], 30, 1, 0, 60, 1, 1, 100, 0, 1, 100, 1, 0, 170, 0, 0), CL_GRAPH_PROC.GET_MODELING_TIME_LINE(Cs, key));
            // 170 s, the end of batch 2, shown as hh:mm:ss.
            Assert.Equal("00:02:50", CL_GRAPH_PROC.GET_TOTAL_MODELING_TIME(Cs, key));

            // a run that goes on past its period fails and is marked so
            string late = NewKey();
            // A period of 50 is shorter than the 100 s that batch 1 alone needs, so the run stops
            // with the overrun error.
            Assert.StartsWith("Err - 999  Ошибка. Превышено время моделирования", CL_NEW_MODELING_RUN.ModelingRun(Cs, late, m[2], 50, 2, 30, 2, 1, "0", 1));
            // The overrun run is marked 3.
            Assert.Equal(3, MarkOf(late));
        }

        [Fact]
        public void SiteRunKeysItsRunByTimeAndWritesTheSameTrace()
        {
            string tag = NewId().ToString();
            long[] m = Model(tag);
            string p = "Партия " + tag, f = "Проверено " + tag;

            // the site's run is keyed by the second it starts in: not the second of another test's site run
            System.Threading.Thread.Sleep(1000);
            // Same model and arguments as the direct run except a 40 s interval. No key is passed;
            // the run makes its own, so it has to be found afterwards through its start event.
            Assert.Equal("ok", Cl_MODEL_WITH_SUBPROCESS.RunModelSite(Cs, m[1], m[2], 0, 0, 1000, "", 2, 40, 2, 1, "0", 1));
            // The start event is new to this test, so only this test's run can carry it.
            string key = (string)Db.Scalar("SELECT DATE_TIME FROM T_MODELING_HEAD WHERE ID_START_EVENT_TOTAL_PROCESS = @e", "@e", m[2]);
            // The first eight characters are the date the run started, in yyyyMMdd form.
            Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), key.Substring(0, 8));
            // The head is read back as '@'-separated fields, and the first one is "2".
            Assert.Equal("2", Cl_MODELING.TAKE_MODELING_HEAD(Cs, key).Split('@')[0]);
            // This is the first test's trace shifted by the 40 s interval. Batch 2 arrives at 80,
            // waits until 40 + 60 + 10 = 110, and ends at 110 + 60 + 10 = 180.
            Assert.Equal(string.Join(" ", "4@40@1@-1@" + p, "-5@40@1@-1@" + p, "Perfom@60@1@0@" + f, "60@40@1@-1@" + p,
                "4@80@2@-1@" + p, "50@80@2@-1@" + p, "6@110@1@0@" + f, "-4@110@0@0@Free_Center",
                "-6@110@2@0@" + p, "Perfom@60@2@0@" + f, "6@180@2@0@" + f, "-4@180@0@0@Free_Center"), Trace(key));
            Assert.Equal(TimeLine(m[0], 40, 1, 0, 80, 1, 1, 110, 0, 1, 110, 1, 0, 180, 0, 0), CL_GRAPH_PROC.GET_MODELING_TIME_LINE(Cs, key));
        }

        // A run through a sub-process: the reception ("Заказ" -> 60 s -> "Сборка") starts the release, which calls
        // sub-process S ("S<->Сборка"); S's procedure (own post: 40 s, its "Готово" 5 s later) leaves S at the release's
        // exit "Готово<->Выпуск", which starts the shipping (20 s). Orders at 30 and 60: the second waits for the
        // reception until 90; S's procedure ends 135 and 195, the shipping 155 and 215.
        [Fact]
        public void RunGoesThroughSubprocessOfItsProcess()
        {
            // s is the name of sub-process S, and t keeps every name in this test unique.
            string t = " " + NewId(), s = "Сборочный цех" + t;
            // Reception: a[0] is its post, a[1] the process and a[2] the start event. Its output
            // "Сборка" has no delay, so the 60 s end is also the hand-over time.
            long[] a = StatisticsTests.Step("Приёмщик" + t, "Приёмка" + t, "Заказ" + t, "Приёмка", 60, "Сборка" + t, 0);
            // The release process m runs on the reception's post a[0]. sub and p are ids made here
            // for S and its procedure.
            long sub = NewId(), p = NewId(), m = NewProc("Выпуск изделия" + t, a[0]);
            Assert.Equal(0, Cl_SUBPROCESS.INSERT_SUBPROCESS(Cs, sub, s));
            // S's procedure p gets its own post, so its 40 s work never waits on the reception's
            // workplace.
            Assert.Equal(0, WriteBD.INSERT_BP_SUBPROCESS(Cs, Procedure(p, "Сборка", NewPost("Сборщик" + t)), sub));
            string[] names = { "Заявка" + t, "Сборка", "Готово" + t };
            // Blocks of p: an input (kind 4), an operation (kind 1) named "Сборка", and an output
            // (kind 6) "Готово".
            long[] e = { AddSubBo(p, 4, names[0]), AddSubBo(p, 1, names[1]), AddSubBo(p, 6, names[2]) };
            // Two links separated by '*', each written as new id:1:from:to:0:. The first goes from
            // input to operation, the second from operation to output.
            Assert.Equal(0, Cl_SUBPROCESS.INSERT_CONNECT_PROC_FOR_SUB_PROCESS(Cs, p, NewId() + ":1:" + e[0] + ":" + e[1] + ":0:*" + NewId() + ":1:" + e[1] + ":" + e[2] + ":0:"));
            Operation(e[1], "Сборка", 40);
            OutputDelay(e[2], names[2], 5, 5);
            // Called only after p's blocks, links and timings are stored.
            Cl_SUBPROCESS_DOP.CREATE_START_FIN_EVENT(Cs, Cl_SUBPROCESS_DOP.MAKE_XML_PLAN_FOR_SUBPRCESS(Cs, sub, p), sub);
            // Entry block of the release (kind 11): S's name and the entry name paired with "<->".
            AddBo(m, 11, s + "<->Сборка" + t);
            // Exit block (kind 12): S's output "Готово" paired with "Выпуск", the input event of
            // the shipping process made next.
            AddBo(m, 12, "Готово" + t + "<->Выпуск" + t);
            // Shipping takes 20 s with no output delay; only its process id is kept for the
            // expected rows.
            long c = StatisticsTests.Step("Экспедитор" + t, "Отгрузка" + t, "Выпуск" + t, "Отгрузка", 20, "Отгружено" + t, 0)[1];
            // entries into S (kind 11) and the ends of the procedures: time, token, process
            Func<string, string> steps = key => (string)Db.Scalar("SELECT STRING_AGG(KIND_EVENT || '@' || INT_TIME || '@' || H_KOD || '@' || ID_PROC, ' ' " +
                "ORDER BY ID_AUX) FROM T_MODELING_DATA WHERE DATE_TIME = @k AND KIND_EVENT IN ('11', '6')", "@k", key);
            // Token 1 ends the reception at 30 + 60 = 90 and enters S; S ends at 90 + 40 + 5 =
            // 135, and shipping at 135 + 20 = 155. Token 2 waits for the reception until 90 and
            // ends it at 150, then S at 195 and shipping at 215.
            string expected = string.Join(" ", "6@90@1@" + a[1], "11@90@1@" + m, "6@135@1@" + p, "6@150@2@" + a[1], "11@150@2@" + m,
                "6@155@1@" + c, "6@195@2@" + p, "6@215@2@" + c);

            string run = NewKey();
            // Direct run keyed here, started from the reception's start event.
            Assert.Equal("ok", CL_NEW_MODELING_RUN.ModelingRun(Cs, run, a[2], 1000, 2, 30, 2, 1, "0", 1));
            Assert.Equal(expected, steps(run));
            // the site's run is keyed by the second it starts in
            System.Threading.Thread.Sleep(1000);
            // Site run from the reception process and the same start event with the same 30 s
            // interval. It must write exactly the same entry and end rows.
            Assert.Equal("ok", Cl_MODEL_WITH_SUBPROCESS.RunModelSite(Cs, a[1], a[2], 0, 0, 1000, "", 2, 30, 2, 1, "0", 1));
            // Its key is found through the start event, which only this test uses.
            Assert.Equal(expected, steps((string)Db.Scalar("SELECT DATE_TIME FROM T_MODELING_HEAD WHERE ID_START_EVENT_TOTAL_PROCESS = @e", "@e", a[2])));
        }

        // a bunker process that collects orders and the process that ships the batch it lets go
        private const string BunkerGraph =
            "<vroot><layer id='1'><proc Name='Накопление' id='501' Role='Склад' idRole='601' type='2'/>" +
            "<event Name='Заказ' idp='501' id='101' type='in' kind='4' h_kod='1'/>" +
            "<event Name='Партия собрана' idp='501' id='102' type='out' kind='6' h_kod='2'/></layer>" +
            "<layer id='2'><proc Name='Отгрузка' id='502' Role='Экспедитор' idRole='602' type='0'/>" +
            "<event Name='Партия собрана' idp='502' id='103' type='in' kind='4' h_kod='2'/></layer></vroot>";

        [Fact]
        public void EventsOfGraphXmlAreListedByDirection()
        {
            // Process 501 (type 2) has an out event "Партия собрана" with the same name and h_kod
            // as process 502's in event.
            XElement graph = XElement.Parse(BunkerGraph);
            // In events of both layers, in document order, as id:process:name:kind:h_kod.
            Assert.Equal(new[] { "101:501:Заказ:4:1", "103:502:Партия собрана:4:2" }, Cl_MODEL_WITH_SUBPROCESS.GET_LIST_VXOD_EVENT(Cs, graph)
                .Select(e => e.Id_Event + ":" + e.Id_Proc + ":" + e.NameEvent + ":" + e.kind_event + ":" + e.h_kod));
            // Only 102 is an out event.
            Assert.Equal(new[] { 102L }, Cl_MODEL_WITH_SUBPROCESS.GET_LIST_VIX_EVENT(Cs, graph).Select(e => e.Id_Event));
        }

        [Fact]
        public void BunkerLetsItsBatchGoIntoNextProcessAndLogsEachStep()
        {
            string key = NewKey();
            // The bunker's rows need a head, and the head's start event is the graph's 101.
            Head(key, 101, "<vroot/>");
            var batch = new List<ElementEvent>();
            // Two orders, tokens 1 and 2, arriving at 4 and 8. Their item_resource of -999 does
            // not show in the rows, which carry -1 and then 0.
            foreach (int token in new[] { 1, 2 })
                batch.Add(new ElementEvent { Id_Role = 601, Id_Proc = 501, NameEvent = "Заказ", Id_Event = 101, token = token,
                    time_event = 4 * token, kind_event = 4, item_resource = -999 });
            XElement graph = XElement.Parse(BunkerGraph);

            // Both orders enter the queue at 9, writing one kind 50 row each.
            Assert.Equal(0, Cl_MODEL_WITH_SUBPROCESS_DOP.BLOCK_WRITE_MESSAGE_ENTER_TO_QUEUE_FOR_BUNKER(Cs, key, "501", batch, graph, 9));
            // Both take the resource at 12 (kind -6, workplace 0).
            Assert.Equal(0, Cl_MODEL_WITH_SUBPROCESS_DOP.BLOCK_WRITE_MESSAGE_TAKE_RES_BUNKER(Cs, key, "501", batch, 0, graph, 12));
            // the bunker works 30 s on the batch, then each order goes on to the process that takes the bunker's output
            int next = 0;
            // With both durations at 30, the work ends at 12 + 30 = 42, which comes back through
            // next. The returned list is the batch moved on to the next process.
            List<ElementEvent> released = Cl_MODEL_WITH_SUBPROCESS_DOP.BLOCK_PERFORM_PROCEDURE_FOR_BUNKER(Cs, key, 30, 30, "501", batch, 0,
                new List<Center>(), graph, 12, ref next);
            Assert.Equal(42, next);
            // Each order now belongs to role 602, process 502 and its same-named in event 103, at
            // 42, kind 4, with no workplace (-1). Tokens keep their values.
            Assert.Equal(new[] { "602:502:103:Партия собрана:1:42:4:-1", "602:502:103:Партия собрана:2:42:4:-1" }, released.Select(e =>
                string.Join(":", e.Id_Role, e.Id_Proc, e.Id_Event, e.NameEvent, e.token, e.time_event, e.kind_event, e.item_resource)));
            // Each order gets a kind 73 row at 42, then a kind 60 row is written for token 2. The
            // Perfom row comes last and carries the 30 s duration.
            Assert.Equal(string.Join(" ", "50@9@1@-1@Заказ", "50@9@2@-1@Заказ", "-6@12@1@0@Заказ", "-6@12@2@0@Заказ",
                "73@42@1@0@Партия собрана", "73@42@2@0@Партия собрана", "60@42@2@0@Партия собрана", "Perfom@30@55555@0@Партия собрана"), Trace(key));
        }

        [Fact]
        public void BunkerBlockAndItsAttributesAreFoundByItsProcess()
        {
            // A process on a fresh post, with an input block and a bunker block (kind 9).
            long bp = NewProc("Накопление", NewPost("Кладовщик"));
            AddBo(bp, 4, "Заказ " + bp);
            long bunker = AddBo(bp, 9, "Бункер");
            // Bunker attributes: collect 3 orders, taking 20 to 40 s.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BUNKER(Cs, new CL_ATTR_BUNKER { propID_BO = bunker, propNAME_BO = "Сбор заказов",
                propSHORT_NAME_BO = "Сбор", propKOD_BO = "B", propDESCRIPTION = "-", propMIN_TIME = TimeSpan.FromSeconds(20),
                propMAX_TIME = TimeSpan.FromSeconds(40), propNUMBER_ORDER_COLLECT = 3 }));

            // The attributes are found from the process id alone.
            CL_ATTR_BUNKER a = Cl_MODEL_WITH_SUBPROCESS.TAKE_NUMBER_ORDER_COLLECT_MIN_MAX_TIME(Cs, bp);
            // The returned object carries the count and the times, but its propID_BO is 0. The
            // block id comes from GET_ID_BO_BUNKER.
            Assert.Equal(new object[] { 3, TimeSpan.FromSeconds(20), TimeSpan.FromSeconds(40), 0L },
                new object[] { a.propNUMBER_ORDER_COLLECT, a.propMIN_TIME, a.propMAX_TIME, a.propID_BO });
            Assert.Equal(bunker, Cl_MODEL_WITH_SUBPROCESS_DOP.GET_ID_BO_BUNKER(Cs, bp));

            // a process with no bunker
            long plain = NewProc("Без бункера", 0);
            // A process without a bunker block gives id 0 and a count of 0 instead of throwing.
            Assert.Equal(0L, Cl_MODEL_WITH_SUBPROCESS_DOP.GET_ID_BO_BUNKER(Cs, plain));
            Assert.Equal(0, Cl_MODEL_WITH_SUBPROCESS.TAKE_NUMBER_ORDER_COLLECT_MIN_MAX_TIME(Cs, plain).propNUMBER_ORDER_COLLECT);
        }

        [Fact]
        public void FreeWorkplaceOfCentreIsFound()
        {
            // resources holds one entry per workplace: 1 busy, 0 free.
            var centres = new List<Center> {
                new Center { ID_ROLE = 11, NAME_ROLE = "Токарь", count_resource = 3, resources = new[] { 1, 0, 0 } },
                new Center { ID_ROLE = 12, NAME_ROLE = "Фрезеровщик", count_resource = 1, resources = new[] { 1 } } };
            // Role 11's first free workplace is entry 1.
            Assert.Equal(1, Cl_MODEL_WITH_SUBPROCESS_BUNKER.CheckBusyCenterRole(centres, 11));
            // Role 12's only workplace is busy, so the result is -1.
            Assert.Equal(-1, Cl_MODEL_WITH_SUBPROCESS_BUNKER.CheckBusyCenterRole(centres, 12));
            // A role that is not in the list throws instead of returning -1.
            var ex = Assert.Throws<ApplicationException>(() => Cl_MODEL_WITH_SUBPROCESS_BUNKER.CheckBusyCenterRole(centres, 13));
            Assert.StartsWith("CheckBusyCenterRole: 2 error.", ex.Message);
        }

        [Fact]
        public void RandomNumbersStayInTheirRanges()
        {
            // Both bounds are inclusive. The chance of missing one of three values in 300 draws is
            // about 3·(2/3)^300, so the set check holds.
            List<int> draws = Enumerable.Range(0, 300).Select(i => Cl_Random_VALTAVAN.GetRandomNum(3, 5)).ToList();
            Assert.Equal(new[] { 3, 4, 5 }, draws.Distinct().OrderBy(d => d));
            Assert.All(Enumerable.Range(0, 100), i => Assert.InRange(Cl_Random_VALTAVAN.GetRandom_0_1(), 0.0, 1.0));
            // Integer draws lie in 1..100.
            Assert.All(Enumerable.Range(0, 100), i => Assert.InRange(Cl_Random_VALTAVAN.iGetRandomNumber(), 1, 100));
            // Double draws stay below 1.
            Assert.All(Enumerable.Range(0, 100), i => Assert.InRange(Cl_Random_VALTAVAN.dbGetRandomNumber(), 0.0, 0.9999999));
            // a duration whose bounds are equal is exact
            Assert.Equal(42.0, Cl_CommonFunction.GetRandomNormValue(42, 42));
        }

        [Fact]
        public void QueueOfCentreIsSerialisedToXml()
        {
            var queue = new List<Event_from_queue> {
                new Event_from_queue { Id_Proc = 7, NameEvent = "Заявка", Id_Event = 70, token = 3, time_event = 25, priority_proc = 2 },
                new Event_from_queue { Id_Proc = 8, NameEvent = "Счёт", Id_Event = 80, token = 4, time_event = 31, priority_proc = 1 } };
            // The queue is serialised to a string and parsed back. The root's name differs from
            // the list's element type name.
            XElement xml = XElement.Parse(Cl_SerializeQueue.SerializeQueue_to_String(queue));
            Assert.Equal("ArrayOfEvent_from_queue_serialized", xml.Name.LocalName);
            // One child per event in list order, each with child elements named after the fields.
            Assert.Equal(new[] { "7|Заявка|70|3|25|2", "8|Счёт|80|4|31|1" }, xml.Elements().Select(e => string.Join("|",
                new[] { "Id_Proc", "NameEvent", "Id_Event", "token", "time_event", "priority_proc" }.Select(n => (string)e.Element(n)))));
            // An empty queue still gives a root element, just with no children.
            Assert.Empty(XElement.Parse(Cl_SerializeQueue.SerializeQueue_to_String(new List<Event_from_queue>())).Elements());
        }

        [Fact]
        public void TimeLineIsReadWholeAndStepByStepWithQueueLengthAndTotalTime()
        {
            string key = NewKey();
            long role = NewId();
            Head(key, 0, "<vroot/>");
            // Queue XML for an empty queue and for two waiting tokens, 7 and 8.
            string empty = Cl_SerializeQueue.SerializeQueue_to_String(new List<Event_from_queue>());
            string two = Cl_SerializeQueue.SerializeQueue_to_String(new List<Event_from_queue> {
                new Event_from_queue { NameEvent = "Заявка", token = 7 }, new Event_from_queue { NameEvent = "Заявка", token = 8 } });
            // Three records of one role: busy 1 with queue 0 at 10, busy 1 with queue 2 at 25, and
            // all free at 3725.
            Assert.Equal(0, WriteBD.INSERT_MODELING_TIME_LINE(Cs, key, 10, role, 1, 0, empty));
            Assert.Equal(0, WriteBD.INSERT_MODELING_TIME_LINE(Cs, key, 25, role, 1, 2, two));
            Assert.Equal(0, WriteBD.INSERT_MODELING_TIME_LINE(Cs, key, 3725, role, 0, 0, empty));

            Assert.Equal(TimeLine(role, 10, 1, 0, 25, 1, 2, 3725, 0, 0), CL_GRAPH_PROC.GET_MODELING_TIME_LINE(Cs, key));
            // 3725 s is 1 h 2 min 5 s. Here and in the first test, the total is the time of the
            // last record.
            Assert.Equal("01:02:05", CL_GRAPH_PROC.GET_TOTAL_MODELING_TIME(Cs, key));
            // the animation's steps: the first record with its id, then the record after each id, zeros after the last
            string[] step = CL_GRAPH_PROC.GET_MODELING_TIME_LINE_FIRST(Cs, key).Split('=');
            Assert.Equal(new[] { "10", role.ToString(), "1", "0" }, step.Skip(1));
            step = CL_GRAPH_PROC.GET_MODELING_TIME_LINE_SINGL(Cs, key, long.Parse(step[0])).Split('=');
            Assert.Equal(new[] { "25", role.ToString(), "1", "2" }, step.Skip(1));
            step = CL_GRAPH_PROC.GET_MODELING_TIME_LINE_SINGL(Cs, key, long.Parse(step[0])).Split('=');
            Assert.Equal("3725", step[1]);
            // After the last record, the reply is five zeros.
            Assert.Equal("0=0=0=0=0", CL_GRAPH_PROC.GET_MODELING_TIME_LINE_SINGL(Cs, key, long.Parse(step[0])));
            // The queue XML is stored as given, so XPATH finds both tokens.
            Assert.Equal("{7,8}", Db.Scalar("SELECT CAST(XPATH('//token/text()', XML_QUEUE) AS TEXT) FROM T_MODELING_TIME_LINE " +
                "WHERE DATE_TIME = @k AND TIME_POINT = 25", "@k", key));

            // the queue of the role at a time point: that of its last change up to then
            Assert.Equal(new[] { 0, 0, 2, 2, 0 }, new[] { 5, 10, 25, 100, 4000 }.Select(t => Cl_RUN_TIME_PROC.FETCH_LENGTH_QUEUE(Cs, key, role, t)));
            // A role with no records has queue 0.
            Assert.Equal(0, Cl_RUN_TIME_PROC.FETCH_LENGTH_QUEUE(Cs, key, NewId(), 100));
            // a run with no time line yet
            string none = NewKey();
            Head(none, 0, "<vroot/>");
            // A run with no time line gives empty strings, not zeros.
            Assert.Equal("", CL_GRAPH_PROC.GET_TOTAL_MODELING_TIME(Cs, none));
            Assert.Equal("", CL_GRAPH_PROC.GET_MODELING_TIME_LINE_FIRST(Cs, none));
        }

        [Fact]
        public void RunsAreListedWithTheirHeadAndCentres()
        {
            string key = NewKey();
            long post = NewPost("Приёмщик", 3);
            // The head's centres XML names the post and also a centre 9.
            Head(key, 55, "<vroot><center idRole='" + post + "' NameRole='Приёмщик' NumberRes='3'/>" +
                "<center idRole='9' NameRole='Склад' NumberRes='1'/></vroot>");
            Assert.Equal(0, WriteBD.INSERT_MODELING_POST_FOR_RUN(Cs, key, post, "Приёмщик", 3));

            // The run's numeric id, looked up by its key.
            long id = CL_GRAPH_PROC.GET_ID_MODELING_BY_ID_RUN(Cs, key);
            Assert.True(id > 0);
            // The run list shows the key as the name and the same id.
            Assert.Equal(id, new Cl_ROLL_MODELING(Cs).ReadRollRunModel().Single(r => r.propNameObj == key).propIdObj);
            // An unknown key gives 0.
            Assert.Equal(0L, CL_GRAPH_PROC.GET_ID_MODELING_BY_ID_RUN(Cs, NewKey()));
            // 3 is the number of start events in Head's list.
            Assert.Equal(3, A_CLASS_PERFOM.TAKE_COUNT_FLOW_START_EVENT(Cs, key));
            // Centre 9 is listed even though only the head XML names it. Centres appear in
            // id#name#count form, joined by '$'.
            Assert.Equal(post + "#Приёмщик#3$9#Склад#1", ReadBD.StringListCenter(Cs, key));
            // a centre is written once a run
            var ex = Assert.Throws<ApplicationException>(() => WriteBD.INSERT_MODELING_POST_FOR_RUN(Cs, key, post, "Приёмщик", 3));
            // The second insert is refused with a message naming the post and the run.
            Assert.StartsWith("INSERT_MODELING_POST_FOR_RUN error. Должность " + post + " в прогоне " + key + " уже есть", ex.Message);
        }

        [Fact]
        public void RunIsMarkedAndUnknownRunIsNot()
        {
            string key = NewKey();
            Head(key, 0, "<vroot/>");
            // Head writes mark 2.
            Assert.Equal(2, MarkOf(key));
            // Returns 0 when a head was updated.
            Assert.Equal(0, Cl_NEW_RUN.UPDATE_MARK_RUN_IN_MODELING_HEAD(Cs, key, 3));
            Assert.Equal(3, MarkOf(key));
            // Returns 1 when no head has the key, and nothing is thrown.
            Assert.Equal(1, Cl_NEW_RUN.UPDATE_MARK_RUN_IN_MODELING_HEAD(Cs, NewKey(), 1));
        }

        [Fact]
        public void RowsOfRunWithoutHeadAreRefused()
        {
            string key = NewKey();
            // No head exists for this key, so the data row is refused with an exception naming the
            // key.
            var ex = Assert.Throws<ApplicationException>(() => WriteBD.INSERT_MODELING_DATA(Cs, new Cl_MODELING_DATA { propDATE_TIME = key,
                propID_ROLE = 1, propNAME_ROLE = "Роль", propITEM_RES = 0, propNAME_PROC = "Процесс", propID_PROC = 2,
                propNAME_EVENT = "Событие", propID_EVENT = 3, propH_KOD = 1, propINT_TIME = 10, propKIND_EVENT = "4" }));
            Assert.StartsWith("INSERT_MODELING_DATA error. Прогона моделирования " + key + " нет", ex.Message);
            // Time-line rows are refused the same way.
            ex = Assert.Throws<ApplicationException>(() => WriteBD.INSERT_MODELING_TIME_LINE(Cs, key, 10, 1, 0, 0, "<vroot/>"));
            Assert.StartsWith("INSERT_MODELING_TIME_LINE error. Прогона моделирования " + key + " нет", ex.Message);
        }

        private static long CountOf(string table, string key)
        {
            // The table name goes into the SQL text and the key is passed as a parameter.
            // Convert.ToInt64 accepts whatever numeric type COUNT comes back as.
            return Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM " + table + " WHERE DATE_TIME = @k", "@k", key));
        }

        [Fact]
        public void RunIsDeletedWithItsRowsSamplesAndResultFile()
        {
            // site ends with '/' because the paths below are built by plain concatenation.
            string key = NewKey(), site = Path.Combine(Path.GetTempPath(), "galdaza_site_" + NewId()) + "/";
            Head(key, 0, "<vroot/>");
            // Rows go into three per-run tables, so the count check after the deletion covers each
            // of them.
            Assert.Equal(0, WriteBD.INSERT_MODELING_POST_FOR_RUN(Cs, key, 1, "Роль", 1));
            Assert.Equal(0, WriteBD.INSERT_MODELING_TIME_LINE(Cs, key, 10, 1, 1, 0, "<vroot/>"));
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_MODELING_WORK_RESOURCE_FOR_OPERATION(Cs, key, 2, 3, "Весы", "ч", 1.5, 0, 1));
            Directory.CreateDirectory(site);
            // The result file's name is built from the key. The File.Exists check shows the
            // deletion removes exactly this path.
            string file = site + "ResultModeling\\f" + key + ".txt";
            File.WriteAllText(file, "итоги");

            WriteBD.DeleteSelectedRunModeling(Cs, key, site);
            Assert.False(File.Exists(file));
            Assert.DoesNotContain(new Cl_ROLL_MODELING(Cs).ReadRollRunModel(), r => r.propNameObj == key);
            // The rows left for the key in all three tables must sum to 0.
            Assert.Equal(0L, CountOf("T_MODELING_POST", key) + CountOf("T_MODELING_TIME_LINE", key) + CountOf("T_MODELING_WORK_RESOURCE", key));
            // Removes the folder and anything left in it.
            Directory.Delete(site, true);
        }

        [Fact]
        public void OutputDelayOfEndEventIsReadInSecondsOrMinutes()
        {
            // Two end events, of which only "Выдано" gets a delay.
            long bp = NewProc("Выдача", NewPost("Кладовщик"));
            long end = AddBo(bp, 6, "Выдано " + bp), bare = AddBo(bp, 6, "Отказ " + bp);
            OutputDelay(end, "Выдано " + bp, 120, 180);
            // Unit 1 gives seconds.
            Assert.Equal("120-180", CL_PERFOM_PROC_DAY.TAKE_ATTRIB_EVENT_OUTPUT_DELAY_DAY(Cs, end, 1));
            // Unit 2 gives minutes: 120 and 180 s become 2 and 3.
            Assert.Equal("2-3", CL_PERFOM_PROC_DAY.TAKE_ATTRIB_EVENT_OUTPUT_DELAY_DAY(Cs, end, 2));
            // Unit 5 gives 0-0.
            Assert.Equal("0-0", CL_PERFOM_PROC_DAY.TAKE_ATTRIB_EVENT_OUTPUT_DELAY_DAY(Cs, end, 5));
            // An end event without delay attributes gives 0-0.
            Assert.Equal("0-0", CL_PERFOM_PROC_DAY.TAKE_ATTRIB_EVENT_OUTPUT_DELAY_DAY(Cs, bare, 1));
        }

        [Fact]
        public void OutputEventLeadsToInputEventOfSameName()
        {
            string tag = NewId().ToString();
            long post = NewPost("Сборщик");
            // Output "Собрано" of one process and an input of the same name in another process on
            // the same post.
            AddBo(NewProc("Сборка", post), 6, "Собрано " + tag);
            long input = AddBo(NewProc("Упаковка", post), 4, "Собрано " + tag);
            // The reply is the input's id, then '$', then the name.
            Assert.Equal(input + "$Собрано " + tag, ReadBD.StringListOutputEventDop(Cs, "Собрано " + tag));
            // With no input of that name, the id is 0.
            Assert.Equal("0$Брак " + tag, ReadBD.StringListOutputEventDop(Cs, "Брак " + tag));
        }

        [Fact]
        public void ProcedureWalkTakesBranchOfDecisionAndSumsItsBlocks()
        {
            string tag = NewId().ToString();
            long bp = NewProc("Приёмка " + tag, NewPost("Мастер"));
            // Creation order gives the block numbers 1 to 5 used in the path.
            long start = AddBo(bp, 4, "Привоз " + tag), ask = AddBo(bp, 2, "Партия полная?"), count = AddBo(bp, 1, "Пересчёт"),
                 back = AddBo(bp, 1, "Возврат"), done = AddBo(bp, 6, "Принято " + tag);
            // Each link is from, to, branch. Branch 0 is plain, 1 is the decision's yes (to the
            // count) and 2 its no (to the return).
            Connect(bp, new[] { start, ask, 0L }, new[] { ask, count, 1L }, new[] { ask, back, 2L }, new[] { count, done, 0L }, new[] { back, done, 0L });
            // The decision takes a fixed 5 s. chance is its yes probability, so 100 always goes to
            // the count and 0 always to the return.
            Func<int, int> decide = chance => WriteBD.UPDATE_TATTRIB_IF(Cs, new CL_ATTR_IF { propID_BO = ask, propNAME_BO = "Партия полная?",
                propSHORT_NAME_BO = "Полная?", propKOD_BO = "IF", propDESCRIPTION = "-", propMIN_TIME = TimeSpan.FromSeconds(5),
                propMAX_TIME = TimeSpan.FromSeconds(5), propPROBABILITY_YES = chance });
            Assert.Equal(0, decide(100));
            Operation(count, "Пересчёт", 60);
            Operation(back, "Возврат", 600);
            OutputDelay(done, "Принято " + tag, 10, 10);
            // The count operation uses 2 of the resource "Весы", and the walk writes that to the
            // run's resource rows.
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, bp, count, "Весы", "ч", 2, 2, 0));
            string run = NewKey();

            // the blocks by their order: start 1, decision 2, count 3, return 4, end 5; the path, total time, end, its delay
            Assert.Equal("1-2-3-5-=" + string.Format("{0:0.00}=", 75.0) + done + string.Format("={0:0.00}", 10.0),
                CL_PERFOM_PROC_DAY.GetTimePerfomProc(Cs, bp, start, 1, run, 7));
            // Walking as token 7 writes the count operation's row with value 2.
            Assert.Equal(2.0, Convert.ToDouble(Db.Scalar("SELECT VALUE_PARAM FROM T_MODELING_WORK_RESOURCE WHERE DATE_TIME = @r AND " +
                "ID_OPERATION = @o AND TOKEN = 7", "@r", run, "@o", count)));
            // Sets the yes chance to 0.
            Assert.Equal(0, decide(0));
            // No branch through block 4: 5 + 600 + 10 = 615.
            Assert.StartsWith("1-2-4-5-=" + string.Format("{0:0.00}=", 615.0), CL_PERFOM_PROC_DAY.GetTimePerfomProc(Cs, bp, start, 1, run, 8));
        }

        [Fact]
        public void RunTimeOfProcedureRepeatsLoopAndLooksAtQueueOfRole()
        {
            string tag = NewId().ToString();
            // The post is also the role whose queue the check block reads.
            long role = NewPost("Диспетчер"), bp = NewProc("Обзвон " + tag, role);
            // The loop block is kind 14 and the queue check is kind 17.
            long start = AddBo(bp, 4, "Список " + tag), loop = AddBo(bp, 14, "Ещё звонок?"), call = AddBo(bp, 1, "Звонок"),
                 queue = AddBo(bp, 17, "Очередь есть?"), urgent = AddBo(bp, 1, "Срочный разбор"), calm = AddBo(bp, 1, "Разбор"),
                 done = AddBo(bp, 6, "Обзвонено " + tag);
            // Loop: branch 2 goes to the call and back, branch 1 to the queue check. Queue check:
            // branch 1 goes to the urgent review, branch 2 to the calm one.
            Connect(bp, new[] { start, loop, 0L }, new[] { loop, call, 2L }, new[] { call, loop, 0L }, new[] { loop, queue, 1L },
                new[] { queue, urgent, 1L }, new[] { queue, calm, 2L }, new[] { urgent, done, 0L }, new[] { calm, done, 0L });
            // Loop value 3.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_LOOP(Cs, new CL_ATTR_LOOP { propID_BO = loop, propNAME_BO = "Ещё звонок?",
                propSHORT_NAME_BO = "Ещё?", propKOD_BO = "L", propDESCRIPTION = "-", propNAME_PARAM = "Звонки", propVALUE_PARAM = 3 }));
            // Both queue bounds are 1, for this role.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_IF_QUEUE(Cs, new Cl_ATTR_IF_QUEUE { propID_BO = queue, propNAME_BO = "Очередь есть?",
                propSHORT_NAME_BO = "Очередь?", propKOD_BO = "Q", propDESCRIPTION = "-", propID_ROLE = role, propMAX_VALUE_QUEUE = 1, propMIN_VALUE_QUEUE = 1 }));
            Operation(call, "Звонок", 20);
            Operation(urgent, "Срочный разбор", 100);
            Operation(calm, "Разбор", 5);
            OutputDelay(done, "Обзвонено " + tag, 10, 10);
            string run = NewKey();
            Head(run, start, "<vroot/>");
            // One time-line record at 50, with a queue of 2.
            Assert.Equal(0, WriteBD.INSERT_MODELING_TIME_LINE(Cs, run, 50, role, 1, 2, "<vroot/>"));

            // three passes of the loop (two calls), then the queue of the role: 2 waiting at 60, none yet at 40
            Assert.Equal(string.Format("{0:0.0000}={1}={2:0.0000}", 150.0, done, 10.0), Cl_RUN_TIME_PROC.Get_Runtime_Proc(Cs, run, 1, bp, start, 60));
            // At 40 there is no record yet, so the queue is 0: 2 × 20 + 5 + 10 = 55. This second
            // walk in the same run again makes two calls, so the loop's count starts over after
            // each walk.
            Assert.Equal(string.Format("{0:0.0000}={1}={2:0.0000}", 55.0, done, 10.0), Cl_RUN_TIME_PROC.Get_Runtime_Proc(Cs, run, 2, bp, start, 40));
        }

        [Fact]
        public void ParameterOfLoopBlockIsCountedByRunAndStartedAgain()
        {
            long bp = NewProc("Подзарядка", NewPost("Энергетик"));
            // A kind 15 block with loop value 2, and a kind 14 block without attributes.
            long loop = AddBo(bp, 15, "Заряд накоплен?"), bare = AddBo(bp, 14, "Без параметра");
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_LOOP(Cs, new CL_ATTR_LOOP { propID_BO = loop, propNAME_BO = "Заряд накоплен?",
                propSHORT_NAME_BO = "Заряд", propKOD_BO = "S", propDESCRIPTION = "-", propNAME_PARAM = "кВт·ч", propVALUE_PARAM = 2 }));
            string run = NewKey(), other = NewKey();

            // With value 2, successive fetches in one run count 1, 0, then -1.
            Assert.Equal(new[] { 1, 0, -1 }, Enumerable.Range(0, 3).Select(i => Cl_RUN_TIME_PROC.FETCH_VALUE_PARAM_FOR_OPERATION(Cs, run, bp, loop)));
            // Another run keeps its own count, starting at 1.
            Assert.Equal(1, Cl_RUN_TIME_PROC.FETCH_VALUE_PARAM_FOR_OPERATION(Cs, other, bp, loop));
            // Reset returns 0, and the next fetch starts again at 1.
            Assert.Equal(0, Cl_RUN_TIME_PROC.Reset_Param_Operation(Cs, run, bp, loop));
            Assert.Equal(1, Cl_RUN_TIME_PROC.FETCH_VALUE_PARAM_FOR_OPERATION(Cs, run, bp, loop));
            // a block with no value to count is done at once
            Assert.Equal(-1, Cl_RUN_TIME_PROC.FETCH_VALUE_PARAM_FOR_OPERATION(Cs, run, bp, bare));
        }

        [Fact]
        public void SignalFileIsAppendedInSiteFolder()
        {
            // The site folder path ends in '/' because file paths are appended to it.
            string dir = Path.Combine(Path.GetTempPath(), "galdaza_site_" + NewId()) + "/";
            Directory.CreateDirectory(dir);
            // The folder given here decides where the file goes, as the path read below shows.
            Db.InSite(dir, () =>
            {
                Assert.Equal(0, Cl_NEW_RUN.WriteSignalFile("прогон 1"));
                // The second write appends rather than replaces.
                Assert.Equal(0, Cl_NEW_RUN.WriteSignalFile("прогон 2"));
            });
            // Lines come back in write order.
            Assert.Equal(new[] { "прогон 1", "прогон 2" }, File.ReadAllLines(dir + "Signalbook\\Signal_file.txt"));
            // Deleted before the last call, so neither dir nor its none/ folder exists then.
            Directory.Delete(dir, true);
            // a site whose folder is not there
            Db.InSite(dir + "none/", () => Assert.Equal(-1, Cl_NEW_RUN.WriteSignalFile("прогон 3")));
        }
    }
}

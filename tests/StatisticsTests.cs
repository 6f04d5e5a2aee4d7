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
    // Run statistics and reports: figures computed from the rows of a run of a small model through the simulator.
    // The chain: batches arrive every 30 s at "Партия" of the control (one workplace, 60 s + a delay of 10 s: busy 70 s a
    // batch, so the batches queue), whose "Проверено" goes on to the packing (one workplace, 20 s + 5 s)
    public class StatisticsTests
    {
        /// <summary>
        /// All tests share one database through this connection, so every model takes a fresh tag
        /// from NewId to keep its names apart.
        /// </summary>
        private static readonly string Cs = Db.ConnectionString;

        // a process of one workplace of its own post: input event -> operation -> output event with a delay (the operation's
        // attributes named as its block unless named apart); the ids of the post, the process, the input event, the
        // operation and the output event
        internal static long[] Step(string post, string proc, string input, string op, int seconds, string output, int delay, string work = null)
        {
            // Kinds used here: 4 is an input event, 1 an operation and 6 an output event.
            long p = NewPost(post), bp = NewProc(proc, p);
            long i = AddBo(bp, 4, input), o = AddBo(bp, 1, op), e = AddBo(bp, 6, output);
            // Each link is written as from, to, 0: input to operation, then operation to output.
            Connect(bp, new[] { i, o, 0L }, new[] { o, e, 0L });
            SimulationTests.Operation(o, work ?? op, seconds);
            // The same value is passed for the least and greatest delay, so the delay is fixed.
            SimulationTests.OutputDelay(e, output, delay, delay);
            // The tests rely on this order: [0] post, [1] process, [2] input event, [3] operation,
            // [4] output event.
            return new[] { p, bp, i, o, e };
        }

        // the packing (one workplace, 20 s + 5 s) and the weighing (one workplace, 40 s) that the control's "Проверено" starts
        internal static long[] Packing(string tag)
        {
            // 20 s of work plus a 5 s delay takes 25 s a batch, which is short enough that the
            // packing never queues behind the 70 s control.
            return Step("Упаковщик " + tag, "Упаковка " + tag, "Проверено " + tag, "Упаковка", 20, "Упаковано " + tag, 5);
        }

        internal static long[] Weighing(string tag)
        {
            // With no delay the weighing takes 40 s, so it ends 40 s after each batch leaves the
            // control: 140, 210, 280.
            return Step("Весовщик " + tag, "Взвешивание " + tag, "Проверено " + tag, "Взвешивание", 40, "Взвешено " + tag, 0);
        }

        // a synchroniser (process of type 1) that waits for the ends of the packing and of the weighing; the id of its input
        // event from the packing
        internal static long Synchroniser(string tag)
        {
            // Type 1 makes the process a synchroniser; its inputs carry the names of the packing's
            // and the weighing's output events.
            long sync = NewProc("Сборка " + tag, NewPost("Отправитель " + tag), type: 1);
            long fromPacking = AddBo(sync, 4, "Упаковано " + tag);
            AddBo(sync, 4, "Взвешено " + tag);
            AddBo(sync, 6, "Готово " + tag);
            // Only the packing-side input is returned, because the synchronised performance times
            // are measured up to it.
            return fromPacking;
        }

        // orders every 30 s (four) into a bunker that collects them in pairs (30 s of work) and lets each pair go on as a
        // batch to the shipping (one workplace, 20 s): the batches leave at 90 and 150, the shipping ends 110, 130, 170,
        // 190. The ids of the order event, the bunker's batch event and the shipping's end event; the run's key
        internal static string BunkerRun(out long order, out long batch, out long shipped)
        {
            string tag = NewId().ToString();
            // Type 2 is the process that holds the bunker block (kind 9).
            long bunker = NewProc("Накопление " + tag, NewPost("Кладовщик " + tag), type: 2);
            order = AddBo(bunker, 4, "Заказ " + tag);
            long block = AddBo(bunker, 9, "Бункер");
            batch = AddBo(bunker, 6, "Партия " + tag);
            Connect(bunker, new[] { order, block, 0L }, new[] { block, batch, 0L });
            // A return of 0 is taken as success; min = max = 30 s fixes the collecting work, and 2
            // orders make a batch.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BUNKER(Cs, new CL_ATTR_BUNKER { propID_BO = block, propNAME_BO = "Сбор", propSHORT_NAME_BO = "Сбор",
                propKOD_BO = "B", propDESCRIPTION = "-", propMIN_TIME = TimeSpan.FromSeconds(30), propMAX_TIME = TimeSpan.FromSeconds(30), propNUMBER_ORDER_COLLECT = 2 }));
            shipped = Step("Экспедитор " + tag, "Отгрузка " + tag, "Партия " + tag, "Отгрузка", 20, "Отгружено " + tag, 0)[4];
            string key = SimulationTests.NewKey();
            // The four orders start from the order event, so this run has no control at all.
            Assert.Equal("ok", CL_NEW_MODELING_RUN.ModelingRun(Cs, key, order, 1000, 2, 30, 4, 1, "0", 1));
            return key;
        }

        // a run of batches 30 s apart from the start event of the control
        private static string Run(long[] control, int batches, string key = null)
        {
            // A caller can pass its own key, such as a date-like one for the log files.
            key = key ?? SimulationTests.NewKey();
            // The run's header echoes the batch count, the 1000 and the 2 given here.
            Assert.Equal("ok", CL_NEW_MODELING_RUN.ModelingRun(Cs, key, control[2], 1000, 2, 30, batches, 1, "0", 1));
            return key;
        }

        // the control and the packing: arrivals 30..150, the control ends 100, 170, .., 380 (each batch waits 40 s
        // longer than the one before), the packing ends 125, 195, .., 405
        internal class Chain
        {
            public string Tag, Key;
            public long[] A, B;
        }

        internal static Chain NewChain(int batches = 5, string key = null)
        {
            var c = new Chain { Tag = NewId().ToString() };
            // Model returns the control's ids in the same layout as Step: [2] is the start event
            // and [4] is "Проверено".
            c.A = SimulationTests.Model(c.Tag);
            c.B = Packing(c.Tag);
            c.Key = Run(c.A, batches, key);
            return c;
        }

        // a key of a run that reads as a date (the log files print it)
        private static string DateKey()
        {
            // The NewId seconds give every key a different date-like string.
            return new DateTime(2001, 1, 1).AddSeconds(NewId()).ToString("yyyyMMdd_HHmmss");
        }

        [Fact]
        public void RunHeaderAndSpansFollowFromArrivalsAndExits()
        {
            Chain c = NewChain();
            Assert.Equal("30=60=90=120=150=", Cl_MODELING.TAKE_STRING_EVENT(Cs, c.Key));
            // The fields are the batch count, 1000, the arrival string, 2, and the id of the model
            // behind the run.
            Assert.Equal("5@1000@30=60=90=120=150=@2@" + CL_GRAPH_PROC.GET_ID_MODELING_BY_ID_RUN(Cs, c.Key), Cl_MODELING.TAKE_MODELING_HEAD(Cs, c.Key));
            // The run ends with the last packing, at 405.
            Assert.Equal(405, Cl_MODELING.GET_SPAN_MODELING(Cs, c.Key));
            // first entry 30, first exit 125, last entry 150, last exit 405
            Assert.Equal("95", Cl_MODELING.GET_SPAN_ENTER_STATIC_MODE(Cs, c.Key));
            // The static mode runs from the first exit (125) to the last entry (150): 25 s.
            Assert.Equal(25, Cl_MODELING.GET_SPAN_STATIC_MODE(Cs, c.Key));
            // The last batch enters at 150 and leaves at 405: 405 - 150 = 255.
            Assert.Equal("255", Cl_MODELING.GET_SPAN_EXIT_STATIC_MODE(Cs, c.Key));
            Assert.Equal("95", Cl_REPORT_AUX_DOP.SPAN_ENTER_STATIC_MODE_TOTAL_RUN(Cs, c.Key));

            // three batches: the last enters (90) before the first leaves (125): no static mode
            Chain shortRun = NewChain(3);
            Assert.Equal(0, Cl_MODELING.GET_SPAN_STATIC_MODE(Cs, shortRun.Key));
            // A key with no run gives "0" here, while TAKE_STRING_EVENT throws for one.
            Assert.Equal("0", Cl_MODELING.GET_SPAN_ENTER_STATIC_MODE(Cs, SimulationTests.NewKey()));
        }

        [Fact]
        public void UnknownRunIsRefused()
        {
            string key = SimulationTests.NewKey();
            var ex = Assert.Throws<ApplicationException>(() => Cl_MODELING.TAKE_STRING_EVENT(Cs, key));
            Assert.StartsWith("TAKE_STRING_EVENT error. Прогона моделирования " + key + " нет", ex.Message);
            Assert.StartsWith("GET_SPAN_MODELING error. Прогона моделирования",
                Assert.Throws<ApplicationException>(() => Cl_MODELING.GET_SPAN_MODELING(Cs, key)).Message);
            Assert.StartsWith("GET_MODELING_WORKING_ROLE error. Прогона моделирования",
                Assert.Throws<ApplicationException>(() => Cl_MODELING.GET_MODELING_WORKING_ROLE(Cs, key, 1)).Message);
            // The header is empty for an unknown run, unlike the three calls above, which throw.
            Assert.Equal("", Cl_MODELING.TAKE_MODELING_HEAD(Cs, key));
        }

        [Fact]
        public void EventIntervalsAreTakenFromTheTrace()
        {
            Chain c = NewChain();
            // the first value (from the run's start) is left out
            Assert.Equal("30=30=30=30", Cl_MODELING.TAKE_STRING_INTERVAL_EVENT_START_CHAIN(Cs, c.Key, c.A[2]));
            // The finish events come 70 s apart, which is the control's pace and not the arrivals'
            // 30 s.
            Assert.Equal("70=70=70=70", Cl_MODELING.TAKE_STRING_INTERVAL_EVENT_FINISH_CHAIN(Cs, c.Key, c.B[4]));
            Assert.Equal("70=70=70=70", Cl_MODELING.TAKE_STRING_EVENT_OUT_MODELING(Cs, c.Key, c.A[4]));
            Assert.Equal("70=70=70=70", Cl_MODELING.TAKE_STRING_EVENT_INTERIM_MODELING(Cs, c.Key, c.A[4]));
            // no synchroniser after the control; an event that the run never reached
            Assert.Equal("", Cl_MODELING.TAKE_STRING_EVENT_INTERIM_MODELING_SYNCH(Cs, c.Key, c.A[4]));
            // B's output starts no chain, so this gives a lone "0", while the interim list below
            // is empty.
            Assert.Equal("0", Cl_MODELING.TAKE_STRING_INTERVAL_EVENT_START_CHAIN(Cs, c.Key, c.B[4]));
            Assert.Equal("", Cl_MODELING.TAKE_STRING_EVENT_INTERIM_MODELING(Cs, c.Key, c.B[4]));
        }

        [Fact]
        public void PerformanceTimesAndDeltaTimeStatisticsArePerToken()
        {
            Chain c = NewChain();
            // through the chain: 95, 135, .., 255 (the waits grow by 40 s)
            Assert.Equal("95=135=175=215=255", Cl_MODELING.TAKE_STRING_TIME_PERFOM_CHAIN(Cs, c.Key, c.A[2], c.B[4]));
            Assert.Equal("95=255=" + string.Format("{0:0.00}", 175.0), Cl_MODELING.GET_MODELING_DO_TIME(Cs, c.Key, c.A[2], c.B[4]));
            // up to the packing's input event, and to the control's output event that leads there
            Assert.Equal("70=230=" + string.Format("{0:0.00}", 150.0), Cl_MODELING.GET_MODELING_DO_TIME_INTERIM_EVENT(Cs, c.Key, c.A[2], c.A[4]));
            // the per-procedure times leave the first token out: to the next procedure's input event, to the end event
            Assert.Equal("110=150=190=230", Cl_MODELING.TAKE_STRING_TIME_PERFOM_MODELING(Cs, c.Key, c.A[2], c.B[2]));
            // The packing never queues, so every batch takes 20 s + 5 s.
            Assert.Equal("25=25=25=25", Cl_MODELING.TAKE_STRING_TIME_PERFOM_MODELING_TO_END(Cs, c.Key, c.B[2], c.B[4]));
            // Empty, because no synchroniser lies between the two events.
            Assert.Equal("", Cl_MODELING.TAKE_STRING_TIME_PERFOM_MODELING_SYNC(Cs, c.Key, c.A[2], c.B[2]));
            // With start and finish swapped, no token goes from B's end back to A's start, so min,
            // max and mean are all 0.
            Assert.Equal("0=0=0", Cl_MODELING.GET_MODELING_DO_TIME(Cs, c.Key, c.B[4], c.A[2]));
            // The same zeros come back when no synchroniser stands between the events.
            Assert.Equal("0=0=0", Cl_MODELING.GET_MODELING_DO_TIME_INTERIM_EVENT_SYNCH(Cs, c.Key, c.A[2], c.A[4]));
        }

        // the control's "Проверено" goes to the packing and to the weighing (40 s); a synchroniser waits for both
        [Fact]
        public void SynchroniserTimesAreWhenItLetsTheTokenGoOn()
        {
            string tag = NewId().ToString();
            long[] a = SimulationTests.Model(tag);
            long[] b = Packing(tag);
            long[] w = Weighing(tag);
            long fromPacking = Synchroniser(tag);
            string key = Run(a, 3);

            // the weighing ends at 140, 210, 280: the synchroniser lets the batches go then
            Assert.Equal("70=70", Cl_MODELING.TAKE_STRING_EVENT_INTERIM_MODELING_SYNCH(Cs, key, b[4]));
            Assert.Equal("", Cl_MODELING.TAKE_STRING_EVENT_INTERIM_MODELING(Cs, key, b[4]));
            // 140 - 30 = 110, 210 - 60 = 150, 280 - 90 = 190; the mean is 150.
            Assert.Equal("110=190=" + string.Format("{0:0.00}", 150.0), Cl_MODELING.GET_MODELING_DO_TIME_INTERIM_EVENT_SYNCH(Cs, key, a[2], b[4]));
            // The packing's input gets the batches at 100, 170, 240 and the synchroniser lets them
            // go 40 s later, with the weighing; the first token is left out.
            Assert.Equal("40=40", Cl_MODELING.TAKE_STRING_TIME_PERFOM_MODELING_SYNC(Cs, key, b[2], fromPacking));
            // the control's output reaches both: each batch once
            Assert.Equal("70=70", Cl_MODELING.TAKE_STRING_EVENT_INTERIM_MODELING(Cs, key, a[4]));
        }

        [Fact]
        public void QueueTimesOfCentresAndBunkers()
        {
            Chain c = NewChain();
            // The control starts batches at 30, 100, 170, 240, 310 against arrivals at 30..150,
            // giving waits of 40, 80, 120, 160 after the first batch's none.
            Assert.Equal("40=80=120=160", Cl_MODELING.TAKE_STRING_TIME_QUEUE(Cs, c.Key));
            // no bunker: one 0, which the chart of the delays reads as none
            Assert.Equal("0", Cl_MODELING.TAKE_STRING_TIME_QUEUE_BUNKER(Cs, c.Key));
            // the control's queue got 3 long, its longest wait 160 s; the packing never queued
            Assert.Equal(new[] { c.A[0] + "=М=3=160", c.B[0] + "=М=0=0" },
                Cl_REPORT_AUX_DOP.StringLIST_QUEUE_SIZE_TO_ROLE_CHAIN(Cs, c.Key, c.A[1] + "=" + c.B[1]));

            // a bunker collecting orders in pairs (30 s of work) before the shipping: the first of a pair waits 30 s
            long order, batch, shipped;
            string key = BunkerRun(out order, out batch, out shipped);
            // Orders come at 30, 60, 90, 120: the first of each pair waits 30 s for the second,
            // which waits none.
            Assert.Equal("30=0=30=0", Cl_MODELING.TAKE_STRING_TIME_QUEUE_BUNKER(Cs, key));
            // the bunker lets its batches go at 90 and 150; the shipping queues the second order of each batch
            Assert.Equal("60", Cl_MODELING.TAKE_STRING_EVENT_OUT_MODELING(Cs, key, batch));
            // The shipping has one workplace, so the second order of each batch waits out the
            // first's 20 s.
            Assert.Equal("20=20", Cl_MODELING.TAKE_STRING_TIME_QUEUE(Cs, key));
        }

        [Fact]
        public void CriticalPointIsTheLongestQueueWithItsTokens()
        {
            Chain c = NewChain();
            // at 150 batches 3, 4, 5 wait for the control: 5 batches in by then; the first batch left at 125
            string[] heading = Cl_REPORT_AUX_DOP.GET_FOR_CRITICAL_POINT_DATA_HEADING(Cs, c.Key).Split('@');
            // heading[4] is the key that the token list below is read by.
            Assert.Equal(new[] { "Контролёр " + c.Tag, "5", "125", "125" }, heading.Take(4));
            // Each token is written as number@wait@event@process@1 and ended by "$"; the waits
            // match the queue times.
            string batch = "@Партия " + c.Tag + "@Контроль " + c.Tag + "@1$";
            Assert.Equal("3@80" + batch + "4@120" + batch + "5@160" + batch,
                Cl_REPORT_AUX_DOP.GET_LIST_TOKEN_FOR_CRITICAL_POINT(Cs, c.Key, heading[4]));
            Assert.Equal(0, Cl_REPORT_AUX_DOP.GET_FOR_CRITICAL_POINT_TIME_IN_QUEUE(Cs, c.Key, c.A[1], 1));
            // a run with no queue has no critical point; a record that is not there has no queue
            Assert.Equal("", Cl_REPORT_AUX_DOP.GET_FOR_CRITICAL_POINT_DATA_HEADING(Cs, NewChain(1).Key));
            Assert.Equal("", Cl_REPORT_AUX_DOP.GET_FOR_CRITICAL_POINT_LIST_TAIL_TOKEN_(Cs, "-1"));
        }

        [Fact]
        public void StaticRegimeOfChainFromItsStartAndFinishTimes()
        {
            Chain c = NewChain();
            long start = c.A[2], finish = c.B[4];
            // 125 is the first exit and 150 the last entry.
            Assert.Equal(new[] { 30, 405, 405, 125, 150 }, new[] { Cl_REPORT_AUX_DOP.TAKE_TIME_START_CHAIN(Cs, c.Key, start),
                Cl_REPORT_AUX_DOP.TAKE_TIME_FINISH_CHAIN(Cs, c.Key, finish), Cl_REPORT_AUX_DOP.TAKE_TIME_FINISH_CHAIN_NEW(Cs, c.Key, finish),
                Cl_REPORT_AUX_DOP.TAKE_TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN(Cs, c.Key, start, finish),
                Cl_REPORT_AUX_DOP.TAKE_TIME_POINT_EXIT_FROM_STATIC_CHAIN(Cs, c.Key, start, finish) });
            // 405 - 30 = 375, 125 - 30 = 95, 405 - 150 = 255.
            Assert.Equal(new[] { 375, 95, 255 }, new[] { Cl_MODEL_AUXILIARY.GET_SPAN_MODELING_CHAIN(Cs, c.Key, start, finish),
                Cl_MODEL_AUXILIARY.GET_SPAN_ENTER_TO_STATIC_CHAIN(Cs, c.Key, start, finish),
                Cl_MODEL_AUXILIARY.GET_SPAN_EXIT_FROM_STATIC_CHAIN(Cs, c.Key, start, finish) });
            // the first batch: in at 30, out at 125
            Assert.Equal(125, Cl_REPORT_AUX_DOP1.GET_MIN_TIME_EVENT_FINISH_FOR_CHAIN(Cs, c.Key, finish));
            Assert.Equal(30, Cl_REPORT_AUX_DOP1.GET_TIME_VXOD_FIRST_TOKEN(Cs, c.Key, finish));
            // static from 125 to 405 - 95 = 310; by then 3 batches were out
            Assert.Equal("1=30=125=310=405", Cl_REPORT_AUX_DOP.CHEK_STATIC_REGIME(Cs, c.Key, start, finish));
            Assert.Equal(3, Cl_REPORT_AUX_DOP.GET_COUNT_VIX_EVENT_CHAIN(Cs, c.Key, 310, finish));
            // a single batch never gets there; a chain whose finish the run never reached has no times
            Chain one = NewChain(1);
            // A flag of 0 marks no static regime; its points fall back to the single batch's own
            // in and out times, 30 and 125.
            Assert.Equal("0=30=125=30=125", Cl_REPORT_AUX_DOP.CHEK_STATIC_REGIME(Cs, one.Key, one.A[2], one.B[4]));
            Assert.Equal(0, Cl_REPORT_AUX_DOP.TAKE_TIME_POINT_EXIT_FROM_STATIC_CHAIN(Cs, c.Key, start, c.A[2]));
        }

        [Fact]
        public void ProcessAtEitherEndOfEventAndPayOfRole()
        {
            string tag = NewId().ToString();
            long[] m = SimulationTests.Model(tag);
            Assert.Equal(m[1], Cl_REPORT_AUX_DOP.GET_ID_START_PROC_FOR_START_EVENT(Cs, m[2]));
            Assert.Equal(m[1], Cl_REPORT_AUX_DOP.GET_ID_FIN_PROC_FOR_FIN_EVENT(Cs, m[4]));
            // An event that is not there gives 0 rather than an error.
            Assert.Equal(0L, Cl_REPORT_AUX_DOP.GET_ID_FIN_PROC_FOR_FIN_EVENT(Cs, NewId()));
            // the pay of a post (no job writes it) as "min=max"; a post that is not there has none
            Db.Scalar("UPDATE T_POST SET PAY_FROM_POSITION = 30000, PAY_FROM_POSITION_UP = 45000.5 WHERE ID_POST = @p", "@p", m[0]);
            // Both bounds are printed with two decimals and joined by "=".
            Assert.Equal("30000.00=45000.50", Cl_REPORT_AUX_DOP.GET_PAY_ROLE(Cs, m[0]));
            Assert.Equal("0", Cl_REPORT_AUX_DOP.GET_PAY_ROLE(Cs, NewId()));
        }

        [Fact]
        public void RoleLoadIsTheShareOfTheRunItsWorkplacesWereBusy()
        {
            Chain c = NewChain();
            // the control is busy 5 x 70 s, the packing 5 x 25 s of the run's 405 s
            string[] expected = { "1=Контролёр " + c.Tag + "=1=" + Convert.ToString(350.0 / 405), "2=Упаковщик " + c.Tag + "=1=" + Convert.ToString(125.0 / 405) };
            // 350/405 and 125/405 are printed by Convert.ToString in the current culture; both
            // functions must agree.
            Assert.Equal(expected, Cl_MODELING.ZAGRUZRA_ROLE(Cs, c.Key));
            Assert.Equal(expected, Cl_MODELING.ZAGRUZRA_ROLE1(Cs, c.Key));
            // An unknown post gives "0", though an unknown run throws.
            Assert.Equal("0", Cl_MODELING.GET_MODELING_WORKING_ROLE(Cs, c.Key, NewId()));
        }

        // the control's output goes to the packing and to the weighing: two finish events, each with its own side
        [Fact]
        public void SideChainOfFinishEventHasTheRolesThatServeItAlone()
        {
            string tag = NewId().ToString();
            long[] a = SimulationTests.Model(tag);
            long[] b = Packing(tag);
            long[] w = Weighing(tag);
            string key = Run(a, 3);

            // Two finish events, the packing's first.
            Assert.Equal(new[] { b[4], w[4] }, Cl_REPORT_AUX_PERF.LIST_FINISH_EVENT(Cs, key));
            // the weighing works 3 x 40 s of the run's 280 s; the control serves both finish events
            Cl_RowRoleLoad load = Cl_REPORT_AUX_PERF.UNITED_LIST_ZAGRUZKA_NOT_BASIC_CHAIN_FOR_FINISH_EVENT(Cs, key, 0, 0, w[4], "280").Single();
            // 120/280 ≈ 0.4286: the weighing's three 40 s jobs over the run's 280 s.
            Assert.Equal(new object[] { w[0], "Весовщик " + tag, 1, 1, 120.0 / 280 },
                new object[] { load.propID_ROLE, load.propNAME_ROLE, load.propSALARY_TYPE_ROLE, load.propVACANCY_ROLE, load.propLOADING_LEVEL });
            // Only the packing serves the packing's end alone; the control is shared and left out.
            Assert.Equal(b[0], Cl_REPORT_AUX_PERF.UNITED_LIST_ZAGRUZKA_NOT_BASIC_CHAIN_FOR_FINISH_EVENT(Cs, key, 0, 0, b[4], "280").Single().propID_ROLE);
            // The control's output is not a finish event, so it has no side chain.
            Assert.Empty(Cl_REPORT_AUX_PERF.UNITED_LIST_ZAGRUZKA_NOT_BASIC_CHAIN_FOR_FINISH_EVENT(Cs, key, 0, 0, a[4], "280"));
        }

        // the same model: the control (time pay 8200-16400), the packing (piece pay 16400-32800) and the weighing (time pay
        // 8200-16400); 3 batches: the control works 30..240, the packing 100..125, 170..195, 240..265, the weighing 100..140,
        // 170..210, 240..280
        [Fact]
        public void RoleLoadAndLabourCostOfModelForOneFinishEvent()
        {
            string tag = NewId().ToString(), a0 = "=Контролёр " + tag, b0 = "=Упаковщик " + tag, w0 = "=Весовщик " + tag;
            long[] a = SimulationTests.Model(tag);
            long[] b = Packing(tag);
            long[] w = Weighing(tag);
            // no job writes the pay of a post or its kind
            Action<long, int> pay = (post, kind) => Db.Scalar("UPDATE T_POST SET PAY_FROM_POSITION = 8200 * @t, " +
                "PAY_FROM_POSITION_UP = 16400 * @t, SALARY_TYPE = @t WHERE ID_POST = @p", "@t", kind, "@p", post);
            // Kind 1 is time pay and kind 2 piece pay; the pay scales with the kind, so the
            // packing gets 16400-32800.
            pay(a[0], 1);
            pay(b[0], 2);
            pay(w[0], 1);
            string key = Run(a, 3);

            // the packing's chain in the static regime 100..200: the control works 70 + 30 s of it, the packing 25 + 25 s; the
            // weighing serves its own finish event alone: the load of the whole run, 3 x 40 s of 280 s
            List<string> loads = Cl_REPORT_AUX_PERF.UNITED_LIST_ZAGRUZKA_ALL_CHAIN_FOR_MAKE_TABLE(Cs, key, 100, 200, b[4], "280");
            // In 100..200 the control is busy the whole 100 s (load 1) and the packing 50 s of it
            // (0.5); the weighing's load is printed with up to six decimals.
            Assert.Equal(new[] { "1=" + a[0] + a0 + "=1=1=1", "2=" + b[0] + b0 + "=2=1=" + Convert.ToString(0.5),
                "3=" + w[0] + w0 + "=1=1=" + string.Format("{0:0.######}", 120.0 / 280) }, loads);
            // Each chain's side list holds only the role that serves the other finish event.
            Assert.Equal(new[] { w[0] }, Cl_REPORT_AUX_PERF_DOP.LIST_ROLE_ONLY_SIDE_CHAIN(Cs, key, 100, 200, b[4], "280"));
            Assert.Equal(new[] { b[0] }, Cl_REPORT_AUX_PERF_DOP.LIST_ROLE_ONLY_SIDE_CHAIN(Cs, key, 100, 200, w[4], "280"));

            // the chain takes 2 h: the control 2 h at 75 an hour, the packing 2 h x its load 0.5 at 150; the weighing the
            // run's 280 s at 75
            double weighing = Math.Round(280.0 / 3600, 6);
            // The control earns 2 h × 75 = 150 and the packing 2 h × 0.5 = 1 h at 150 = 150; the
            // weighing's 280 s round to 0.077778 h. Hours total 3 + weighing and money 300 +
            // weighing's cost.
            Assert.Equal(new[] { "1" + a0 + "=Повременная=1=2=150", "2" + b0 + "=Сдельная=1=1=150",
                "3" + w0 + "=Повременная=1=" + Convert.ToString(weighing) + "=" + Convert.ToString(Math.Round(weighing * 75, 6)),
                "-=Итого:=-=3=" + Convert.ToString(3 + weighing) + "=" + Convert.ToString(300 + Math.Round(weighing * 75, 6)) },
                Cl_REPORT_AUX_PERF_DOP.CHAIN_MAKE_TABLE_LABOR_COST_ALL_CHAIN(Cs, key, b[4], loads, 100, 200, 7200, "280"));
        }

        [Fact]
        public void SumsOfSampledParametersAndResourcesArePerToken()
        {
            string tag = NewId().ToString();
            long[] a = SimulationTests.Model(tag);
            long[] b = Packing(tag);
            // fixed values (min = max): "Весы" summed on both operations, "Плёнка" not summed, the mass of the batch's box
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, a[1], a[3], "Весы", "ч", 2, 2, 1));
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, b[1], b[3], "Весы", "ч", 3, 3, 1));
            // The last argument 0 keeps "Плёнка" out of the sums.
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, b[1], b[3], "Плёнка", "м", 4, 4, 0));
            long box = NewId();
            Assert.Equal(0, Cl_OBJECT_OPERATION.WRITE_OBJECT_WORK_PARAM_FOR_OPERATION(Cs, a[3], box, box, "1@Масса@кг@7@7"));
            string key = Run(a, 3), both = a[1] + "=" + b[1];

            // 2 from the control plus 3 from the packing, for each of the three tokens.
            Assert.Equal(new[] { 5.0, 5.0, 5.0 }, Cl_MODELING.GET_MODELING_LIST_SUM_RESOURCE_FOR_TOKEN(Cs, key, 0, 0, "Весы", "ч", both));
            // Limited to the control's process, so only its own 2 counts.
            Assert.Equal(new[] { 2.0, 2.0, 2.0 }, Cl_MODELING.GET_MODELING_LIST_SUM_RESOURCE_FOR_TOKEN(Cs, key, 0, 0, "Весы", "ч", a[1].ToString()));
            Assert.Equal(new[] { "5:2", "5:2", "5:2" }, Cl_MODELING.GET_MODELING_LIST_DATA_SUM_RESOURCE_FOR_TOKEN(Cs, key, "Весы", "ч", both)
                .Select(s => s.propVol_double + ":" + s.propVol_long));
            Assert.Empty(Cl_MODELING.GET_MODELING_LIST_SUM_RESOURCE_FOR_TOKEN(Cs, key, 0, 0, "Плёнка", "м", both));
            Assert.Equal(new[] { 7.0, 7.0, 7.0 }, Cl_MODELING.GET_MODELING_LIST_SUM_PARAM_FOR_TOKEN(Cs, key, 0, 0, "Масса", "кг"));
            Assert.Equal(new[] { "7:1", "7:1", "7:1" }, Cl_MODELING.GET_MODELING_LIST_DATA_SUM_PARAM_FOR_TOKEN(Cs, key, "Масса", "кг")
                .Select(s => s.propVol_double + ":" + s.propVol_long));
            // values of one operation, summed or not
            Assert.Equal(new[] { 4.0, 4.0, 4.0 }, Cl_MODELING.GET_MODELING_LIST_NONSUM_RESOURCE(Cs, key, b[1], b[3], "Плёнка ", "м"));
            Assert.Equal(new[] { 7.0, 7.0, 7.0 }, Cl_MODELING.GET_MODELING_LIST_NONSUM_PARAM(Cs, key, a[1], a[3], box, "Масса", "кг"));
            // The mass was written on the control's operation only.
            Assert.Empty(Cl_MODELING.GET_MODELING_LIST_NONSUM_PARAM(Cs, key, b[1], b[3], box, "Масса", "кг"));
        }

        // the run of ParamStatisticsTests: Масса 5 kg in A, 3 kg in B per token; token 3 only in A
        [Fact]
        public void SumOfParameterAlongChainOfRunPlanIsPerToken()
        {
            ParamStatisticsTests.Run r = ParamStatisticsTests.MakeRun();
            // Tokens 1 and 2 pass A and B: 5 + 3 = 8; token 3 is only in A: 5.
            Assert.Equal(new[] { 8.0, 8.0, 5.0 }, Cl_MODELING.GET_MODELING_LIST_SUM_PARAM(Cs, r.Key, r.InA, r.OutB, "Масса", "кг"));
            // the chain from B's input: A comes before it and is left out
            Assert.Equal(new[] { 3.0, 3.0 }, Cl_MODELING.GET_MODELING_LIST_SUM_PARAM(Cs, r.Key, r.InB, r.OutB, "Масса", "кг"));
            // no chain from B's input to A's output; a parameter that is not summed
            Assert.Empty(Cl_MODELING.GET_MODELING_LIST_SUM_PARAM(Cs, r.Key, r.InB, r.OutA, "Масса", "кг"));
            Assert.Empty(Cl_MODELING.GET_MODELING_LIST_SUM_PARAM(Cs, r.Key, r.InA, r.OutB, "Температура", "C"));
        }

        [Fact]
        public void EventsAreLookedUpInTheRunsPlanAndDrawnAsLayers()
        {
            Chain c = NewChain(1);
            long run = CL_GRAPH_PROC.GET_ID_MODELING_BY_ID_RUN(Cs, c.Key);
            string plan = ReadBD.READ_PLAN_PROCESS_RUN(Cs, run);
            // Looks up the h_kod that the run's plan gives an event; the layer names below embed
            // it.
            Func<long, string> code = e => (string)XElement.Parse(plan).Descendants("event").Single(x => (string)x.Attribute("id") == e.ToString()).Attribute("h_kod");
            string p = "Партия " + c.Tag, done = "Проверено " + c.Tag, packed = "Упаковано " + c.Tag;

            Assert.Equal(c.A[2] + "=" + p, Cl_MODELING.Get_ID_NAME_EVENT_START(Cs, run, c.A[2].ToString(), c.A[1].ToString()));
            // the control's output leads to the packing's input event (a procedure); the packing's output to nothing
            Assert.Equal("1=" + c.B[2] + "=" + done, Cl_MODELING.Get_ID_NAME_EVENT_FINISH(Cs, run, code(c.A[4]), c.A[1].ToString()));
            // A leading "0" means the packing's output leads to no further procedure.
            Assert.Equal("0=" + c.B[4] + "=" + packed, Cl_MODELING.Get_ID_NAME_EVENT_FINISH(Cs, run, code(c.B[4]), c.B[1].ToString()));
            Assert.Equal(c.B[4].ToString(), Cl_MODELING.Get_ID_EVENT_FINISH(Cs, run, packed, c.B[1].ToString()));

            // the layers: events and processes of each layer, then the links event -> process -> event
            string pa = "p" + c.A[1], pb = "p" + c.B[1], ea = "e" + code(c.A[2]) + "_" + c.A[2], eb = "e" + code(c.A[4]) + "_" + c.A[4],
                   ec = "e" + code(c.B[4]) + "_" + c.B[4];
            // "#" separates the nodes and "%" starts the links, which are separated by "&".
            Assert.Equal("e4:" + ea.Substring(1) + ":" + p + "#" + pa + ":Контроль " + c.Tag + ":Контролёр " + c.Tag + ":0#e6:" + eb.Substring(1) + ":" + done +
                "#" + pb + ":Упаковка " + c.Tag + ":Упаковщик " + c.Tag + ":0#e6:" + ec.Substring(1) + ":" + packed +
                "%" + ea + ":" + pa + "&" + pa + ":" + eb + "&" + eb + ":" + pb + "&" + pb + ":" + ec,
                Cl_MODELING.MAKING_STRING_LAYER_FOR_DRAW_MODEL(Cs, plan));
        }

        [Fact]
        public void UnitAndPostListsForCalendarPlan()
        {
            long unit = NewId(), sector = NewId(), master = NewPost("Мастер", 2), fitter = NewPost("Слесарь", 3),
                 welder = NewPost("Сварщик", 4);
            Func<long, string, string, object[], XElement> V = (id, name, type, children) =>
                new XElement("vroot", new XAttribute("id", id), new XAttribute("Name", name), new XAttribute("type", type), children);
            ClWriteRootClass.WritePlanOrg(Cs, 1, V(NewId(), "Завод", "org", new object[] { V(unit, "Цех", "unit", new object[] {
                V(master, "Мастер", "post", null), V(sector, "Участок", "unit", new object[] {
                    V(fitter, "Слесарь", "post", null), V(NewId(), "Бригада", "unit", new object[] { V(welder, "Сварщик", "post", null) }) }) }) }).ToString());

            // Sub-units under Цех at every depth, numbered in order.
            Assert.Equal(new[] { "1.=Участок", "2.=Бригада" }, Cl_MODELING.GET_LIST_TABLE1(Cs, unit));
            // Only posts placed directly under Цех, with the count given to NewPost.
            Assert.Equal(new[] { "- Мастер ( Количество шт. ед. роли - 2 )" }, Cl_MODELING.GET_LIST_TABLE2(Cs, unit));
            // 3 fitters and 4 welders: the count takes in the Бригада nested under Участок.
            Assert.Equal(new[] { "- Участок ( Количество шт.ед. подр. - 7 )" }, Cl_MODELING.GET_LIST_TABLE3(Cs, unit));
        }

        [Fact]
        public void RawRunDataAndItsLogFiles()
        {
            Chain c = NewChain(2, DateKey());
            string p = "Партия " + c.Tag;
            List<Cl_MODELING_DATA> data = Cl_MODELING.GET_LIST_MODELING_DATA_RUN(Cs, c.Key);
            // Two batches give 24 rows.
            Assert.Equal(24, data.Count);
            // Row 5 is the second batch (h_kod 2) arriving at 60.
            Cl_MODELING_DATA d = data[5];
            Assert.Equal(string.Join("|", c.Key, c.A[0], "Контролёр " + c.Tag, -1, "Контроль " + c.Tag, c.A[1], p, c.A[2], 2, 60, "50"),
                string.Join("|", d.propDATE_TIME, d.propID_ROLE, d.propNAME_ROLE, d.propITEM_RES, d.propNAME_PROC, d.propID_PROC,
                    d.propNAME_EVENT, d.propID_EVENT, d.propH_KOD, d.propINT_TIME, d.propKIND_EVENT));
            // for the log: the kind of step by name, the free workplaces of the centre then
            List<Cl_LogModeling> log = Cl_MODELING.GET_LIST_MODELING_DATA_RUN_FOR_LOG_FILE(Cs, c.Key);
            // Batch 2 arrives at 60 while the control is busy and queues; at 125 the packing frees
            // its one workplace.
            Assert.Equal(new[] { p + "|Входное событие|30|-1|0|1", p + "|В очередь|60|-1|0|2", "Free_Center|Ресурс освобожден|125|0|1|0" },
                new[] { log[0], log[5], log[15] }.Select(l => string.Join("|", l.name_ev, l.type_event, l.time_on_scale, l.num_hold_resources, l.count_free_resources, l.token)));
            Assert.Equal("Контроль " + c.Tag + "||Контролёр " + c.Tag, log[0].name_proc + "|" + log[0].name_subprocess + "|" + log[0].role);

            string file = Path.Combine(Path.GetTempPath(), "galdaza_run_" + c.Key + ".txt");
            // The file is filled first so that the line counts show it is overwritten, not
            // appended to.
            File.WriteAllText(file, "прежний");
            Assert.Equal(0, Cl_MODELING.MAKING_FILE_RUN(Cs, c.Key, file));
            string[] lines = File.ReadAllLines(file);
            Assert.Equal("Событий: 2, период 1000  сек.  Строка событий (delta t) =30=60=", lines[2]);
            // 8 header lines come before the 24 rows.
            Assert.Equal(8 + 24, lines.Length);
            Assert.StartsWith(string.Format("{0,-15} | {1,5} | {2,-25} | {3,-7} | {4,-25} | {5,-7} | {6,-7} | {7,6} | {8,6}",
                "Контролёр " + c.Tag, -1, "Контроль " + c.Tag, c.A[1], p, c.A[2], 1, 30, "4"), lines[8]);

            Assert.Equal(0, Cl_MODELING.MAKING_FILE_RUN_NEW(Cs, c.Key, file));
            lines = File.ReadAllLines(file);
            Assert.Equal(" Событий: 2, период: 1000  сек.  Строка событий (delta t) 30=60=", lines[1]);
            // The newer format has 11 header lines before the same 24 rows.
            Assert.Equal(11 + 24, lines.Length);
            Assert.StartsWith("|" + p.PadRight(30) + "|Контроль " + c.Tag, lines[11]);
            File.Delete(file);
        }
    }
}

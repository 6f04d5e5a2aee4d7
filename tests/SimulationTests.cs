using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using GaldaZa;
using Xunit;

namespace Tests
{
    // The simulator (modelling runs): a run of a small model, the run's rows (head, centres, data, time line) and
    // their readers, the run's status, list and deletion, the walk and run time of one procedure, the bunker's steps,
    // parameter blocks, queues and the signal file
    public class SimulationTests
    {
        private const string WaitsForAreaE =
            "the run names its events through valtavanSP_GET_NAME_EVENT_BY_ID (CL_GRAPH_PROC.GetNameEvent), area E's";

        private static readonly string Cs = Db.ConnectionString;

        private static long NewId()
        {
            return (long)Cl_CommonFunc.GetIdentifier(Cs);
        }

        // a run's key, "yyyyMMdd_HHmmss" in form, unique by a new identifier
        private static string NewKey()
        {
            long id = NewId();
            return "19" + (id % 1000000).ToString("000000") + "_" + (id / 1000000 % 1000000).ToString("000000");
        }

        private static long NewPost(string name, int vacancies)
        {
            long id = NewId();
            Assert.Equal(0, WriteBD.INSERT_POST(Cs, new CL_POST { propID_POST = id, propKOD_POST = "М", propNAME_POST = name,
                propSHORT_NAME_POST = name, propDATE_CREATE = DateTime.Now, propNUMBER_VACANCY = vacancies }));
            return id;
        }

        private static long NewProc(string name, long post)
        {
            long id = NewId();
            Assert.Equal(0, WriteBD.INSERT_BP(Cs, new clPROCEDURE { propID_BP = id, propNAME_BP = name, propFULL_NAME_BP = name,
                propPRIORITY = 1, propDATE_CREATE = DateTime.Now, propDESCRIPTION = "-", propFK_ID_POST = post }));
            return id;
        }

        private static long AddBo(long bp, int kind, string name)
        {
            long id = NewId();
            Assert.Equal(0, WriteBD.INSERT_BO(Cs, new clOPERATION { propID_BO = id, propFK_ID_BP = bp, propNAME_BO = name,
                propKOD_TYPE_BO = kind, propPOS_LEFT = 10, propPOS_TOP = 20, propSYGN_Y = 0, propDATE_CREATE = DateTime.Now }));
            return id;
        }

        // arrows "from>to>tag" (tag 0 plain, 1 yes, 2 no) between blocks of the process
        private static void Connect(long bp, params long[][] arrows)
        {
            Assert.Equal(0, ObmenBD.PROC_INSERT_CONNECT(Cs, bp,
                string.Join("*", arrows.Select(a => NewId() + ":1:" + a[0] + ":" + a[1] + ":" + a[2] + ":"))));
        }

        private static void Operation(long bo, string name, int seconds)
        {
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, new CL_ATTR_BO { propID_BO = bo, propNAME_BO = name, propSHORT_NAME_BO = name,
                propKOD_BO = "OP", propDESCRIPTION = "-", propMIN_TIME = TimeSpan.FromSeconds(seconds), propMAX_TIME = TimeSpan.FromSeconds(seconds) }));
        }

        private static void OutputDelay(long bo, string name, int minSeconds, int maxSeconds)
        {
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_OUTPUT(Cs, new CL_ATTR_EVENT_OUTPUT { propID_BO = bo, propNAME_BO = name,
                propSHORT_NAME_BO = name, propKOD_BO = "E", propDESCRIPTION = "-",
                propDELAY_MIN = TimeSpan.FromSeconds(minSeconds), propDELAY_MAX = TimeSpan.FromSeconds(maxSeconds) }));
        }

        // a post of one workplace with its process: input event -> operation (60 s) -> output event (delay 10 s);
        // the ids of the post, the process and the blocks
        private static long[] Model(string tag)
        {
            long post = NewPost("Контролёр " + tag, 1);
            long bp = NewProc("Контроль " + tag, post);
            long start = AddBo(bp, 4, "Партия " + tag), check = AddBo(bp, 1, "Проверка"), finish = AddBo(bp, 6, "Проверено " + tag);
            Connect(bp, new[] { start, check, 0L }, new[] { check, finish, 0L });
            Operation(check, "Проверка партии", 60);
            OutputDelay(finish, "Проверено " + tag, 10, 10);
            return new[] { post, bp, start, check, finish };
        }

        private static void Head(string key, long startEvent, string centres)
        {
            Assert.Equal(0, WriteBD.INSERT_MODELING_HEAD(Cs, new Cl_MODELING_HEAD { propDATE_TIME = key, propNUMBER_EVENT = 3,
                propPERIOD = 500, propSTRING_EVENT = "10=20=30=", propTYPE_STREAM = 2, propSIGN_UNIT_TIME = 1,
                propID_START_EVENT = startEvent, propMARK_RUN = 2 }, "<vroot/>", centres));
        }

        // the run's trace: kind@time@token@workplace@event, in the order written
        private static string Trace(string key)
        {
            return (string)Db.Scalar("SELECT STRING_AGG(KIND_EVENT || '@' || INT_TIME || '@' || H_KOD || '@' || ITEM_RES || '@' || NAME_EVENT, ' ' " +
                "ORDER BY ID_AUX) FROM T_MODELING_DATA WHERE DATE_TIME = @k", "@k", key);
        }

        // the time line as CL_GRAPH_PROC reads it from (time, busy workplaces, queue) triples of one centre
        private static string TimeLine(long role, params int[] v)
        {
            return string.Join("$", Enumerable.Range(0, v.Length / 3).Select(i => v[3 * i] + "=" + role + "=" + v[3 * i + 1] + "=" + v[3 * i + 2]));
        }

        private static object MarkOf(string key)
        {
            return Db.Scalar("SELECT MARK_RUN FROM T_MODELING_HEAD WHERE DATE_TIME = @k", "@k", key);
        }

        [Fact(Skip = WaitsForAreaE)]
        public void ModellingRunWritesItsCentresTraceAndTimeLine()
        {
            string tag = NewId().ToString();
            long[] m = Model(tag);
            string key = NewKey(), p = "Партия " + tag, f = "Проверено " + tag;

            // two batches 30 s apart (a fixed interval): the second waits in the queue while the first is checked
            Assert.Equal("ok", CL_NEW_MODELING_RUN.ModelingRun(Cs, key, m[2], 1000, 2, 30, 2, 1, "0", 1));
            Assert.Equal(1, MarkOf(key));
            Assert.Equal(m[0] + "#Контролёр " + tag + "#1", ReadBD.StringListCenter(Cs, key));
            Assert.Equal(2, A_CLASS_PERFOM.TAKE_COUNT_FLOW_START_EVENT(Cs, key));
            Assert.Equal(string.Join(" ", "4@30@1@-1@" + p, "-5@30@1@-1@" + p, "Perfom@60@1@0@" + f, "60@30@1@-1@" + p,
                "4@60@2@-1@" + p, "50@60@2@-1@" + p, "6@100@1@0@" + f, "-4@100@0@0@Free_Center",
                "-6@100@2@0@" + p, "Perfom@60@2@0@" + f, "6@170@2@0@" + f, "-4@170@0@0@Free_Center"), Trace(key));
            // time, centre, busy workplaces, queue
            Assert.Equal(TimeLine(m[0], 30, 1, 0, 60, 1, 1, 100, 0, 1, 100, 1, 0, 170, 0, 0), CL_GRAPH_PROC.GET_MODELING_TIME_LINE(Cs, key));
            Assert.Equal("00:02:50", CL_GRAPH_PROC.GET_TOTAL_MODELING_TIME(Cs, key));

            // a run that goes on past its period fails and is marked so
            string late = NewKey();
            Assert.StartsWith("Err - 999  Ошибка. Превышено время моделирования", CL_NEW_MODELING_RUN.ModelingRun(Cs, late, m[2], 50, 2, 30, 2, 1, "0", 1));
            Assert.Equal(3, MarkOf(late));
        }
    }
}

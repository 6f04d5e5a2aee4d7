using System;
using System.IO;
using System.Linq;
using GaldaZa;
using Xunit;
using Cl_RELATE_LOG_USER = MelvaLix.Cl_RELATE_LOG_USER;

namespace Tests
{
    // The data builders that the tests of several areas share, each writing through the library's own write jobs under
    // fresh ids, and a few small helpers of theirs (a test file takes them in with `using static Tests.Make;`)
    internal static class Make
    {
        /// <summary>
        /// All builders write through this one connection string.
        /// </summary>
        private static readonly string Cs = Db.ConnectionString;

        internal static long NewId()
        {
            // The id is drawn from the database through the library and cast to the long the
            // GaldaZa writers take.
            return (long)Cl_CommonFunc.GetIdentifier(Cs);
        }

        internal static TimeSpan Min(int minutes)
        {
            return TimeSpan.FromMinutes(minutes);
        }

        // a figure as the libraries write it with four decimals
        internal static string F4(double value)
        {
            return string.Format("{0:f4}", value);
        }

        internal static long NewPost(string name, int vacancies = 1, int status = 0)
        {
            long id = NewId();
            // Write jobs return 0 on success. Each builder asserts this, so a failed write stops
            // the test at its cause.
            Assert.Equal(0, WriteBD.INSERT_POST(Cs, new CL_POST { propID_POST = id, propKOD_POST = "М", propNAME_POST = name,
                propSHORT_NAME_POST = name, propDATE_CREATE = DateTime.Now, propNUMBER_VACANCY = vacancies, propSTATUS = status }));
            return id;
        }

        /// <summary>
        /// Only builds the record, for tests that pass it to write jobs themselves.
        /// </summary>
        internal static clPROCEDURE Procedure(long id, string name, long post, int priority = 1, int type = 0)
        {
            return new clPROCEDURE { propID_BP = id, propNAME_BP = name, propFULL_NAME_BP = name, propPRIORITY = priority,
                propDATE_CREATE = DateTime.Now, propDESCRIPTION = "-", propFK_ID_POST = post, propTYPE_BP = type };
        }

        // a process of the main plan (type 0), a bunker's (2), a synchroniser's (1), ...
        internal static long NewProc(string name, long post, int priority = 1, int type = 0)
        {
            long id = NewId();
            Assert.Equal(0, WriteBD.INSERT_BP(Cs, Procedure(id, name, post, priority, type)));
            return id;
        }

        internal static clOPERATION Bo(long id, long bp, int kind, string name, int left = 10, int top = 20, int sygn = 0)
        {
            return new clOPERATION { propID_BO = id, propFK_ID_BP = bp, propNAME_BO = name, propKOD_TYPE_BO = kind,
                propPOS_LEFT = left, propPOS_TOP = top, propSYGN_Y = sygn, propDATE_CREATE = DateTime.Now };
        }

        internal static long AddBo(long bp, int kind, string name, int left = 10, int top = 20, int sygn = 0)
        {
            long id = NewId();
            Assert.Equal(0, WriteBD.INSERT_BO(Cs, Bo(id, bp, kind, name, left, top, sygn)));
            return id;
        }

        // a block of a sub-process procedure
        internal static long AddSubBo(long bp, int kind, string name)
        {
            long id = NewId();
            Assert.Equal(0, Cl_SUBPROCESS.INSERT_BO_PROC_SUBPROCESS(Cs, Bo(id, bp, kind, name)));
            return id;
        }

        // a connector of the given kind between two blocks of the process
        internal static clCONNECTION Link(long id, long bp, long from, long to, int kind = 1)
        {
            return new clCONNECTION { propID_CONNECT = id, propFK_ID_BP = bp, propTYPE_CONNECT = kind, propID_START_BO = from,
                propID_FIN_BO = to, propTAG_Y_N = 0, propDATA_FIGURES = "" };
        }

        internal static void Connect(long bp, long from, long to, int kind = 1)
        {
            Assert.Equal(0, WriteBD.INSERT_CONNECT(Cs, Link(NewId(), bp, from, to, kind)));
        }

        // arrows "from>to>tag" (tag 0 plain, 1 yes, 2 no) between blocks of the process, as the editor sends them
        internal static void Connect(long bp, params long[][] arrows)
        {
            // Records are joined by "*", each "id:1:from:to:tag:" with a trailing colon. Arrow {5,
            // 6, 1} under new id 40 becomes "40:1:5:6:1:". Every arrow needs three entries.
            Assert.Equal(0, ObmenBD.PROC_INSERT_CONNECT(Cs, bp,
                string.Join("*", arrows.Select(a => NewId() + ":1:" + a[0] + ":" + a[1] + ":" + a[2] + ":"))));
        }

        // a stored plan of the given kind and code as text (no job reads it whole)
        internal static string StoredPlan(string kind, long kod)
        {
            // The cast makes the scalar come back as a string.
            return (string)Db.Scalar("SELECT CAST(PLAN AS TEXT) FROM T_PLAN WHERE KIND_PLAN = @k AND KOD_PLAN = @c", "@k", kind, "@c", kod);
        }

        // a folder that ships with GaldaZa (002_GALDAZA/<folder>: the report templates), found up from the tests' own folder
        internal static string Shipped(string folder)
        {
            // The trailing separator is trimmed first; otherwise GetDirectoryName would return the
            // same folder and the loop would never move. If no such folder exists up to the root,
            // GetDirectoryName gives null and Path.Combine throws.
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repo, "002_GALDAZA"))) repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
            return Path.Combine(repo, "002_GALDAZA", folder);
        }

        internal static CL_PERSON Person(long id, string family)
        {
            // The clock number carries the id, so it differs between persons.
            return new CL_PERSON { propID_PERSON = id, propCLOCK_NUMBER = "Т-" + id, propFAMILY = family, propNAME_PERSON = "Иван",
                propPATRONYMIC = "Петрович", propINIT_NAME = "И.", propINIT_PATRON = "П.", propDATE_BIRTH = new DateTime(1980, 5, 17),
                propTEL = "+7 900 000", propEMAIL = "ip@example.org", propDOC_NAME = "паспорт", propDOC_SERIES = "45 01",
                propDOC_GIVE_ORG = "ОВД", propDOC_GIVE_DATE = new DateTime(2000, 6, 1), propEDUC = "высшее",
                propEDUC_ORG = "МГТУ", propEDUC_GOD_FINISH = "2002", propDATE_CREATE = DateTime.Now };
        }

        // a GaldaZa user is a person (id_user = id_person); the user's posts are those of the person's employees
        internal static void WriteUser(long person, string family, string login, string password, DateTime expires, params long[] posts)
        {
            // The person is written first, because the employees and the login both refer to its
            // id.
            Assert.Equal(0, WriteBD.INSERT_PERSON(Cs, Person(person, family)));
            foreach (long post in posts)
                Assert.Equal(0, WriteBD.INSERT_EMPLOYEE(Cs, new CL_EMPLOYEE { propID_EMPLOYEE = NewId(), propFK_ID_POST = post,
                    propFK_ID_PERSON = person, propDATE_CREATE = DateTime.Now }));
            // Status 1 is the one AuthAdmin accepts as administrator.
            Cl_RELATE_LOG_USER.Insert_LOG_USER(Cs, (ulong)person, login, password, 1, expires);
        }
    }
}

/*
 * These tests drive the GaldaZa calls for the organisation plan, persons and employees, users and
 * their online sessions, access checks, selection tables, process blocks, modelling runs, stored
 * plans and log files, against a live database. The helper WriteOrgPlan writes a vroot tree of
 * org, unit and post elements as root class 1. Several tests then read that plan back through tree
 * views, a GZip stream, role and unit rolls, or use it for access rules. Users come from User,
 * whose login is "user" plus the person id, so IdOfLogin gets that id back. Results are pinned as
 * codes and strings, or checked by direct SQL through Db.Scalar where no reader is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GaldaZa;
using Xunit;
using WebTreeView = System.Web.UI.WebControls.TreeView;
using WinTreeView = System.Windows.Forms.TreeView;
using static Tests.Make;

namespace Tests
{
    // GaldaZa organisation, users and sessions against the database
    public class OrganisationTests
    {
        /// <summary>
        /// One connection string read once from Db and passed to every call.
        /// </summary>
        private static readonly string Cs = Db.ConnectionString;

        // a user on the posts, named "user<id>"; gives the login
        private static string User(long[] posts, string password = "Пароль-1", int daysLeft = 30)
        {
            // The login string is passed twice to WriteUser. The expiry is now plus daysLeft, so a
            // negative value gives a user who has already expired.
            long person = NewId();
            string login = "user" + person;
            WriteUser(person, login, login, password, DateTime.Now.AddDays(daysLeft), posts);
            return login;
        }

        private static long IdOfLogin(string login)
        {
            // Substring(4) strips the "user" prefix, so "user1234" gives 1234; this only works for
            // logins made by User.
            return long.Parse(login.Substring(4));
        }

        // The plan of the organisation: a director right under it, a unit with its chief, an engineer, an unknown post
        // (not in T_POST) and a sector with a technician and an administrator (super-user)
        private class Org
        {
            /// <summary>
            /// Posts come from NewPost; Root, Unit, Sector and Unknown are bare ids that exist only
            /// as elements of the plan.
            /// </summary>
            public long Root, Director, Unit, Chief, Engineer, Unknown, Sector, Technician, Admin;
        }

        private static Org WriteOrgPlan()
        {
            // NewPost's second argument is the post's number of staff units (the engineer's 3
            // comes back as its vacancies), and status marks the chief (1) and the super-user (9).
            var o = new Org { Root = NewId(), Director = NewPost("Директор"), Unit = NewId(), Chief = NewPost("Начальник", status: 1),
                Engineer = NewPost("Инженер", 3), Unknown = NewId(), Sector = NewId(), Technician = NewPost("Техник", 2),
                Admin = NewPost("Администратор", status: 9) };
            // V builds one vroot element; a null children array adds nothing, which is how the
            // post leaves are made.
            Func<long, string, string, object[], XElement> V = (id, name, type, children) =>
                new XElement("vroot", new XAttribute("id", id), new XAttribute("Name", name), new XAttribute("type", type), children);
            // The intern post sits first in the sector, ahead of the technician and the
            // administrator. Some of the access checks below depend on that order.
            XElement plan = V(o.Root, "Организация", "org", new object[] {
                V(o.Director, "Директор", "post", null),
                V(o.Unit, "Отдел", "unit", new object[] {
                    V(o.Chief, "Начальник", "post", null), V(o.Engineer, "Инженер", "post", null),
                    V(o.Sector, "Сектор", "unit", new object[] {
                        V(o.Unknown, "Стажер", "post", null), V(o.Technician, "Техник", "post", null),
                        V(o.Admin, "Администратор", "post", null) }) }) });
            // The plan is written as the plan of root class 1, which the readers below use.
            ClWriteRootClass.WritePlanOrg(Cs, 1, plan.ToString());
            return o;
        }

        private static XElement OrgPlanFromStream()
        {
            // The plan comes back as a GZip-compressed stream of text in code page 1251.
            Stream zipped = Cl_READ_OBJECT.READ_PLAN_Organization(Cs);
            // Seeking to the start lets GZipStream read the whole compressed body from the
            // beginning.
            zipped.Seek(0, SeekOrigin.Begin);
            using (var text = new StreamReader(new GZipStream(zipped, CompressionMode.Decompress), Encoding.GetEncoding(1251)))
                return XElement.Parse(text.ReadToEnd());
        }

        [Fact]
        public void OrganisationIsWrittenWithItsPersonsOrdersAndEmployees()
        {
            // All ids are chosen by the caller; the department points at the order through
            // propFK_ID_NUMBER_ORDER.
            long unit = NewId(), department = NewId(), order = NewId(), person = NewId(), employee = NewId();
            long post = NewPost("Инженер", 2), other = NewPost("Техник");
            var u = new CL_UNIT { propID_UNIT = unit, propFULL_NAME = "Отдел главного механика", propSHORT_NAME = "ОГМ",
                propDATE_CREATE = DateTime.Today, propDESCRIPT = "", propUNIT_FUNCT = "ремонт" };
            Assert.Equal(0, WriteBD.INSERT_UNIT(Cs, u));
            Assert.Equal(0, WriteBD.INSERT_DEPARTMENT(Cs, new CL_DEPARTMENT { propID_DEPARTMENT = department, propLNAME = "Бюро",
                propSHORT_NAME = "Б", propKOD_DEPARTMENT = "12", propFK_ID_NUMBER_ORDER = order, propDATE_CREATE = DateTime.Today,
                propDESCRIPT = "" }));
            Assert.Equal(0, WriteBD.INSERT_ORDER(Cs, new CL_ORDER { propID_ORDER = order, propNUMBER_ORDER = "17-к",
                propNAME_ORDER = "О создании", propFULL_NAME_ORDER = "О создании бюро", propDATE_ORDER = new DateTime(2024, 3, 1),
                propDESCRIPT_ORDER = "", propDATE_CREATE = DateTime.Now }));
            Assert.Equal(0, WriteBD.INSERT_PERSON(Cs, Person(person, "Петров")));
            var e = new CL_EMPLOYEE { propID_EMPLOYEE = employee, propFK_ID_POST = post, propFK_ID_PERSON = person,
                propDATE_CREATE = DateTime.Now };
            Assert.Equal(0, WriteBD.INSERT_EMPLOYEE(Cs, e));
            e.propFK_ID_POST = other;
            // UPDATA_EMPLOYEE rewrites the employee row with its new post, as the SQL check below
            // shows.
            Assert.Equal(0, WriteBD.UPDATA_EMPLOYEE(Cs, e));

            // each field of the person and of the order lands in its own column
            Assert.Equal("17-к", Db.Scalar("SELECT NUMBER_ORDER FROM T_ORDER WHERE ID_ORDER = @id", "@id", order));
            // The expected text is the fields that Person fills in, joined by '|' in the order of
            // the columns listed.
            Assert.Equal("+7 900 000|ip@example.org|высшее|МГТУ|2002|И.|П.", Db.Scalar("SELECT CONCAT_WS('|', TEL, EMAIL, EDUC, " +
                "EDUC_ORG, EDUC_GOD_FINISH, INIT_NAME, INIT_PATRON) FROM T_PERSON WHERE ID_PERSON = @id", "@id", person));
            Assert.Equal(other, Convert.ToInt64(Db.Scalar("SELECT FK_ID_POST FROM T_EMPLOYEE WHERE ID_EMPLOYEE = @id", "@id", employee)));

            // an id that is taken and a post that is not there are refused
            var ex = Assert.Throws<ApplicationException>(() => WriteBD.INSERT_UNIT(Cs, u));
            Assert.Contains("Подразделение с кодом " + unit + " уже есть", ex.Message);
            e.propID_EMPLOYEE = NewId();
            // A fresh employee id with a post id that T_POST lacks makes the insert throw.
            e.propFK_ID_POST = NewId();
            Assert.Contains("Должности с кодом", Assert.Throws<ApplicationException>(() => WriteBD.INSERT_EMPLOYEE(Cs, e)).Message);
        }

        [Fact]
        public void OrgPlanIsReadIntoTreesAndAsGZipStreamAndRenamed()
        {
            Org o = WriteOrgPlan();

            var win = new WinTreeView();
            // The view gets a caption node first; the plan for root class 1 hangs beneath it.
            new Cl_ReadPlanOrg(ref win, Cs).ReadPLAN_ORGANIZATION_To_Treevie(1);
            Assert.Equal("Организационно-штатная структура", win.Nodes[0].Text);
            System.Windows.Forms.TreeNode root = win.Nodes[0].Nodes[0];
            Assert.Equal("Организация", root.Text);
            // Tag holds the element id as a boxed int, so the expected value is cast to int.
            Assert.Equal((int)o.Root, root.Tag);
            // Children keep the order of the plan.
            Assert.Equal(new[] { "Директор", "Отдел" }, root.Nodes.Cast<System.Windows.Forms.TreeNode>().Select(n => n.Text));
            // The plan's root node is left selected.
            Assert.Same(root, win.SelectedNode);

            var web = new WebTreeView();
            new Cl_FactoryPlanForWeb(ref web, Cs).ReadRoot_To_TreeView();
            System.Web.UI.WebControls.TreeNode org = web.Nodes[0].ChildNodes[0];
            Assert.Equal(" - Организация", org.Text);
            // Web nodes carry "type=id" in Value, and their picture depends on the type: org, unit
            // or post.
            Assert.Equal("org=" + o.Root, org.Value);
            Assert.Equal("~/PictureSBM/GRAPH_ORG.png", org.ImageUrl);
            System.Web.UI.WebControls.TreeNode unit = org.ChildNodes[1];
            Assert.Equal("unit=" + o.Unit, unit.Value);
            Assert.Equal("~/PictureSBM/ADMIN.png", unit.ImageUrl);
            // a post shows its number of staff units
            Assert.Equal(" - Инженер (3)", unit.ChildNodes[1].Text);
            Assert.Equal("~/PictureSBM/FA_MYCOM.png", unit.ChildNodes[1].ImageUrl);

            XElement plan = OrgPlanFromStream();
            Assert.Equal(o.Root, (long)plan.Attribute("id"));
            // Eight elements lie below the root: director, unit, chief, engineer, sector, intern,
            // technician, administrator.
            Assert.Equal(8, plan.Descendants("vroot").Count());

            // Quotes in the new name survive the write and the compressed read.
            Assert.Equal(0, ClWriteRootClass.WriteNameClass(Cs, 1, "Завод \"Прогресс\""));
            Assert.Equal("Завод \"Прогресс\"", (string)OrgPlanFromStream().Attribute("Name"));
            // A class id that has no plan gives 1.
            Assert.Equal(1, ClWriteRootClass.WriteNameClass(Cs, NewId(), "Нет"));
        }

        [Fact]
        public void PostsAndPartsOfUnitComeFromOrgPlan()
        {
            Org o = WriteOrgPlan();

            // The roll lists posts directly under the unit: chief and engineer, not the sector's
            // posts.
            List<Cl_RowNameId> posts = new Cl_ReadRoll_Role(Cs).ReadRollSelectedRole(o.Unit.ToString());
            Assert.Equal(new[] { "Начальник", "Инженер" }, posts.Select(p => p.propNameObj));
            Assert.Equal(new[] { o.Chief, o.Engineer }, posts.Select(p => p.propIdObj));
            // A unit id that is not in the plan gives an empty roll.
            Assert.Empty(new Cl_ReadRoll_Role(Cs).ReadRollSelectedRole(NewId().ToString()));

            XElement sector = XElement.Parse(ReadBD.READ_PLAN_UNIT(Cs, o.Sector));
            Assert.Equal("Сектор", (string)sector.Attribute("Name"));
            // The unit's own subtree comes back as XML, the intern included, although its post is
            // not in T_POST.
            Assert.Equal(new[] { "Стажер", "Техник", "Администратор" }, sector.Elements("vroot").Select(p => (string)p.Attribute("Name")));
            // An id that is not in the plan throws.
            Assert.Throws<ApplicationException>(() => ReadBD.READ_PLAN_UNIT(Cs, NewId()));

            // The unit's posts are joined by ", "; for a unit not in the plan the reader gives
            // "Отсутствует".
            Assert.Equal("Начальник, Инженер", ReadBD.GET_GRAF_POST_FROM_UNIT(Cs, o.Unit.ToString()));
            Assert.Equal("Отсутствует", ReadBD.GET_GRAF_POST_FROM_UNIT(Cs, NewId().ToString()));

            Assert.Equal("Начальник", Cl_REPORT_PROC.NAME_HEAD_POST(Cs, o.Unit));
            // The sector holds no post with status 1, so there is no head and the reader gives "Не
            // определен".
            Assert.Equal("Не определен", Cl_REPORT_PROC.NAME_HEAD_POST(Cs, o.Sector));
        }

        [Fact]
        public void RelationTablesOfReportsAreRebuiltFromOrgPlan()
        {
            Org o = WriteOrgPlan();
            // Two processes belong to the engineer and one to the technician; the posts come from
            // the plan just written.
            long design = NewProc("Проектирование", o.Engineer), repair = NewProc("Ремонт", o.Engineer);
            NewProc("Наладка", o.Technician);

            Assert.Equal(0, Cl_REPORT_PROC.MAKE_TABLE_RELATE_UNIT_POST_PROC(Cs));
            // The table holds exactly three rows after the rebuild: one for each process of a post
            // in this plan.
            Assert.Equal(3L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM T_RELATE_UNIT_POST_PROC")));
            Assert.Equal(2L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM T_RELATE_UNIT_POST_PROC WHERE ID_UNIT = @u " +
                "AND ID_POST = @p AND ID_PROC IN (@d, @r)", "@u", o.Unit, "@p", o.Engineer, "@d", design, "@r", repair)));
            // Inserting a triple that is already there gives 1.
            Assert.Equal(1, Cl_REPORT_PROC.INSERT_RELATE_UNIT_POST_PROC(Cs, o.Unit, o.Engineer, design));

            // every post below the unit, its sector's too
            Assert.Equal(0, Cl_REPORT_PROC.MAKE_TABLE_RELATE_SUB_POST(Cs, o.Unit));
            // Five posts lie below the unit: chief and engineer, then the sector's intern,
            // technician and administrator.
            Assert.Equal(5L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM T_RELATE_SUB_POST")));
            // The technician is already in the table, so a second insert gives 1.
            Assert.Equal(1, Cl_REPORT_PROC.INSERT_RELATE_SUB_POST(Cs, o.Technician));
            Assert.Equal(0, Cl_REPORT_PROC.MAKE_TABLE_RELATE_SUB_POST(Cs, o.Sector));
            // Rebuilding for the sector replaces the table, which now holds the sector's three
            // posts.
            Assert.Equal(3L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM T_RELATE_SUB_POST")));
        }

        [Fact]
        public void RootClassFileIsImportedWithNewIdentifiers()
        {
            string file = Path.Combine(Path.GetTempPath(), "root_class_" + NewId() + ".xml");
            // Every element in the file has id 0, so the import must give each one an id of its
            // own.
            File.WriteAllText(file, "<vroot id='0' Name='Организация' type='org'><vroot id='0' Name='Цех' type='unit'>" +
                "<vroot id='0' Name='Мастер' type='post'/></vroot></vroot>");
            // A NewId taken just before the import, to compare the new ids against.
            long before = NewId();
            Assert.Equal(0, Cl_CommonFunc.InsertRootClassFromFile(Cs, file));

            XElement plan = OrgPlanFromStream();
            // The root keeps its id of 0; only the elements below it get new ones.
            Assert.Equal("0", (string)plan.Attribute("id"));
            long[] ids = plan.Descendants("vroot").Select(e => (long)e.Attribute("id")).ToArray();
            Assert.Equal(2, ids.Distinct().Count());
            // Every id the import gives is greater than the NewId taken before it.
            Assert.All(ids, id => Assert.True(id > before));
            // each element is written with its father (the root class 1)
            string rows = "SELECT COUNT(*) FROM T_RELATE_CLASS WHERE ID_F = 1 AND ID IN (@a, @b)";
            Assert.Equal(2L, Convert.ToInt64(Db.Scalar(rows, "@a", ids[0], "@b", ids[1])));
            // Deleting one element removes its relation row and leaves the other.
            WriteBD.DELETE_GRAPH_ELEMENT(Cs, ids[1]);
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar(rows, "@a", ids[0], "@b", ids[1])));

            // a file that is not there, an element without an id
            Assert.Equal(-1, Cl_CommonFunc.InsertRootClassFromFile(Cs, file + ".none"));
            File.WriteAllText(file, "<vroot id='0' Name='Организация'><vroot Name='Цех'/></vroot>");
            // An element without an id attribute makes the import give -2.
            Assert.Equal(-2, Cl_CommonFunc.InsertRootClassFromFile(Cs, file));
            File.Delete(file);
        }

        [Fact]
        public void LoginNeedsRightPasswordAndUnexpiredUser()
        {
            string login = User(new long[0]);
            Assert.True(Cl_CommonFunc.AuthUser(Cs, login, "Пароль-1"));
            // The password check is case-sensitive.
            Assert.False(Cl_CommonFunc.AuthUser(Cs, login, "пароль-1"));
            Assert.False(Cl_CommonFunc.AuthUser(Cs, "nobody" + NewId(), "Пароль-1"));
            // A user whose expiry passed a day ago is refused even with the right password.
            Assert.False(Cl_CommonFunc.AuthUser(Cs, User(new long[0], "Старый", -1), "Старый"));
        }

        [Fact]
        public void OnlineUsersAreAdmittedUpToLimitAndLeave()
        {
            string first = User(new long[0]), second = User(new long[0]), third = User(new long[0]);
            // The online table is emptied first, so the limit of 2 counts only this test's
            // sessions.
            Cl_CommonFunction.TRUNCATE_Table_OnlinetUser(Cs);

            // The fourth argument is the most sessions allowed, and the fifth the pause in minutes
            // (the 21-minute shift below goes just past 20). A wrong password gives 0.
            Assert.Equal(0, Cl_CommonFunc.AuthUserNew(Cs, first, "неверный", 2, 20));
            Assert.Equal(1, Cl_CommonFunc.AuthUserNew(Cs, first, "Пароль-1", 2, 20));
            // A user who is already online is refused with -2 by AuthUserNew.
            Assert.Equal(-2, Cl_CommonFunc.AuthUserNew(Cs, first, "Пароль-1", 2, 20));
            Assert.Equal(1, Cl_CommonFunc.Check_LoginPassword_User_And_Delete(Cs, second, "Пароль-1", 2, 20));
            // With two sessions open the limit is reached, and the third user gets -1.
            Assert.Equal(-1, Cl_CommonFunc.AuthUserNew(Cs, third, "Пароль-1", 2, 20));
            // logging in anew ends the user's earlier session
            Assert.Equal(1, Cl_CommonFunc.Check_LoginPassword_User_And_Delete(Cs, first, "Пароль-1", 2, 20));

            List<Cl_CurrentUser> online = Cl_CommonFunction.ReadRollOnlinetUser(Cs);
            // The second user's session is listed ahead of the first user's new one.
            Assert.Equal(new[] { IdOfLogin(second), IdOfLogin(first) }, online.Select(u => u.propID_USER));

            Assert.Equal(0, Cl_CommonFuncUtility.Update_Online_User(Cs, first));
            Cl_CommonFuncUtility.Remove_Online_User(Cs, first);
            // Update_Online_User gives 0 while the user is online and 1 once the session is
            // removed.
            Assert.Equal(1, Cl_CommonFuncUtility.Update_Online_User(Cs, first));
            // This removes the second user's session by its session id, the last one left.
            Cl_CommonFunction.DeleteOnlineUser(Cs, online[0].propID_CURRENT_USER);
            Assert.Empty(Cl_CommonFunction.ReadRollOnlinetUser(Cs));

            // a user silent longer than the pause leaves the list at the next login
            Assert.Equal(1, Cl_CommonFunc.AuthUserNew(Cs, first, "Пароль-1", 1, 20));
            // Every session is aged 21 minutes, past the 20-minute pause.
            Db.Scalar("UPDATE T_ONLINE_USER SET DATE_LAST = DATE_LAST - INTERVAL '21 minutes'");
            Assert.Equal(1, Cl_CommonFunc.AuthUserNew(Cs, third, "Пароль-1", 1, 20));
            // The third user gets in, and the first user's stale session is gone from the list.
            Assert.Equal(IdOfLogin(third), Cl_CommonFunction.ReadRollOnlinetUser(Cs).Single().propID_USER);
            Cl_CommonFunction.TRUNCATE_Table_OnlinetUser(Cs);
            Assert.Empty(Cl_CommonFunction.ReadRollOnlinetUser(Cs));
        }

        [Fact]
        public void StatusVacanciesAndPostsOfUserAreLookedUp()
        {
            long chief = NewPost("Начальник", status: 1), engineer = NewPost("Инженер", 3), admin = NewPost("Администратор", status: 9);
            // login holds both the super-user and the engineer posts, plain only the engineer,
            // idle none.
            string login = User(new[] { admin, engineer }), plain = User(new[] { engineer }), idle = User(new long[0]);

            Assert.True(Cl_CommonFunc.CHECK_ACCESS_USER_TO_ROLE(Cs, login, engineer));
            // A post the user does not hold gives false.
            Assert.False(Cl_CommonFunc.CHECK_ACCESS_USER_TO_ROLE(Cs, login, chief));

            Assert.Equal(1, Cl_CommonFunc.GET_STATUS_ROLE(Cs, chief));
            Assert.Equal(9, Cl_CommonFunc.GetStatusPost(Cs, admin));
            // A post that is not in T_POST gives status -1.
            Assert.Equal(-1, Cl_CommonFunc.GetStatusPost(Cs, NewId()));
            Assert.Equal(3, Cl_CommonFunc.GetNumberVacancyRole(Cs, engineer));
            // Both readers give the 3 staff units made by NewPost.
            Assert.Equal(3, ReadBD.GET_NUMBER_VACANCY_POST(Cs, engineer));

            // an ordinary post first; the super-user's post apart
            Assert.Equal(engineer, Cl_CommonFunc.GET_ID_POST_BY_LOGIN(Cs, login));
            Assert.Equal(engineer, ReadBD.GET_ID_POST_CURRENT_USER(Cs, login));
            Assert.Equal(admin, ReadBD.GET_ID_POST_CURRENT_USER_AS_SU(Cs, login));
            Assert.Equal(0L, ReadBD.GET_ID_POST_CURRENT_USER_AS_SU(Cs, plain));
            // A user who is not a super-user, or who holds no post, gives 0.
            Assert.Equal(0L, ReadBD.GET_ID_POST_CURRENT_USER(Cs, idle));
        }

        [Fact]
        public void SessionKeepsCurrentProcessAndRoleWithTheirNames()
        {
            long post = NewPost("Конструктор");
            long bp = NewProc("Разработка чертежа", post);
            string login = User(new[] { post });
            // Before anything is written, the current procedure is 0.
            Assert.Equal(0L, Cl_CommonFunc.GetCurrentProcedure(Cs, login));

            Cl_CommonFunc.WriteCurrentProc(Cs, login, bp);
            Cl_CommonFunc.WriteCurrentRole(Cs, login, post);
            Assert.Equal(bp, Cl_CommonFunc.GetCurrentProcedure(Cs, login));
            Assert.Equal(post, Cl_CommonFunc.GetCurrentRole(Cs, login));
            Assert.Equal("Разработка чертежа", Cl_CommonFunc.GetNameCurrentProcedure(Cs, bp));
            Assert.Equal("Конструктор", Cl_CommonFunc.GetNameCurrentRole(Cs, post));
            // The role name and the procedure name are joined by "#@$".
            Assert.Equal("Конструктор#@$Разработка чертежа", Cl_CommonFunc.GET_NAME_ROLE_BY_ID_BP(Cs, bp));
            Assert.Equal("", Cl_CommonFunc.GetNameCurrentRole(Cs, NewId()));
            // a procedure of a sub-process has its own reader; it knows no procedure of the main plan
            long sub = NewId();
            // The procedure goes in through the sub-process writer, not through NewProc.
            Assert.Equal(0, WriteBD.INSERT_BP_SUBPROCESS(Cs, Procedure(sub, "Обводка", post), NewId()));
            Assert.Equal("Конструктор#@$Обводка", Cl_CommonFunc.GET_NAME_ROLE_BY_ID_BP_FOR_SUBPROCESS(Cs, sub));
            // A main-plan procedure is unknown to this reader, so both names are empty around the
            // separator.
            Assert.Equal("#@$", Cl_CommonFunc.GET_NAME_ROLE_BY_ID_BP_FOR_SUBPROCESS(Cs, bp));

            string stranger = "nobody" + NewId();
            // An unknown login makes the writer throw, with its name and the login at the head of
            // the message.
            var ex = Assert.Throws<ApplicationException>(() => Cl_CommonFunc.WriteCurrentProc(Cs, stranger, bp));
            Assert.StartsWith("WriteCurrentProc error. Пользователя с логином " + stranger + " нет", ex.Message);
            // Reading the role of an unknown login gives 0 instead of throwing.
            Assert.Equal(0L, Cl_CommonFunc.GetCurrentRole(Cs, stranger));
        }

        [Fact]
        public void AccessOfUserFollowsOrgPlan()
        {
            Org o = WriteOrgPlan();
            string engineer = User(new[] { o.Engineer }), technician = User(new[] { o.Technician });
            string director = User(new[] { o.Director }), admin = User(new[] { o.Admin }), idle = User(new long[0]);

            // The engineer reaches the technician post in the sector below the engineer's unit,
            // but not the director above it.
            Assert.Equal(1, Cl_CommonFunc.AccessCurrentUserToPost(Cs, engineer, o.Technician));
            Assert.Equal(0, Cl_CommonFunc.AccessCurrentUserToPost(Cs, engineer, o.Director));
            // A user with no post reaches nothing.
            Assert.Equal(0, Cl_CommonFunc.AccessCurrentUserToPost(Cs, idle, o.Engineer));
            Assert.Equal(1, Cl_CommonFunc.AccessCurrentUserToUnit(Cs, engineer, o.Unit));
            Assert.Equal(1, Cl_CommonFunc.AccessCurrentUserToUnit(Cs, engineer, o.Sector));
            // The technician sits in the sector and cannot reach the unit above it.
            Assert.Equal(0, Cl_CommonFunc.AccessCurrentUserToUnit(Cs, technician, o.Unit));
            Assert.Equal(1, Cl_CommonFunc.AccessCurrentUserToPostAsSu(Cs, admin, o.Technician));
            // Access as super-user needs the status-9 post, which the engineer lacks.
            Assert.Equal(0, Cl_CommonFunc.AccessCurrentUserToPostAsSu(Cs, engineer, o.Technician));
            Assert.Equal(1, Cl_CommonFunc.AccessCurrentUserToUnitAsSu(Cs, admin, o.Sector));

            // the chief of the engineer's unit is another post; the chief himself; a post of unknown status comes first
            Assert.Equal(1, Cl_CommonFunc.CheckChiefDepartment(Cs, o.Engineer));
            Assert.Equal(0, Cl_CommonFunc.CheckChiefDepartment(Cs, o.Chief));
            // The technician's sector lists the intern first, whose post is not in T_POST, so both
            // checks give 99.
            Assert.Equal(99, Cl_CommonFunc.CheckChiefDepartment(Cs, o.Technician));
            Assert.Equal(99, Cl_CommonFunc.CheckSuperUser(Cs, o.Technician));
            Assert.Equal(0, Cl_CommonFunc.CheckSuperUser(Cs, o.Engineer));

            Assert.Equal(1, Cl_CommonFunc.CheckDirectorOrganization(Cs, engineer));
            // The engineer's unit lies directly under the organisation root, the technician's
            // sector one level deeper; only the first gives 1.
            Assert.Equal(0, Cl_CommonFunc.CheckDirectorOrganization(Cs, technician));
            // The director's post lies directly under the root.
            Assert.Equal(1, Cl_CommonFunc.CheckDirectorCompany(Cs, director));
            Assert.Equal(0, Cl_CommonFunc.CheckDirectorCompany(Cs, engineer));
        }

        [Fact]
        public void UserSelectsUnitsAndProcesses()
        {
            long user = NewId(), shop = NewId(), bureau = NewId(), bp = NewId();
            foreach (var unit in new[] { Tuple.Create(shop, "Цех"), Tuple.Create(bureau, "Бюро") })
                WriteBD.INSERT_UNIT(Cs, new CL_UNIT { propID_UNIT = unit.Item1, propFULL_NAME = unit.Item2, propSHORT_NAME = unit.Item2,
                    propDATE_CREATE = DateTime.Today, propDESCRIPT = "", propUNIT_FUNCT = "" });
            Assert.Equal(0, WriteBD.INSERT_USER_UNIT_TO_TSELECT_UNIT(Cs, user, shop));
            WriteBD.INSERT_USER_UNIT_TO_TSELECT_UNIT(Cs, user, bureau);
            // The shop is written a second time, yet the roll below still holds only two units.
            WriteBD.INSERT_USER_UNIT_TO_TSELECT_UNIT(Cs, user, shop);

            var units = new Cl_ReadRoll_Unit(Cs);
            // Бюро is listed before Цех, not in the order they were inserted.
            Assert.Equal(new[] { "Бюро", "Цех" }, units.ReadRollSelectedUnit(user.ToString()).Select(u => u.propNameObj));
            Cl_CommonFunction.DELETE_FROM_TSELECT(Cs, user, bureau);
            // Deleting one pair leaves only the shop.
            Assert.Equal(shop, units.ReadRollSelectedUnit(user.ToString()).Single().propIdObj);
            Cl_CommonFunction.CLEAR_TSELECT_FOR_USER(Cs, user);
            Assert.Empty(units.ReadRollSelectedUnit(user.ToString()));

            Assert.Equal(0, WriteBD.INSERT_USER_PROC_TO_TSELECT_PROC(Cs, user, bp));
            // The same process twice gives 1 the second time.
            Assert.Equal(1, WriteBD.INSERT_USER_PROC_TO_TSELECT_PROC(Cs, user, bp));
            WriteBD.CLEAR_BP_FOR_POST(Cs, user);
            // CLEAR_BP_FOR_POST takes the user id here and clears that user's processes, so the
            // insert gives 0 again.
            Assert.Equal(0, WriteBD.INSERT_USER_PROC_TO_TSELECT_PROC(Cs, user, bp));
        }

        [Fact]
        public void UserSelectsUnitOfOrgPlanAndGetsProcessesOfItsPosts()
        {
            Org o = WriteOrgPlan();
            long design = NewProc("Проектирование", o.Engineer), setup = NewProc("Наладка", o.Technician), rule = NewProc("Руководство", o.Director);
            string login = User(new long[0]);
            long user = IdOfLogin(login);

            // the unit with every unit below it
            Assert.Equal(0, Cl_CommonFunc.WriteSelectUnit(Cs, login, o.Unit));
            // The chosen unit comes with the sector below it, in that order.
            Assert.Equal(new[] { o.Unit, o.Sector }, new Cl_ReadRoll_Unit(Cs).ReadRollSelectedUnit(user.ToString()).Select(u => u.propIdObj));
            // An unknown login gives -11.
            Assert.Equal(-11, Cl_CommonFunc.WriteSelectUnit(Cs, "nobody" + NewId(), o.Unit));

            // the user's processes rebuilt: those of the posts right under the units chosen, an earlier one dropped
            Assert.Equal(0, WriteBD.INSERT_USER_PROC_TO_TSELECT_PROC(Cs, user, rule));
            Assert.Equal(0, ReadBD.CREAT_PARTLY_LIST_PROC(Cs, user));
            // After the rebuild the engineer's and technician's processes are already there, so
            // writing them gives 1.
            Assert.Equal(1, WriteBD.INSERT_USER_PROC_TO_TSELECT_PROC(Cs, user, design));
            Assert.Equal(1, WriteBD.INSERT_USER_PROC_TO_TSELECT_PROC(Cs, user, setup));
            // The director's process is not under the chosen units, so the rebuild dropped it and
            // it can be written again.
            Assert.Equal(0, WriteBD.INSERT_USER_PROC_TO_TSELECT_PROC(Cs, user, rule));
        }

        [Fact]
        public void TimesOfOperationAreReadAndItsAttributesDropped()
        {
            long bp = NewProc("Сварка", NewPost("Сварщик")), op = NewId();
            Assert.Equal(0, WriteBD.INSERT_BO(Cs, Bo(op, bp, 1, "Шов")));
            // The minimum and maximum times are 2 and 5 minutes.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, new CL_ATTR_BO { propID_BO = op, propNAME_BO = "Шов", propSHORT_NAME_BO = "Ш",
                propKOD_BO = "S1", propNUMBER_OPERATION = 1, propDESCRIPTION = "", propMIN_TIME = TimeSpan.FromMinutes(2),
                propMAX_TIME = TimeSpan.FromMinutes(5) }));
            Assert.Equal("2-5", ReadBD.TAKE_ATTRIB_BO_TIME_SUBPROCESS(Cs, op, 2));
            // The last argument picks the unit: 2 gives minutes ("2-5"), 1 gives seconds, 2·60 =
            // 120 and 5·60 = 300.
            Assert.Equal("120-300", ReadBD.TAKE_ATTRIB_BO_TIME_SUBPROCESS(Cs, op, 1));
            WriteBD.DELETE_OPERATION_WHITH_ATTR(Cs, op);
            // Once the attributes are gone, the times read "0-0", while the block itself stays
            // with kind 1.
            Assert.Equal("0-0", ReadBD.TAKE_ATTRIB_BO_TIME_SUBPROCESS(Cs, op, 2));
            Assert.Equal(1, ReadBD.GET_KOD_TYPE_BO(Cs, op));
        }

        [Fact]
        public void BlocksOfProcessAreWrittenChangedListedAndDeleted()
        {
            long post = NewPost("Технолог");
            long bp = NewProc("Подготовка", post), start = NewId(), report = NewId(), olap = NewId();
            // Processes are listed by the id of the post that owns them.
            Assert.Equal(new[] { "Подготовка" }, ReadBD.ReadRollBPForReport(Cs, post.ToString()).Select(r => r.propNameObj));
            Assert.Equal(0, WriteBD.INSERT_BO(Cs, Bo(start, bp, 1, "Начало")));
            Assert.Equal(0, WriteBD.INSERT_BO(Cs, Bo(report, bp, 4, "Отчет")));
            // A block of a process that does not exist is refused with 4.
            Assert.Equal(4, WriteBD.INSERT_BO(Cs, Bo(NewId(), NewId(), 1, "Без процесса")));

            // the editor sends the blocks back: changed ones are rewritten, new ones written
            Assert.Equal(0, WriteBD.UPDATA_OPERATION(Cs, Bo(start, bp, 5, "Запуск")));
            Assert.Equal(1, WriteBD.UPDATA_OPERATION(Cs, Bo(olap, bp, 5, "Анализ")));
            Assert.Equal(0, WriteBD.UPDATA_BO(Cs, Bo(report, bp, 4, "Сводка")));
            // UPDATA_BO gives 1 for a block that is not there and writes nothing, as the list
            // shows.
            Assert.Equal(1, WriteBD.UPDATA_BO(Cs, Bo(NewId(), bp, 4, "Нет")));
            List<Cl_RowNameIdKod> rows = ReadBD.ReadRollBO_TYPE_4_5_ForReport(Cs, bp.ToString());
            // Only kinds 4 and 5 are listed, each as name and kind.
            Assert.Equal(new[] { "Анализ=5", "Запуск=5", "Сводка=4" }, rows.Select(r => r.propNameObj + "=" + r.propKodObj));
            Assert.Equal(5, ReadBD.GET_KOD_TYPE_BO(Cs, start));

            WriteBD.TRUNCATE_TOPERATION_RECEIVE(Cs);
            Assert.Equal(0, WriteBD.INSERT_BO_TO_OPERATION_RECEIV(Cs, start, bp));
            WriteBD.INSERT_BO_TO_OPERATION_RECEIV(Cs, olap, bp);
            // The receive table was emptied first, so the count is exactly the two rows just
            // written.
            Assert.Equal(2L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM T_OPERATION_RECEIVE WHERE FK_ID_BP = @bp", "@bp", bp)));

            // DELETE_BO takes the process id and removes its blocks; afterwards a block's kind
            // reads 0.
            WriteBD.DELETE_BO(Cs, bp);
            Assert.Empty(ReadBD.ReadRollBO_TYPE_4_5_ForReport(Cs, bp.ToString()));
            Assert.Equal(0, ReadBD.GET_KOD_TYPE_BO(Cs, start));
        }

        [Fact]
        public void PostsStatesAndFontSizeAreListed()
        {
            long post = NewPost("Кладовщик"), state = NewId();
            // The roll of roles includes the post just made.
            Assert.Contains(new Cl_RollRole(Cs).ReadRollRole(), r => r.propIdObj == post && r.propNameObj == "Кладовщик");

            Assert.Equal(0, WriteBD.INSERT_STATE(Cs, state, "В отпуске"));
            Assert.Contains(new Cl_Roll_State(Cs).ReadRollState(), r => r.propIdObj == state && r.propNameObj == "В отпуске");
            List<Cl_RowNameId> combo = Cl_Roll_State.ReadRollStateForCombobox(Cs);
            Assert.Equal("Выбор состояния", combo[0].propNameObj);
            // The combo roll starts with a heading row whose id is 0.
            Assert.Equal(0L, combo[0].propIdObj);
            Assert.Contains(combo, r => r.propIdObj == state);
            Assert.Equal("В отпуске", ReadBD.TAKE_STATUS_ELEMENT(Cs, state));
            // An unknown state id gives "Отсутствует".
            Assert.Equal("Отсутствует", ReadBD.TAKE_STATUS_ELEMENT(Cs, NewId()));

            Assert.Equal(0, WriteBD.UPDATE_SIZE_FONT(Cs, 14));
            Assert.Equal(14, ReadBD.GET_FONT_SIZE(Cs));
        }

        [Fact]
        public void HeadOfModellingRunIsWrittenAndItsPlanRead()
        {
            // The key is a timestamp string in yyyyMMdd_HHmmss form, offset by NewId seconds so
            // runs do not collide.
            string key = new DateTime(2020, 1, 1).AddSeconds(NewId()).ToString("yyyyMMdd_HHmmss");
            var head = new Cl_MODELING_HEAD { propDATE_TIME = key, propNUMBER_EVENT = 12, propPERIOD = 480, propSTRING_EVENT = "Заявка",
                propTYPE_STREAM = 1, propSIGN_UNIT_TIME = 2, propID_START_EVENT = 5, propMARK_RUN = 2 };
            string plan = "<root><layer id='1'><proc id='7' Name='Прием' Role='Оператор' type='0' idRole='3'/></layer></root>";
            // The head is written together with the process plan and an XML of resources per role.
            Assert.Equal(0, WriteBD.INSERT_MODELING_HEAD(Cs, head, plan, "<vroot><center idRole='3' NameRole='Оператор' NumberRes='2'/></vroot>"));

            Assert.Equal("Прием", (string)XElement.Parse(ReadBD.READ_PLAN_PROCESS_RUN_BY_DATE_TIME(Cs, key)).Descendants("proc").Single().Attribute("Name"));
            long run = Convert.ToInt64(Db.Scalar("SELECT ID_MODELING FROM T_MODELING_HEAD WHERE DATE_TIME = @k", "@k", key));
            // The plan comes back in LINQ to XML's own formatting, so it is compared with the
            // re-serialised input.
            Assert.Equal(XElement.Parse(plan).ToString(), ReadBD.READ_PLAN_PROCESS_RUN(Cs, run));
            Assert.Equal(2, ReadBD.GET_RATE_TIME_FOR_RUN(Cs, run));
            Assert.Equal(2, ReadBD.GET_RATE_TIME_FOR_RUN_PAR_STRING(Cs, key));
            // Sign 2 of the head gives rate 2 through both readers and the unit name "мин.".
            Assert.Equal("мин.", ReadBD.GetNameUnitTime(Cs, key));

            Assert.Throws<ApplicationException>(() => ReadBD.READ_PLAN_PROCESS_RUN_BY_DATE_TIME(Cs, "19990101_000000"));
            // An unknown key throws from the plan reader but gives -1 from the rate reader.
            Assert.Equal(-1, ReadBD.GET_RATE_TIME_FOR_RUN_PAR_STRING(Cs, "19990101_000000"));
            // Writing a head under a key that already exists throws.
            Assert.Contains("Прогон " + key + " уже есть",
                Assert.Throws<ApplicationException>(() => WriteBD.INSERT_MODELING_HEAD(Cs, head, plan, "<vroot/>")).Message);
        }

        [Fact]
        public void PlansAreStoredAndReadBackByTheirReaders()
        {
            ClWriteRootClass.WritePlanProcessModel(Cs, 1, "<root><layer id='1'><proc id='3' Name='Модель' Role='Р'/></layer></root>");
            Assert.Equal("Модель", (string)XElement.Parse(ReadBD.READ_PLAN_PROCESS_MODEL(Cs)).Descendants("proc").Single().Attribute("Name"));

            ClWriteRootClass.WritePlanProcess(Cs, 1, "<root><layer id='1'><proc id='3' Name='Прием' Role='Оператор'/>" +
                "<event id='4' Name='Заявка' idp='3' type='in'/><event id='5' Name='Принято' idp='3' type='out'/></layer>" +
                "<layer id='2'><proc id='6' Name='Выдача' Role='Кладовщик'/><event id='7' Name='Принято' idp='6' type='in'/></layer></root>");
            // Layers are joined by '#'. Each holds "p<id>:<name>:<role>$", then its output events
            // as "e:<process>:<name>:<id>". Layer 2 has only an input event, so nothing follows
            // its '$'.
            Assert.Equal("p3:Прием:Оператор$e:3:Принято:5#p6:Выдача:Кладовщик$", ReadBD.NEW_MAKING_STRING_LAYER(Cs));
            // Input events of every layer, joined by '#'.
            Assert.Equal("e:3:Заявка:4#e:6:Принято:7", ReadBD.NEW_MAKING_STRING_IN_EVENTS_LAYER(Cs));
            ClWriteRootClass.WritePlanProcess(Cs, 1, "<root><thread id='9'><layer id='1'><event id='4' Name='Заявка' idp='3' type='in'/>" +
                "</layer><layer id='2'><event id='7' Name='Принято' idp='6' type='in'/></layer></thread></root>");
            // With threads, this reader takes the thread id and reads that thread's input events.
            Assert.Equal("e:3:Заявка:4#e:6:Принято:7", ReadBD.MAKING_STRING_IN_EVENTS(Cs, "9"));

            ClWriteRootClass.WriteGraphInput(Cs, 1, "<vroot id='0' Name='Работы'><vroot id='11' Name='Сборка'>" +
                "<vroot id='12' Name='Пайка'/></vroot></vroot>");
            // The path runs from below the root down to the element named, so "Работы" is left
            // out.
            Assert.Equal("Сборка/Пайка", new Cl_ReadRoll_Element(Cs).ReadRollPathElement("Пайка").Single().propNameObj);

            long kod = NewId();
            ClWriteRootClass.WritePlanGraphModel(Cs, kod, "<graph><event Name='Старт' num='1'/></graph>");
            // Both plans are stored under the same NewId key.
            ClWriteRootClass.WritePlanPartlyProcess(Cs, kod, "<vroot><layer id='1'/></vroot>");
            // their readers belong to later areas: read here through the reading procedures
            XElement graph = XElement.Parse((string)Db.Scalar("SELECT CAST(PLAN AS TEXT) FROM VALTAVANSP_GET_GRAPH_MODEL(@k)", "@k", kod));
            Assert.Equal("Старт", (string)graph.Element("event").Attribute("Name"));
            XElement partly = XElement.Parse((string)Db.Scalar("SELECT CAST(PLAN AS TEXT) FROM VALTAVANSP_GET_PLAN_PARTLY_PROCESSES(@k)", "@k", kod));
            Assert.Equal("1", (string)partly.Element("layer").Attribute("id"));
        }

        [Fact]
        public void LayerStringOfThreadIsMadeFromBuiltPlan()
        {
            // The suffix makes the event names unique, so the lookups in keys by name find this
            // test's events.
            string tag = " " + NewId();
            long post = NewPost("Кассир");
            long pay = NewProc("Оплата", post), check = NewProc("Чек", post);
            long[] events = { NewId(), NewId(), NewId(), NewId() };
            WriteBD.INSERT_BO(Cs, Bo(events[0], pay, 4, "Покупка" + tag));
            WriteBD.INSERT_BO(Cs, Bo(events[1], pay, 6, "Оплачено" + tag));
            // Check's input event has the same name as pay's output event.
            WriteBD.INSERT_BO(Cs, Bo(events[2], check, 4, "Оплачено" + tag));
            WriteBD.INSERT_BO(Cs, Bo(events[3], check, 6, "Чек выдан" + tag));
            // The plan is reset to an empty root before BUILD_PROCESS builds it from the blocks.
            ClWriteRootClass.WritePlanProcess(Cs, 1, "<root />");
            WriteBD.BUILD_PROCESS(Cs);
            string thread = (string)XElement.Parse(ReadBD.READ_PLAN_PROCESS(Cs)).Elements("thread")
                .Single(t => t.Descendants("proc").Any(p => (string)p.Attribute("id") == pay.ToString())).Attribute("id");
            // ReadHB_EVENT maps event names to their ids.
            var keys = ReadBD.ReadHB_EVENT(Cs);

            // each layer: its processes, then its output events
            Assert.Equal("p" + pay + ":Оплата:Кассир$e:" + pay + ":Оплачено" + tag + ":" + keys["Оплачено" + tag] +
                "#p" + check + ":Чек:Кассир$e:" + check + ":Чек выдан" + tag + ":" + keys["Чек выдан" + tag], ReadBD.MAKING_STRING_LAYER(Cs, thread));
            // Thread "0" gives an empty string.
            Assert.Equal("", ReadBD.MAKING_STRING_LAYER(Cs, "0"));
        }

        [Fact]
        public void LogFilesAreWrittenIntoSiteFolder()
        {
            // The folder path ends with "/", and the log calls below append file names straight
            // onto it.
            string dir = Path.Combine(Path.GetTempPath(), "galdaza_site_" + NewId()) + "/";
            Directory.CreateDirectory(dir);
            // The log calls run inside Db.InSite with dir as the site folder.
            Db.InSite(dir, () =>
            {
                Assert.Equal(0, Cl_CommonFunc.WriteLogbook("Вход пользователя"));
                // The register log gets a single line ending in " ### " plus the text.
                Assert.EndsWith(" ### Вход пользователя", File.ReadAllLines(dir + "Logbook\\log_register.txt").Single());
                // The error and debug writers take the folder as an argument.
                Assert.Equal(0, Cl_CommonFunc.WriteErrorLogbook("Сбой", dir));
                Assert.EndsWith(" ### Сбой", File.ReadAllText(dir + "\\Logbook\\log_error.txt").TrimEnd());
                Assert.Equal(0, Cl_CommonFunc.WriteDebugLogbook("Шаг", dir));
                Assert.EndsWith(" ### Шаг", File.ReadAllText(dir + "\\debug.txt").TrimEnd());

                Assert.Equal(0, Cl_CommonFunc.WriteTextLine("первая", dir + "text.txt"));
                Assert.Equal(0, Cl_CommonFunc.WriteLogLine("вторая", dir + "text.txt"));
                // WriteTextLine and WriteLogLine both append to the same file, one line each, in
                // call order.
                Assert.Equal(new[] { "первая", "вторая" }, File.ReadAllLines(dir + "text.txt"));
                var line = new Cl_LogModeling { name_ev = "Заявка", name_proc = "Прием", name_subprocess = "", type_event = "in",
                time_on_scale = "00:01:00", role = "Оператор", num_hold_resources = "1", count_free_resources = "0", token = "7" };
                Assert.Equal(0, Cl_CommonFunc.WriteLogModeling(line, dir + "model.txt"));
                string[] fields = File.ReadAllText(dir + "model.txt").TrimEnd().Split('|');
                // Fields are separated by '|'. The text before the first '|' is skipped, and the
                // next nine are padded to fixed widths.
                Assert.Equal(new[] { 30, 30, 30, 22, 20, 30, 20, 20, 7 }, fields.Skip(1).Take(9).Select(f => f.Length));
                Assert.Equal("Заявка", fields[1].Trim());
                // a folder that is not there
                Assert.Equal(-1, Cl_CommonFunc.WriteTextLine("x", dir + "none/none/text.txt"));
            });
            // The temporary site folder is removed with everything in it.
            Directory.Delete(dir, true);
        }
    }
}

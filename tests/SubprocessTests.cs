/*
 * Runs GaldaZa's sub-process features against the database at Cs. Each test makes its own records
 * with fresh ids from NewId and puts that id into its names, so tests do not collide with each
 * other or with earlier runs. Scenario builds a fixture of two sub-processes, two posts, three
 * procedures and one main-plan process. Registered must run before any call that needs the
 * registered start and finish events of a sub-process. The asserts check numeric return codes,
 * where 0 means a write went through, and the delimited strings and row lists read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GaldaZa;
using Xunit;
using static Tests.Make;

namespace Tests
{
    // GaldaZa sub-processes: the catalogue, the diagrams of their procedures, their start and finish events, their
    // layered graphs, lookups and searches, and their merging into the simulator's lists.
    public class SubprocessTests
    {
        /// <summary>
        /// The same connection string is used by every test and helper in the class.
        /// </summary>
        private static readonly string Cs = Db.ConnectionString;

        /// <summary>
        /// The assert on code 0 makes a refused insert fail the calling test at this point, not
        /// later.
        /// </summary>
        private static long NewSubprocess(string name)
        {
            long id = NewId();
            Assert.Equal(0, Cl_SUBPROCESS.INSERT_SUBPROCESS(Cs, id, name));
            return id;
        }

        // a procedure of the sub-process (its full name, priority and date are read back)
        private static long NewSubProc(long sub, string name, long post)
        {
            // The priority 3 and the creation date are read back later by
            // StringParamProcedureSubprocess. The full name is the short name followed by "
            // полностью".
            long id = NewId();
            Assert.Equal(0, WriteBD.INSERT_BP_SUBPROCESS(Cs, new clPROCEDURE { propID_BP = id, propNAME_BP = name,
                propFULL_NAME_BP = name + " полностью", propPRIORITY = 3, propDATE_CREATE = new DateTime(2024, 3, 15),
                propDESCRIPTION = "-", propFK_ID_POST = post }, sub));
            return id;
        }

        // Sub-process S: procedures P1 (post A) and P2 (post B) start at "Заявка"; P1 finishes at "Проверено", which
        // starts P3 (post A) through its entry into sub-process T ("T<->Проверено"); P3 finishes at "Готово" and leaves
        // T at "Итог<->Сдано". Process M of the main plan calls S. E holds the event blocks e1..e7.
        private sealed class Sp
        {
            /// <summary>
            /// Tag is a space followed by a fresh id, and it is appended to names so that catalogue
            /// and event names are unique for each fixture.
            /// </summary>
            public string Tag, Name, TName;
            public long Id, T, PostA, PostB, P1, P2, P3, M;
            /// <summary>
            /// E has eight slots, so E[1] to E[7] match the names e1 to e7 in the comment above.
            /// </summary>
            public long[] E;
        }

        private static Sp Scenario()
        {
            var s = new Sp { Tag = " " + NewId() };
            s.Name = "Сборка" + s.Tag;
            s.TName = "Контроль качества" + s.Tag;
            s.Id = NewSubprocess(s.Name);
            s.T = NewSubprocess(s.TName);
            // The 2 gives PostA two workplaces, as CentreOfSubprocessProcedureIsAdded reads back;
            // PostB, without it, gets one.
            s.PostA = NewPost("Сборщик" + s.Tag, 2);
            s.PostB = NewPost("Оценщик" + s.Tag);
            s.P1 = NewSubProc(s.Id, "Проверка", s.PostA);
            s.P2 = NewSubProc(s.Id, "Оценка", s.PostB);
            s.P3 = NewSubProc(s.Id, "Контроль", s.PostA);
            s.E = new long[8];
            // The block kinds used are 4 for a start, 6 for a finish, 11 for an entry into a
            // sub-process and 12 for an exit. The E slots are filled per procedure, so E[3] is
            // added before E[2].
            s.E[1] = AddSubBo(s.P1, 4, "Заявка" + s.Tag);
            s.E[3] = AddSubBo(s.P1, 6, "Проверено" + s.Tag);
            s.E[2] = AddSubBo(s.P2, 4, "Заявка" + s.Tag);
            s.E[4] = AddSubBo(s.P2, 6, "Оценено" + s.Tag);
            // An entry block is named as the called sub-process, then "<->", then the event it
            // continues from. In the graph only the part after the separator remains.
            s.E[5] = AddSubBo(s.P3, 11, s.TName + "<->Проверено" + s.Tag);
            s.E[6] = AddSubBo(s.P3, 6, "Готово" + s.Tag);
            s.E[7] = AddSubBo(s.P3, 12, "Итог" + s.Tag + "<->Сдано" + s.Tag);
            // M is added with NewProc, so it belongs to the main plan. It calls S through its
            // kind-11 block.
            s.M = NewProc("Выпуск изделия", s.PostB);
            AddBo(s.M, 11, s.Name + "<->Запуск" + s.Tag);
            AddBo(s.M, 6, "Выпуск" + s.Tag);
            return s;
        }

        // the layered graph of S from its start event, with its start and finish events registered
        private static string Registered(Sp s)
        {
            // The graph is built starting from P1, and the start and finish events are then
            // registered from that same XML. The order matters because registration reads the
            // graph.
            string xml = Cl_SUBPROCESS_DOP.MAKE_XML_PLAN_FOR_SUBPRCESS(Cs, s.Id, s.P1);
            Cl_SUBPROCESS_DOP.CREATE_START_FIN_EVENT(Cs, xml, s.Id);
            return xml;
        }

        /// <summary>
        /// Lists "id/kind/h_kod" for the layer's events of one type, space-separated, in document
        /// order.
        /// </summary>
        private static string Events(XElement layer, string type)
        {
            return string.Join(" ", layer.Elements("event").Where(e => (string)e.Attribute("type") == type)
                .Select(e => e.Attribute("id").Value + "/" + e.Attribute("kind").Value + "/" + e.Attribute("h_kod").Value));
        }

        [Fact]
        public void SubprocessCatalogueIsWrittenListedAndDeleted()
        {
            string tag = " " + NewId(), name = "Упаковка" + tag;
            long sub = NewSubprocess(name), post = NewPost("Упаковщик" + tag);
            // Repeating an existing id returns 1.
            Assert.Equal(1, Cl_SUBPROCESS.INSERT_SUBPROCESS(Cs, sub, name));
            // A name that differs only by a leading space counts as taken and returns 2.
            Assert.Equal(2, Cl_SUBPROCESS.INSERT_SUBPROCESS(Cs, NewId(), " " + name));
            // A blank name returns 3, and so does a name containing the "<->" separator used in
            // entry-block names.
            Assert.Equal(3, Cl_SUBPROCESS.INSERT_SUBPROCESS(Cs, NewId(), " "));
            Assert.Equal(3, Cl_SUBPROCESS.INSERT_SUBPROCESS(Cs, NewId(), "Вход<->Выход" + tag));

            // The combo list starts with a "Выбор подпроцесса" placeholder row.
            List<Cl_RowNameId> combo = Cl_SUBPROCESS.ReadRollSubProcessForCombobox(Cs);
            Assert.Equal("Выбор подпроцесса", combo[0].propNameObj);
            Assert.Contains(combo, r => r.propIdObj == sub && r.propNameObj == name);
            Assert.Contains(name, Cl_SUBPROCESS.GetListSubProcessForTable(Cs).Split('#'));
            // Exchange entries are "name&id", joined by '#'.
            Assert.Contains(name + "&" + sub, Cl_SUBPROCESS.GetListSubProcessForExchange(Cs).Split('#'));

            long proc = NewSubProc(sub, "Укладка", post), main = NewProc("Склад", post);
            // Only procedures of sub-processes are listed for the post, each as
            // "procedure&sub-process". The main-plan process "Склад" of the same post is absent.
            Assert.Equal("Укладка&" + name, Cl_SUBPROCESS.GetListProcedureSubProcessForPageBP(Cs, post));
            // The list starts with a placeholder row whose id is 0.
            Assert.Equal(new[] { 0L, proc }, Cl_SUBPROCESS.GET_LIST_BP_FOR_SUBPROCESS(Cs, sub).Select(r => r.propIdObj));
            Assert.Equal(sub, Cl_SUBPROCESS.GET_ID_SUBPROCESS_FOR_PROCEDURE(Cs, proc));
            // A main-plan process belongs to no sub-process and gives 0.
            Assert.Equal(0L, Cl_SUBPROCESS.GET_ID_SUBPROCESS_FOR_PROCEDURE(Cs, main));

            // deleting the sub-process takes its procedures with it; the process of the main plan stays
            Cl_SUBPROCESS.DELETE_SUBPROCESS_FOR_ID(Cs, sub);
            Assert.DoesNotContain(Cl_SUBPROCESS.ReadRollSubProcessForCombobox(Cs), r => r.propIdObj == sub);
            // Only the placeholder row is left.
            Assert.Single(Cl_SUBPROCESS.GET_LIST_BP_FOR_SUBPROCESS(Cs, sub));
            // A deleted procedure is an error whose message contains "нет", while a main-plan
            // process still gives 0. This tells the two cases apart.
            Assert.Contains("нет", Assert.Throws<ApplicationException>(() => Cl_SUBPROCESS.GET_ID_SUBPROCESS_FOR_PROCEDURE(Cs, proc)).Message);
            Assert.Equal(0L, Cl_SUBPROCESS.GET_ID_SUBPROCESS_FOR_PROCEDURE(Cs, main));
        }

        /// <summary>
        /// Procedure ids are joined by '=', in the order P3, P2, P1. A sub-process with no
        /// procedures gives "0".
        /// </summary>
        [Fact]
        public void ProcessesOfSubprocessAreJoined()
        {
            Sp s = Scenario();
            Assert.Equal(s.P3 + "=" + s.P2 + "=" + s.P1, Cl_MODEL_GRAF_CHAIN_DOP.FIND_PROC_FOR_SUBPROCESS(Cs, s.Id));
            Assert.Equal("0", Cl_MODEL_GRAF_CHAIN_DOP.FIND_PROC_FOR_SUBPROCESS(Cs, s.T));
        }

        [Fact]
        public void RolesAreListedForComboBox()
        {
            string name = "Диспетчер " + NewId();
            long post = NewPost(name);
            List<Cl_RowNameId> roles = Cl_SUBPROCESS.ReadRollPostForCombobox(Cs);
            // A placeholder "Выбор роли" with id 0 comes first.
            Assert.Equal("Выбор роли", roles[0].propNameObj);
            Assert.Equal(0L, roles[0].propIdObj);
            Assert.Contains(roles, r => r.propIdObj == post && r.propNameObj == name);
        }

        [Fact]
        public void BlocksOfSubprocessProcedureAreSavedReadAndDeleted()
        {
            long post = NewPost("Монтажник");
            long bp = NewSubProc(NewSubprocess("Монтаж " + NewId()), "Установка", post);
            long start = NewId(), work = NewId();
            Assert.Equal(0, Cl_SUBPROCESS.INSERT_BO_PROC_SUBPROCESS(Cs, Bo(start, bp, 4, "Вызов")));
            var op = Bo(work, bp, 1, "Крепёж", 55, 66, 1);
            Assert.Equal(0, Cl_SUBPROCESS.INSERT_BO_PROC_SUBPROCESS(Cs, op));
            // Inserting the same block again returns 1.
            Assert.Equal(1, Cl_SUBPROCESS.INSERT_BO_PROC_SUBPROCESS(Cs, op));

            // Rows are "id:name:kind:" followed by three numbers, joined by '#'.
            Assert.Equal(start + ":Вызов:4:10:20:0#" + work + ":Крепёж:1:55:66:1", Cl_SUBPROCESS.GetDataProcedureSubprocess(Cs, bp));
            // The kind of the block is read back, here 1.
            Assert.Equal(1, Cl_SUBPROCESS.GET_KOD_TYPE_BO_SUBP(Cs, work));

            // a process of the main plan is not a procedure of a sub-process: its blocks are not written, read or deleted here
            long main = NewProc("Основной", post), mainBo = NewId();
            // A main-plan process as owner is refused with code 4.
            Assert.Equal(4, Cl_SUBPROCESS.INSERT_BO_PROC_SUBPROCESS(Cs, Bo(NewId(), main, 1, "Чужой")));
            Assert.Equal(0, WriteBD.INSERT_BO(Cs, Bo(mainBo, main, 1, "Свой")));
            // A block of the main plan reads as kind 0 here.
            Assert.Equal(0, Cl_SUBPROCESS.GET_KOD_TYPE_BO_SUBP(Cs, mainBo));
            Assert.Equal("", Cl_SUBPROCESS.GetDataProcedureSubprocess(Cs, main));
            Cl_SUBPROCESS.DELETE_BO_FOR_SUBPROCESS(Cs, main);
            // The main-plan block survives, so GetDataProcedure still has one row.
            Assert.Single(ReadBD.GetDataProcedure(Cs, main).Split('#'));

            Cl_SUBPROCESS.DELETE_BO_FOR_SUBPROCESS(Cs, bp);
            Assert.Equal("", Cl_SUBPROCESS.GetDataProcedureSubprocess(Cs, bp));
        }

        [Fact]
        public void BlocksOfSubprocessProcedureAreSavedFromEditorAndGoWithTheSubprocess()
        {
            long sub = NewSubprocess("Монтаж " + NewId());
            long bp = NewSubProc(sub, "Установка", NewPost("Монтажник"));
            long start = AddSubBo(bp, 4, "Вызов"), work = AddSubBo(bp, 1, "Крепёж");
            AddSubBo(bp, 6, "Готово");
            // Sets a time attribute of 120 on the work block, which TAKE_ATTRIB_BO_TIME returns as
            // "120-120".
            SimulationTests.Operation(work, "Крепёж", 120);
            Assert.Equal("120-120", ReadBD.TAKE_ATTRIB_BO_TIME(Cs, work, 1));

            // the editor's string (after its 9-character head): the blocks anew, without their attributes
            Assert.Equal(0, Cl_SUBPROCESS.PROC_INSERT_BO_FOR_SUB_PROCESS(Cs, bp, "Сохранить4=Вызов=" + start + "=10=20=0*1= Монтаж =" + work + "=55.5=66=1"));
            Assert.Equal(start + ":Вызов:4:10:20:0#" + work + ":Монтаж:1:56:66:1", Cl_SUBPROCESS.GetDataProcedureSubprocess(Cs, bp));
            // Rewriting the blocks clears their attributes, so the time reads "0-0".
            Assert.Equal("0-0", ReadBD.TAKE_ATTRIB_BO_TIME(Cs, work, 1));
            // the blocks that the editor no longer shows go
            Assert.Equal(0, Cl_SUBPROCESS.PROC_DELETE_NOT_ACTIV_BO_FOR_SUBPROCESS(Cs, bp, "1>Монтажid" + work + "l56t66s_y1"));
            Assert.Equal(work + ":Монтаж:1:56:66:1", Cl_SUBPROCESS.GetDataProcedureSubprocess(Cs, bp));
            // A string too short to hold the head and full rows is an error with code 1.
            Assert.StartsWith("PROC_UPDATA_BO: 1 error", Assert.Throws<ApplicationException>(() =>
                Cl_SUBPROCESS.PROC_INSERT_BO_FOR_SUB_PROCESS(Cs, bp, "4=Вызов")).Message);
            // a row that can't be read is refused before the old blocks are deleted: they stay
            Assert.StartsWith("PROC_UPDATA_BO: 1 error", Assert.Throws<ApplicationException>(() =>
                Cl_SUBPROCESS.PROC_INSERT_BO_FOR_SUB_PROCESS(Cs, bp, "Сохранить4=Вызов=" + start + "=10=20=0*1=Монтаж=" + work + "=55,5=66=1")).Message);
            Assert.Equal(work + ":Монтаж:1:56:66:1", Cl_SUBPROCESS.GetDataProcedureSubprocess(Cs, bp));

            // the sub-process goes with its procedure, the procedure's blocks and their attributes
            SimulationTests.Operation(work, "Монтаж", 90);
            Cl_SUBPROCESS.DELETE_SUBPROCESS_FOR_ID(Cs, sub);
            // Deleting the sub-process removes its procedures' blocks as well.
            Assert.Equal("", Cl_SUBPROCESS.GetDataProcedureSubprocess(Cs, bp));
            // The attribute set just before the deletion is gone too.
            Assert.Equal("0-0", ReadBD.TAKE_ATTRIB_BO_TIME(Cs, work, 1));
            // Only the placeholder row is left.
            Assert.Single(Cl_SUBPROCESS.GET_LIST_BP_FOR_SUBPROCESS(Cs, sub));
        }

        [Fact]
        public void ConnectorsOfSubprocessProcedureAreSavedReadAndDeleted()
        {
            long bp = NewSubProc(NewSubprocess("Доставка " + NewId()), "Маршрут", NewPost("Водитель"));
            long a = AddSubBo(bp, 2, "Срочно?"), b = AddSubBo(bp, 1, "Курьер"), c = AddSubBo(bp, 1, "Почта");
            long yes = NewId(), no = NewId();
            // Rows are split by '*'. The fields are connector id, a code, the source and target
            // block ids, a flag and optional coordinate pairs such as "10,20:30,40", which may be
            // empty.
            Assert.Equal(0, Cl_SUBPROCESS.INSERT_CONNECT_PROC_FOR_SUB_PROCESS(Cs, bp,
                yes + ":2:" + a + ":" + b + ":1:10,20:30,40*" + no + ":3:" + a + ":" + c + ":0:"));
            // They are read back in the same form, joined by '#'.
            Assert.Equal(yes + ":2:" + a + ":" + b + ":1:10,20:30,40#" + no + ":3:" + a + ":" + c + ":0:",
                Cl_SUBPROCESS.GetDataConnectionSubprocess(Cs, bp));

            // the same connector again; one to a block of another procedure
            Assert.Equal(1, Cl_SUBPROCESS.INSERT_CONNECT_FOR_SUBPROCESS(Cs, Link(yes, bp, a, b)));
            // The other procedure is created with post 0.
            long alien = AddSubBo(NewSubProc(NewSubprocess("Чужой " + NewId()), "Чужая", 0), 1, "Чужой блок");
            // A target block that belongs to another procedure returns 4.
            Assert.Equal(4, Cl_SUBPROCESS.INSERT_CONNECT_FOR_SUBPROCESS(Cs, Link(NewId(), bp, a, alien)));

            Cl_SUBPROCESS.DELETE_CONNECT_PROC_FOR_SUB_PROCESS(Cs, bp);
            Assert.Equal("", Cl_SUBPROCESS.GetDataConnectionSubprocess(Cs, bp));
        }

        [Fact]
        public void LayeredGraphOfSubprocessIsBuiltInFourVariants()
        {
            Sp s = Scenario();
            string xml = Registered(s);
            XElement[] layers = XElement.Parse(xml).Elements("layer").ToArray();
            // P1 and P2 both start at "Заявка", so they share layer 0. P3 starts from P1's finish,
            // which puts it in layer 1.
            Assert.Equal(2, layers.Length);
            Assert.Equal(new[] { s.P1 + "/Проверка/" + s.PostA + "/0", s.P2 + "/Оценка/" + s.PostB + "/0" },
                layers[0].Elements("proc").Select(p => p.Attribute("id").Value + "/" + p.Attribute("Name").Value + "/" + p.Attribute("idRole").Value + "/" + p.Attribute("type").Value));
            // Both inputs named "Заявка" share h_kod 1: one event name gives one number.
            Assert.Equal(s.E[1] + "/4/1 " + s.E[2] + "/4/1", Events(layers[0], "in"));
            // The outputs of layer 0 are numbered 2 and 3.
            Assert.Equal(s.E[3] + "/6/2 " + s.E[4] + "/6/3", Events(layers[0], "out"));
            // P3 enters sub-process T: it stands as T (type 10); the names of its entry and exit events lose their prefix
            XElement p3 = layers[1].Elements("proc").Single();
            Assert.Equal(new[] { s.P3.ToString(), s.TName, "Сборщик" + s.Tag, "10" },
                new[] { "id", "Name", "Role", "type" }.Select(a => p3.Attribute(a).Value));
            // P3's entry takes h_kod 2, the number of the output "Проверено" it continues from.
            // This is how an output is tied to the input it feeds.
            Assert.Equal(s.E[5] + "/11/2", Events(layers[1], "in"));
            Assert.Equal(s.E[6] + "/6/4 " + s.E[7] + "/12/5", Events(layers[1], "out"));
            Assert.Equal(new[] { "Проверено" + s.Tag, "Готово" + s.Tag, "Сдано" + s.Tag }, layers[1].Elements("event").Select(e => e.Attribute("Name").Value));

            // from the registered start event, and from the process of the main plan that calls S: the same graph
            Assert.Equal(xml, Cl_SUBPROCESS_DOP.MAKE_XML_PLAN_FOR_SUBPRCESS_BY_ID(Cs, s.Id));
            Assert.Equal(xml, Cl_SUBPROCESS_DOP.MAKE_XML_PLAN_FOR_SUBPRCESS_DBL(Cs, s.M));
            // without the sub-process step the entry event keeps its full name (a number of its own) and starts nothing
            XElement built = XElement.Parse(Cl_SUBPROCESS_DOP.BUILD_XML_PLAN_FOR_SUBPRCESS(Cs, s.Id, s.P1)).Elements("layer").Single();
            // The procedures match layer 0 of the full graph. The difference is only in the
            // events.
            Assert.Equal(layers[0].Elements("proc").Select(p => p.ToString()), built.Elements("proc").Select(p => p.ToString()));
            // The outputs here are numbered 3 and 4, not 2 and 3.
            Assert.Equal(s.E[3] + "/6/3 " + s.E[4] + "/6/4", Events(built, "out"));

            // M, entering S at two events, stands once as S in the graph of the main plan
            long go = AddBo(s.M, 4, "Пуск" + s.Tag);
            AddBo(s.M, 11, s.Name + "<->Повтор" + s.Tag);
            // The graph is built from M's start block, and M appears as its one proc element,
            // named after S.
            XElement m = XElement.Parse(Cl_MAKE_GRAPH_WITH_SUBPROCESS.MAKE_PROCESS_FROM_EVENT(Cs, s.M, go)).Descendants("proc").Single();
            Assert.Equal(s.Name, (string)m.Attribute("Name"));
        }

        [Fact]
        public void StartAndFinishEventsAreRegisteredAndListed()
        {
            Sp s = Scenario();
            Registered(s);
            // Input entries are "name#id", joined by '@'. Both "Заявка" blocks are present.
            Assert.Contains("Заявка" + s.Tag + "#" + s.E[1], Cl_SUBPROCESS_DOP.string_GET_LIST_EVENT_INPUT_SP(Cs).Split('@'));
            Assert.Contains("Заявка" + s.Tag + "#" + s.E[2], Cl_SUBPROCESS_DOP.string_GET_LIST_EVENT_INPUT_SP(Cs).Split('@'));
            string[] outs = Cl_SUBPROCESS_DOP.string_GET_LIST_EVENT_OUTPUT_SP(Cs).Split('@');
            Assert.Contains("Готово" + s.Tag + "#" + s.E[6], outs);
            // "Проверено" feeds P3 inside S, so registration does not record it as a finish.
            Assert.DoesNotContain("Проверено" + s.Tag + "#" + s.E[3], outs);

            // An event that is already registered returns 1.
            Assert.Equal(1, Cl_SUBPROCESS_DOP.INSERT_START_FIN_EVENT_FOR_SUBPROCESS(Cs, s.Id, s.E[1], 4, "Заявка" + s.Tag));
            // Kind 5 is refused with 3.
            Assert.Equal(3, Cl_SUBPROCESS_DOP.INSERT_START_FIN_EVENT_FOR_SUBPROCESS(Cs, s.Id, s.E[3], 5, "Проверено" + s.Tag));
            // E[3] belongs to a procedure of S, so registering it for T returns 4.
            Assert.Equal(4, Cl_SUBPROCESS_DOP.INSERT_START_FIN_EVENT_FOR_SUBPROCESS(Cs, s.T, s.E[3], 6, "Проверено" + s.Tag));
            // With kind 6 and the right sub-process, the registration goes through.
            Assert.Equal(0, Cl_SUBPROCESS_DOP.INSERT_START_FIN_EVENT_FOR_SUBPROCESS(Cs, s.Id, s.E[3], 6, "Проверено" + s.Tag));
            Assert.Contains("Проверено" + s.Tag + "#" + s.E[3], Cl_SUBPROCESS_DOP.string_GET_LIST_EVENT_OUTPUT_SP(Cs).Split('@'));

            Cl_SUBPROCESS_DOP.DELETE_START_FIN_EVENT_SUBPROCESS(Cs, s.Id);
            // After deletion, no event is listed under S's name.
            Assert.Empty(Cl_MAKE_GRAPH_WITH_SUBPROCESS.ReadRollEventSubprocess(Cs, s.Name));
        }

        [Fact]
        public void EventsOfSubprocessAreReadByItsName()
        {
            Sp s = Scenario();
            Registered(s);
            // the start event starts two procedures: it is listed once
            Assert.Equal(new[] { "Заявка" + s.Tag + "/4", "Готово" + s.Tag + "/6" },
                Cl_MAKE_GRAPH_WITH_SUBPROCESS.ReadRollEventSubprocess(Cs, s.Name).Select(e => e.propNameObj + "/" + e.propIdObj));
            Assert.Equal("Заявка" + s.Tag, Cl_MAKE_GRAPH_WITH_SUBPROCESS.GetStart_Name_Event_for_Subprocess(Cs, s.Name));
            Assert.Equal(new[] { "Готово" + s.Tag }, Cl_MAKE_GRAPH_WITH_SUBPROCESS.GetFinish_Name_Event_for_Subprocess(Cs, s.Name));
            // T has no registered events, so its start name is empty.
            Assert.Equal("", Cl_MAKE_GRAPH_WITH_SUBPROCESS.GetStart_Name_Event_for_Subprocess(Cs, s.TName));
        }

        [Fact]
        public void SubprocessIdIsFoundByName()
        {
            string name = "Приёмка " + NewId();
            long sub = NewSubprocess(name);
            Assert.Equal(sub, Cl_MAKE_GRAPH_WITH_SUBPROCESS.GET_ID_SUBPROCESS_BY_NAME(Cs, name));
            // An unknown name is an error whose message contains "нет".
            Assert.Contains("нет", Assert.Throws<ApplicationException>(() => Cl_MAKE_GRAPH_WITH_SUBPROCESS.GET_ID_SUBPROCESS_BY_NAME(Cs, name + "!")).Message);
        }

        [Fact]
        public void SingleValuesOfSubprocessAreLookedUp()
        {
            Sp s = Scenario();
            // The start name is found from a procedure of S even before registration.
            Assert.Equal("Заявка" + s.Tag, Cl_SUBPROCESS_DOP.GetStartNameEventForSubprocess(Cs, s.P1));
            // The name comes from the procedure's entry block: P3 enters T, and M enters S.
            Assert.Equal(s.TName, Cl_SUBPROCESS_DOP.GET_NAME_SUBPROCESS_BY_ID_PROC(Cs, s.P3));
            Assert.Equal(s.Name, Cl_SUBPROCESS_DOP.GET_NAME_SUBPROCESS_BY_ID_PROC(Cs, s.M));
            Assert.Equal(s.Name, Cl_SUBPROCESS_DOP.GET_NAME_SUBPROCESS_BY_ID_PROC_MAIN_PROCESS(Cs, s.M));
            Assert.Equal(s.TName, Cl_SUBPROCESS_DOP.GetNameSubprocess(Cs, s.T));
            // a call of a sub-process that the catalogue lacks is named as its entry event names it; its id is refused
            long q = NewSubProc(s.T, "Вызов", s.PostA);
            // The space before "<->" is not part of the returned name.
            AddSubBo(q, 11, "Неизвестный" + s.Tag + " <->Старт" + s.Tag);
            Assert.Equal("Неизвестный" + s.Tag, Cl_SUBPROCESS_DOP.GET_NAME_SUBPROCESS_BY_ID_PROC(Cs, q));
            Assert.Throws<ApplicationException>(() => Cl_MAKE_GRAPH_WITH_SUBPROCESS.GET_ID_SUBPROCESS_BY_NAME(Cs, "Неизвестный" + s.Tag));
            // the start event of a sub-process is known once its events are registered
            Assert.Throws<ApplicationException>(() => Cl_SUBPROCESS_DOP.GET_ID_START_EVENT_FOR_SUBPROCESS(Cs, s.Id));
            Registered(s);
            // After registration, the first start block E[1] is returned.
            Assert.Equal(s.E[1], Cl_SUBPROCESS_DOP.GET_ID_START_EVENT_FOR_SUBPROCESS(Cs, s.Id));
            Assert.Equal("Заявка" + s.Tag, Cl_SUBPROCESS_DOP.GetStartNameEventForSubprocess_by_dblclick(Cs, s.Id));

            // refused: a procedure that calls no sub-process, a sub-process procedure asked as a main one, no such
            // sub-process, a process of the main plan asked for its start as a sub-process procedure
            Assert.Contains("не вызывает", Assert.Throws<ApplicationException>(() => Cl_SUBPROCESS_DOP.GET_NAME_SUBPROCESS_BY_ID_PROC(Cs, s.P1)).Message);
            Assert.Throws<ApplicationException>(() => Cl_SUBPROCESS_DOP.GET_NAME_SUBPROCESS_BY_ID_PROC_MAIN_PROCESS(Cs, s.P3));
            Assert.Throws<ApplicationException>(() => Cl_SUBPROCESS_DOP.GetNameSubprocess(Cs, NewId()));
            Assert.Throws<ApplicationException>(() => Cl_SUBPROCESS_DOP.GetStartNameEventForSubprocess(Cs, s.M));
        }

        [Fact]
        public void RowListsOfSubprocessAreRead()
        {
            Sp s = Scenario();
            // Rows are ordered by procedure name, which gives Контроль, Оценка, Проверка here.
            // Each row carries the procedure, its post and a type of 0.
            Assert.Equal(new[] { "Контроль/" + s.P3 + "/Сборщик" + s.Tag + "/" + s.PostA + "/0", "Оценка/" + s.P2 + "/Оценщик" + s.Tag + "/" + s.PostB + "/0",
                "Проверка/" + s.P1 + "/Сборщик" + s.Tag + "/" + s.PostA + "/0" },
                Cl_SUBPROCESS_DOP.GET_LIST_BP_WITH_POST_FOR_SUBPROCESS(Cs, s.Id)
                    .Select(p => p.propNameProc + "/" + p.propIdProc + "/" + p.propNamePost + "/" + p.propIdPost + "/" + p.propTypeBP));
            Func<CL_PROC_EVENT_ID, string> row = e => e.propIdProc + "/" + e.propEVENT + "/" + e.propKOD_TYPE_BO + "/" + e.propID_EVENT;
            // P3's kind-11 entry block counts as one of its start events.
            Assert.Equal(new[] { s.P1 + "/Заявка" + s.Tag + "/4/" + s.E[1], s.P2 + "/Заявка" + s.Tag + "/4/" + s.E[2],
                s.P3 + "/" + s.TName + "<->Проверено" + s.Tag + "/11/" + s.E[5] },
                Cl_SUBPROCESS_DOP.GET_LIST_PROC_START_EVENT_WITH_ID_FOR_SUBPROCESS(Cs, s.Id).Select(row));
            // The finish list includes the kind-12 exit E[7] next to the kind-6 finishes.
            Assert.Equal(new[] { s.E[3], s.E[4], s.E[6], s.E[7] },
                Cl_SUBPROCESS_DOP.GET_LIST_PROC_FIN_EVENT_WITH_ID_FOR_SUBPROCESS(Cs, s.Id).Select(e => e.propID_EVENT));
            Assert.Empty(Cl_SUBPROCESS_DOP.GET_LIST_BP_WITH_POST_FOR_SUBPROCESS(Cs, s.T));
        }

        [Fact]
        public void DrawingStringOfSubprocessModelIsMade()
        {
            Sp s = Scenario();
            string xml = Cl_SUBPROCESS_DOP.MAKE_XML_PLAN_FOR_SUBPRCESS(Cs, s.Id, s.P1);
            long[] e = s.E;
            string t = s.Tag, a = "Сборщик" + t;
            // These are the layers of the graph: start event, procedures, outputs, then P3 as T
            // with type 10 and its two outputs. For example, "e12:5_" + E[7] is the exit block,
            // with kind 12 and h_kod 5.
            string layers = "e4:1_" + e[1] + ":Заявка" + t + "#p" + s.P1 + ":Проверка:" + a + ":0&p" + s.P2 + ":Оценка:Оценщик" + t + ":0"
                + "#e6:2_" + e[3] + ":Проверено" + t + "&e6:3_" + e[4] + ":Оценено" + t
                + "#p" + s.P3 + ":" + s.TName + ":" + a + ":10#e6:4_" + e[6] + ":Готово" + t + "&e12:5_" + e[7] + ":Сдано" + t;
            // the second procedure's input is drawn from the first's event; P3's input from the donor event of P1
            string links = "e1_" + e[1] + ":p" + s.P1 + "&e1_" + e[1] + ":p" + s.P2 + "&p" + s.P1 + ":e2_" + e[3] + "&p" + s.P2 + ":e3_" + e[4]
                + "&e2_" + e[3] + ":p" + s.P3 + "&p" + s.P3 + ":e4_" + e[6] + "&p" + s.P3 + ":e5_" + e[7];
            Assert.Equal(layers + "%" + links, Cl_SUBPROCESS_DOP.MAKING_STRING_LAYER_FOR_DRAW_MODEL_SUBPROCESS(Cs, xml));
        }

        [Fact]
        public void BlocksAndEventsAreSearchedByWord()
        {
            Sp s = Scenario();
            // The search ignores letter case. A hit is "name:kind:procedure name".
            Assert.Equal("Оценено" + s.Tag + ":6:Оценка", Cl_SUBPROCESS_DOP.StringListOperationSubprocess(Cs, "оценено" + s.Tag));
            Assert.Equal("Выпуск" + s.Tag + ":6:Выпуск изделия", Cl_SUBPROCESS_DOP.StringListEventOutMainProcess(Cs, "ВЫПУСК" + s.Tag));
            // An entry block of the main plan is found under its full name, prefix included.
            Assert.Equal(s.Name + "<->Запуск" + s.Tag + ":11:Выпуск изделия", Cl_SUBPROCESS_DOP.StringListEventInMainProcess(Cs, "запуск" + s.Tag));
            // the events of sub-processes are not those of the main plan, nor the blocks of the main plan those of sub-processes
            Assert.Equal("", Cl_SUBPROCESS_DOP.StringListEventInMainProcess(Cs, "Заявка" + s.Tag));
            Assert.Equal("", Cl_SUBPROCESS_DOP.StringListOperationSubprocess(Cs, "Выпуск" + s.Tag));
        }

        [Fact]
        public void AttributesOfSubprocessProcedureAreReadAndRewritten()
        {
            Sp s = Scenario();
            // The fields are name, full name, priority, date, type and post, joined by '#'.
            Assert.Equal("Проверка#Проверка полностью#3#15.03.2024#0#Сборщик" + s.Tag, Cl_SUBPROCESS_DOP.StringParamProcedureSubprocess(Cs, s.P1));
            var changed = new clPROCEDURE { propID_BP = s.P1, propNAME_BP = "Сверка", propFULL_NAME_BP = "Сверка с заказом",
                propPRIORITY = 7, propDESCRIPTION = "по заказу", propTYPE_BP = 0 };
            Assert.Equal(0, Cl_SUBPROCESS_DOP.RewriteAttrProcSubprocess(Cs, changed));
            // The date and post are not taken from the changed record and stay as they were.
            Assert.Equal("Сверка#Сверка с заказом#7#15.03.2024#0#Сборщик" + s.Tag, Cl_SUBPROCESS_DOP.StringParamProcedureSubprocess(Cs, s.P1));
            // a process of the main plan is neither read nor rewritten here
            changed.propID_BP = s.M;
            // A main-plan process returns 1, and reading it gives six empty fields.
            Assert.Equal(1, Cl_SUBPROCESS_DOP.RewriteAttrProcSubprocess(Cs, changed));
            Assert.Equal("#####", Cl_SUBPROCESS_DOP.StringParamProcedureSubprocess(Cs, s.M));
        }

        [Fact]
        public void PostOfSubprocessProcedureIsRead()
        {
            Sp s = Scenario();
            // The result is the post id and the post name, joined by '='.
            Assert.Equal(s.PostB + "=Оценщик" + s.Tag, Cl_SUBPROCESS_DOP.VIB_INFO_POST_PROC(Cs, s.P2));
        }

        [Fact]
        public void ProcedureIsAssignedToSubprocess()
        {
            Sp s = Scenario();
            // P2 is moved from S to T.
            Assert.Equal(0, Cl_SUBPROCESS_DOP.UPDATE_BELONG_PROC_SUBPROCESS(Cs, s.P2, s.T));
            Assert.Equal(s.T, Cl_SUBPROCESS.GET_ID_SUBPROCESS_FOR_PROCEDURE(Cs, s.P2));
            Assert.Equal(new[] { 0L, s.P2 }, Cl_SUBPROCESS.GET_LIST_BP_FOR_SUBPROCESS(Cs, s.T).Select(r => r.propIdObj));
            // An unknown procedure returns 1.
            Assert.Equal(1, Cl_SUBPROCESS_DOP.UPDATE_BELONG_PROC_SUBPROCESS(Cs, NewId(), s.T));
            // An unknown sub-process returns 4, and P2 keeps its sub-process.
            Assert.Equal(4, Cl_SUBPROCESS_DOP.UPDATE_BELONG_PROC_SUBPROCESS(Cs, s.P2, NewId()));
            Assert.Equal(s.T, Cl_SUBPROCESS.GET_ID_SUBPROCESS_FOR_PROCEDURE(Cs, s.P2));
        }

        [Fact]
        public void SubprocessIsMergedIntoSimulatorLists()
        {
            Sp s = Scenario();
            Registered(s);
            var outs = new List<VxodEvent>();
            var ins = new List<VxodEvent>();
            var centers = new List<Center> { new Center { ID_ROLE = s.PostA, NAME_ROLE = "уже есть" } };
            var procCenters = new List<Cl_Proc_Center>();
            // All four lists are passed by ref and appended to, so the caller's entries stay.
            new Cl_MODEL_CHANGE_LIST().ChangeWorkList(Cs, s.Id, ref outs, ref ins, ref centers, ref procCenters);

            // The outputs include the exit E[7], and the inputs include P3's entry E[5]. Every
            // entry is marked with S's id.
            Assert.Equal(new[] { s.E[3], s.E[4], s.E[6], s.E[7] }, outs.Select(v => v.Id_Event));
            Assert.Equal(new[] { s.E[1], s.E[2], s.E[5] }, ins.Select(v => v.Id_Event));
            Assert.All(outs.Concat(ins), v => Assert.Equal(s.Id, v.subprocess));
            // h_kod 2 on the entry matches the number of the output it continues from.
            Assert.Equal(new[] { "4/1", "4/1", "11/2" }, ins.Select(v => v.kind_event + "/" + v.h_kod));
            // the post already among the centres stays as it was; the other comes with its workplaces
            Assert.Equal(new[] { "уже есть", "Оценщик" + s.Tag }, centers.Select(c => c.NAME_ROLE));
            // PostB has a single workplace.
            Assert.Single(centers[1].resources);
            // There is one row per procedure, pairing it with its post.
            Assert.Equal(new[] { s.P1 + "/" + s.PostA, s.P2 + "/" + s.PostB, s.P3 + "/" + s.PostA }, procCenters.Select(p => p.ID_PROC + "/" + p.ID_ROLE));
        }

        [Fact]
        public void CentreOfSubprocessProcedureIsAdded()
        {
            Sp s = Scenario();
            Registered(s);
            var centers = new List<Center>();
            new Cl_MODEL_CHANGE_LIST().ChangeListCenter(Cs, s.P3, s.Id, ref centers);
            Center c = centers.Single();
            // PostA's two workplaces give both count_resource and the length of the resources
            // array.
            Assert.Equal(new object[] { s.PostA, "Сборщик" + s.Tag, 2, 2 }, new object[] { c.ID_ROLE, c.NAME_ROLE, c.count_resource, c.resources.Length });
            Assert.Empty(c.queue_center);
        }

        [Fact]
        public void StartEventIsFannedOutToOtherProcesses()
        {
            Sp s = Scenario();
            XElement graph = XElement.Parse(Cl_SUBPROCESS_DOP.MAKE_XML_PLAN_FOR_SUBPRCESS(Cs, s.Id, s.P1));
            var first = new ElementEvent { Id_Event = s.E[1], NameEvent = "Заявка" + s.Tag, Id_Proc = s.P1, token = 7, time_event = 5 };
            var future = new List<ElementEvent>();
            // Firing P1's "Заявка" adds one future event, for P2's block of the same name.
            Assert.Equal(1, new Cl_MODEL_CHANGE_LIST().multiply_FutureEvent(graph, first, ref future));
            ElementEvent e = future.Single();
            // Token and time are copied from the source, the role is P2's post, and item_resource
            // is -1.
            Assert.Equal(new object[] { s.P2, s.PostB, s.E[2], 7L, 5, 4, -1 },
                new object[] { e.Id_Proc, e.Id_Role, e.Id_Event, e.token, e.time_event, e.kind_event, e.item_resource });
        }

        [Fact]
        public void ProcessListIsSentAsTableValuedParameter()
        {
            var table = new Cl_MODEL_DATA_TABLE_FOR_SUM_PARAM();
            // The expected text has three items joined by '$', each split by '@'.
            Assert.Equal("1111@1$2222@2$3333@3", table.INSERT_MODELING_TableListProcRun(Cs));
            // a second call on the same instance sends the same list
            Assert.Equal("1111@1$2222@2$3333@3", table.INSERT_MODELING_TableListProcRun(Cs));
        }

        [Fact]
        public void EventsOfProcessOnGraphOfRunAreListed()
        {
            Sp s = Scenario();
            // The run key is built as a formatted timestamp shifted by a fresh id, so each run
            // gets its own key.
            string key = new DateTime(2021, 1, 1).AddSeconds(NewId()).ToString("yyyyMMdd_HHmmss");
            var head = new Cl_MODELING_HEAD { propDATE_TIME = key, propNUMBER_EVENT = 3, propPERIOD = 60, propSTRING_EVENT = "1=2=3",
                propTYPE_STREAM = 1, propSIGN_UNIT_TIME = 1, propID_START_EVENT = s.E[1], propMARK_RUN = 0 };
            Assert.Equal(0, WriteBD.INSERT_MODELING_HEAD(Cs, head, Cl_SUBPROCESS_DOP.MAKE_XML_PLAN_FOR_SUBPRCESS(Cs, s.Id, s.P1), "<vroot/>"));

            // Results are "name@h_kod". P3's input is named without its sub-process prefix and
            // carries h_kod 2.
            Assert.Equal("Заявка" + s.Tag + "@1", Cl_MODEL_GRAF_CHAIN_DOP.ListInputEventProcOnGraf(Cs, key, s.P1));
            Assert.Equal("Проверено" + s.Tag + "@2", Cl_MODEL_GRAF_CHAIN_DOP.ListInputEventProcOnGraf(Cs, key, s.P3));
            Assert.Equal("Готово" + s.Tag + "@4$Сдано" + s.Tag + "@5", Cl_MODEL_GRAF_CHAIN_DOP.ListOutputEventProcOnGraf(Cs, key, s.P3));
            // An unknown run key gives an empty string.
            Assert.Equal("", Cl_MODEL_GRAF_CHAIN_DOP.ListOutputEventProcOnGraf(Cs, "19990101_000000", s.P3));
        }

        // A run through a sub-process, as the simulator logs it: A ("Заказ" -> "Сборка") starts M, which calls
        // sub-process S ("S<->Сборка"); S's procedure P ("Заявка" -> "Готово") leaves S at M's exit ("Готово<->Выпуск"),
        // which starts C ("Выпуск" -> "Отгружено"). Token 1 goes the whole way, token 2 is still in A. The ids of A, M,
        // P, C, of A's start event and of C's end event.
        private static long[] SubprocessChainRun(string key)
        {
            // Every name ends with a fresh tag, and all four procedures share one post.
            string t = " " + NewId(), s = "Сборочный цех" + t;
            long post = NewPost("Мастер" + t);
            long a = NewProc("Приёмка", post), p = NewSubProc(NewSubprocess(s), "Сборка", post);
            long m = NewProc("Выпуск изделия", post), c = NewProc("Отгрузка", post);
            // In order: A's start and finish, M's entry and exit, P's start and finish, and C's
            // start and finish.
            long[] e = { AddBo(a, 4, "Заказ" + t), AddBo(a, 6, "Сборка" + t), AddBo(m, 11, s + "<->Сборка" + t),
                AddBo(m, 12, "Готово" + t + "<->Выпуск" + t), AddSubBo(p, 4, "Заявка" + t), AddSubBo(p, 6, "Готово" + t),
                AddBo(c, 4, "Выпуск" + t), AddBo(c, 6, "Отгружено" + t) };
            var head = new Cl_MODELING_HEAD { propDATE_TIME = key, propNUMBER_EVENT = 2, propPERIOD = 1000, propSTRING_EVENT = "10=40=",
                propTYPE_STREAM = 2, propSIGN_UNIT_TIME = 1, propID_START_EVENT = e[0], propMARK_RUN = 1 };
            // The run's graph is built from A's start block.
            Assert.Equal(0, WriteBD.INSERT_MODELING_HEAD(Cs, head, Cl_MAKE_GRAPH_WITH_SUBPROCESS.MAKE_PROCESS_FROM_EVENT(Cs, a, e[0]), "<vroot/>"));
            // token, process, event, time, kind
            foreach (object[] r in new[] { new object[] { 1, a, e[0], 10, "4" }, new object[] { 1, a, e[0], 10, "-5" }, new object[] { 2, a, e[0], 40, "4" },
                new object[] { 2, a, e[0], 40, "50" }, new object[] { 1, a, e[1], 70, "6" }, new object[] { 2, a, e[0], 70, "-6" },
                new object[] { 1, m, e[2], 70, "11" }, new object[] { 1, p, e[4], 70, "4" }, new object[] { 1, p, e[4], 70, "-5" },
                new object[] { 1, p, e[5], 100, "6" }, new object[] { 1, c, e[6], 100, "4" }, new object[] { 1, c, e[6], 100, "-5" },
                new object[] { 1, c, e[7], 120, "6" } })
                Assert.Equal(0, WriteBD.INSERT_MODELING_DATA(Cs, new Cl_MODELING_DATA { propDATE_TIME = key, propID_ROLE = post, propNAME_ROLE = "Мастер" + t,
                    propITEM_RES = 0, propNAME_PROC = "-", propID_PROC = (long)r[1], propNAME_EVENT = "-", propID_EVENT = (long)r[2],
                    propH_KOD = (int)r[0], propINT_TIME = (int)r[3], propKIND_EVENT = (string)r[4] }));
            // The order of the returned ids must match how
            // ChainOfRunIsListedWithItsSubprocessExpanded unpacks them.
            return new[] { a, m, p, c, e[0], e[7] };
        }

        [Fact]
        public void ChainOfRunIsListedWithItsSubprocessExpanded()
        {
            string key = SimulationTests.NewKey();
            long[] r = SubprocessChainRun(key);
            long a = r[0], m = r[1], p = r[2], c = r[3], start = r[4], fin = r[5];
            // the processes of the main plan on the way to the end event: M stands for its sub-process
            Assert.Equal(a + "=" + m + "=" + c, Cl_MODEL_GRAF_CHAIN_DOP.FIND_PROC_FOR_TOKEN_FINISH_EVENT_NEW(Cs, key, fin));
            // Only the listed procedures are kept, in the order of the chain. P is dropped and M
            // is not among the candidates, so the result is "a=c".
            Assert.Equal(a + "=" + c, Cl_MODEL_GRAF_CHAIN_DOP.FIND_PROC_FOR_TOKEN_FINISH_EVENT(Cs, key, new List<string> { c.ToString(), p.ToString(), a.ToString() }, fin));
            // In the full chain, the main plan's M is replaced by the procedure of its
            // sub-process.
            Assert.Equal(a + "=" + p + "=" + c, Cl_MODEL_GRAF_CHAIN_DOP.GET_FULL_ROLL_PROC_CHAIN_NEW(Cs, key, a, start, fin));
            // the processes that one token went through, the sub-process's procedure among them
            Assert.Equal(a + "=" + m + "=" + p + "=" + c, Cl_MODEL_GRAF_CHAIN_DOP.SELECT_LIST_EVENT_PROC_BY_TOKEN_DOP(Cs, key, start, fin, 1));
            // Token 2 never left A.
            Assert.Equal(a.ToString(), Cl_MODEL_GRAF_CHAIN_DOP.SELECT_LIST_EVENT_PROC_BY_TOKEN_DOP(Cs, key, start, fin, 2));

            // an end event that no token reached: no process, and so an empty chain
            Assert.Equal("0", Cl_MODEL_GRAF_CHAIN_DOP.FIND_PROC_FOR_TOKEN_FINISH_EVENT_NEW(Cs, key, start));
            Assert.Equal("0", Cl_MODEL_GRAF_CHAIN_DOP.FIND_PROC_FOR_TOKEN_FINISH_EVENT(Cs, key, new List<string> { a.ToString() }, start));
            // A chain whose start and end are the same unreached event is empty, not "0".
            Assert.Equal("", Cl_MODEL_GRAF_CHAIN_DOP.GET_FULL_ROLL_PROC_CHAIN_NEW(Cs, key, a, start, start));
        }
    }
}

/*
 * Exercises the GaldaZa process library against one shared database. Blocks of a procedure are
 * written through the write jobs or the Make helpers, together with the connectors between them
 * and their model attributes. Blocks are operations, decisions, and start and finish events, each
 * with a kind code. They are then read back as lists, delimited strings or XML plans. Many names
 * carry a tag built from NewId, so readers that return every process of the database can be
 * narrowed to this test's rows with Single or Where. Plan tests store a starting plan under code 1
 * or a user id, run a build or marking job, and parse the stored XML back. Jobs report their
 * outcome either as a return code, where 0 marks a write that succeeded, or as an
 * ApplicationException whose message names the missing id.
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
    // GaldaZa business processes, their blocks (operations, decisions, events) and the connections between them.
    // The plan jobs read and write the stored plans under the fixed code 1 and build them from every process of the
    // database: these tests run after the others, one at a time.
    [Collection("Processes and plans")]
    public class ProcessTests
    {
        /// <summary>
        /// The empty class only carries the collection definition. xUnit ties it to ProcessTests
        /// through the name "Processes and plans", so the name must stay identical in both
        /// attributes.
        /// </summary>
        [CollectionDefinition("Processes and plans", DisableParallelization = true)]
        public class Sequential
        {
        }

        /// <summary>
        /// Cs is read once for the class and passed to every library call, so all tests work in the
        /// same database.
        /// </summary>
        private static readonly string Cs = Db.ConnectionString;

        // start event -> operation -> finish event, joined by connectors; the ids of the blocks
        private static long[] Chain(long bp, string start, string finish)
        {
            // Kinds 4, 1 and 6 give the start event, the operation and the finish event, in that
            // order in the array.
            long[] b = { AddBo(bp, 4, start), AddBo(bp, 1, "Работа"), AddBo(bp, 6, finish) };
            Connect(bp, new[] { b[0], b[1], 0L }, new[] { b[1], b[2], 0L });
            // Callers index the result as b[0] start, b[1] operation and b[2] finish, and several
            // tests build expected strings from the ids in that order.
            return b;
        }

        [Fact]
        public void BlocksOfProcessAreListedByKind()
        {
            // The tag, a space followed by an id from NewId, goes into event names so they can be
            // told from same-named events of other processes.
            string tag = " " + NewId();
            long bp = NewProc("Приёмка", NewPost("Кладовщик"));
            // Kind 1 comes back through the TYPE_1 readers and kinds 2 and 3 through the TYPE_2_3
            // readers, as the assertions below show.
            long op = AddBo(bp, 1, "Пересчёт"), yes = AddBo(bp, 2, "Есть брак?"), no = AddBo(bp, 3, "Всё ли?");
            long fin = AddBo(bp, 6, "Принято" + tag), timed = AddBo(bp, 7, "Акт к сроку" + tag);
            long supply = AddBo(bp, 4, "Поставка" + tag), morning = AddBo(bp, 5, "Утро" + tag);

            // Only op, the single kind 1 block, comes back; the other six blocks of the process
            // are left out.
            Assert.Equal(new[] { op }, Cl_FORMATION_LIST.ReadRollBO_TYPE_1(bp.ToString(), Cs).Select(r => r.propIdObj));
            // The instance reader of Cl_RollBP returns name and kind, and kinds 4 and 5 arrive
            // together in one list.
            Assert.Equal(new[] { "Поставка" + tag + ":4", "Утро" + tag + ":5" },
                new Cl_RollBP(Cs).ReadRollBO_TYPE_4_5(bp.ToString()).Select(r => r.propNameObj + ":" + r.propKodObj));
            Assert.Equal(new[] { supply, morning }, Cl_FORMATION_LIST.ReadRollBO_TYPE_4_5(bp.ToString(), Cs).Select(r => r.propIdObj));
            // Readers from three different classes are expected to return the same ids for the
            // same process.
            Assert.Equal(new[] { supply, morning }, ReadBD.ReadRollBO_TYPE_4_5(bp.ToString(), Cs).Select(r => r.propIdObj));
            // The expected order is no, then yes, although yes was added first. "Всё ли?" sorts
            // before "Есть брак?", so the order matches the names rather than the order of adding.
            Assert.Equal(new[] { no, yes }, Cl_FORMATION_LIST.ReadRollBO_TYPE_2_3(bp.ToString(), Cs).Select(r => r.propIdObj));
            List<Cl_RowNameIdKod> outs = Cl_FORMATION_LIST.ReadRollBO_TYPE_6_7(bp.ToString(), Cs);
            // Here too "Акт к сроку" comes before "Принято", the reverse of the order of adding.
            // Each name is followed by its kind, 7 and 6.
            Assert.Equal(new[] { "Акт к сроку" + tag + ":7", "Принято" + tag + ":6" }, outs.Select(r => r.propNameObj + ":" + r.propKodObj));
            Assert.Equal(new[] { timed, fin }, outs.Select(r => r.propIdObj));

            Assert.Equal("Пересчёт", ReadBD.ReadRollBO_TYPE_1(bp.ToString(), Cs).Single().propNameObj);
            Assert.Equal(new[] { "Всё ли?", "Есть брак?" }, ReadBD.ReadRollBO_TYPE_2_3(bp.ToString(), Cs).Select(r => r.propNameObj));
            // ReadBD gives finish events in the same order as Cl_FORMATION_LIST.
            Assert.Equal(new[] { timed, fin }, ReadBD.ReadRollBO_TYPE_6_7(bp.ToString(), Cs).Select(r => r.propIdObj));
            // an id that is not a number reads process 0, which has no blocks
            Assert.Empty(Cl_FORMATION_LIST.ReadRollBO_TYPE_1("нет", Cs));
        }

        [Fact]
        public void BlocksOfProcessAndOfSubprocessProcedureAreListed()
        {
            long post = NewPost("Технолог");
            long bp = NewProc("Раскрой", post);
            // sygn: 1 is stored with the start block and comes back as propSYGN_Y from
            // ReadRollBO_ADD.
            long start = AddBo(bp, 4, "Заказ", sygn: 1), cut = AddBo(bp, 1, "Резка");

            // ReadRollBO takes the process id as a number and ReadRollBO_par_str takes it as a
            // string; both list start, then cut.
            var roll = new Cl_RollBO(Cs);
            Assert.Equal(new[] { "Заказ", "Резка" }, roll.ReadRollBO(bp).Select(r => r.propNameObj));
            Assert.Equal(new[] { start, cut }, roll.ReadRollBO_par_str(bp.ToString()).Select(r => r.propIdObj));
            Cl_Name_Id_Kod_Sygn first = roll.ReadRollBO_ADD(bp).First();
            Assert.Equal(new object[] { "Заказ", start, 4, 1 },
                new object[] { first.propNAME_BO, first.propID_BO, first.propKOD_TYPE_BO, first.propSYGN_Y });
            // A main process yields no rows from the sub-process reader even though it has blocks.
            Assert.Empty(roll.ReadRollBO_SUBPROCESS(bp));

            // a procedure of a sub-process: written once, refused without a sub-process, listed only by its own readers
            long sub = NewId(), subProc = NewId();
            // The return codes are 0 for the first write, 1 when the same procedure id is written
            // again, and 3 when the sub-process id is 0.
            Assert.Equal(0, WriteBD.INSERT_BP_SUBPROCESS(Cs, Procedure(subProc, "Заточка", post), sub));
            Assert.Equal(1, WriteBD.INSERT_BP_SUBPROCESS(Cs, Procedure(subProc, "Заточка", post), sub));
            Assert.Equal(3, WriteBD.INSERT_BP_SUBPROCESS(Cs, Procedure(NewId(), "Без подпроцесса", post), 0));
            // The block added to the sub-process procedure is found by ReadRollBO_SUBPROCESS, and
            // its sygn 2 by ReadRollBO_ADD_SUBPROCESS.
            long grind = AddBo(subProc, 1, "Шлифовка", sygn: 2);
            Assert.Equal(grind, roll.ReadRollBO_SUBPROCESS(subProc).Single().propIdObj);
            Assert.Equal(2, roll.ReadRollBO_ADD_SUBPROCESS(subProc).Single().propSYGN_Y);
            // GET_LIST_BP lists bp but not the sub-process procedure.
            Assert.DoesNotContain(ReadBD.GET_LIST_BP(Cs), p => p.propIdProc == subProc);
            Assert.Contains(ReadBD.GET_LIST_BP(Cs), p => p.propIdProc == bp);
        }

        [Fact]
        public void ConnectorsAreSavedReadAndDeleted()
        {
            long bp = NewProc("Отгрузка", NewPost("Логист"));
            long a = AddBo(bp, 2, "Срочно?"), b = AddBo(bp, 1, "Курьер"), c = AddBo(bp, 1, "Почта");
            long yes = NewId(), no = NewId();
            // Connectors are separated by '*'. Each holds its id, a code (2 or 3), the from block,
            // the to block, a flag later read as propTAG_Y_N, and two comma lists, which are empty
            // for the second connector.
            Assert.Equal(0, ObmenBD.PROC_INSERT_CONNECT(Cs, bp, yes + ":2:" + a + ":" + b + ":1:10,20:30,40*" + no + ":3:" + a + ":" + c + ":0:"));

            // GetDataConnection returns the same fields but joins the connectors with '#' instead
            // of '*'.
            Assert.Equal(yes + ":2:" + a + ":" + b + ":1:10,20:30,40#" + no + ":3:" + a + ":" + c + ":0:", ReadBD.GetDataConnection(Cs, bp));
            List<CL_CONNECT_OPER> links = CLASS_MISC_FUNC.GetConnectionOperation(Cs, bp);
            // GetConnectionOperation yields one row per connector, in the order sent, carrying its
            // to block and its flag.
            Assert.Equal(new[] { b, c }, links.Select(l => l.propID_FIN_BO));
            Assert.Equal(new[] { 1, 0 }, links.Select(l => l.propTAG_Y_N));

            // the same connector again, and one to a block of another process
            Assert.Equal(1, WriteBD.INSERT_CONNECT(Cs, Link(yes, bp, a, b)));
            // alien sits in a separate process made with post 0.
            long alien = AddBo(NewProc("Чужой", 0), 1, "Чужая");
            // Code 4 comes back when the target block lies in a process other than the one named
            // for the connector.
            Assert.Equal(4, WriteBD.INSERT_CONNECT(Cs, Link(NewId(), bp, a, alien)));

            // DELETE_CONNECT clears every connector of the process; GetDataConnection then gives
            // the empty string.
            WriteBD.DELETE_CONNECT(Cs, bp);
            Assert.Equal("", ReadBD.GetDataConnection(Cs, bp));
        }

        [Fact]
        public void DiagramOfProcedureIsReadAsStrings()
        {
            long post = NewPost("Начальник участка");
            long bp = NewProc("Обработка накладной", post);
            // AddBo here also takes left, top and sign. The name of f contains the id of s, which
            // appears verbatim in the expected string.
            long s = AddBo(bp, 5, "Накладная", 15, 25, 0), op = AddBo(bp, 1, "Проверка", 115, 25, 1), f = AddBo(bp, 7, "Проведено " + s, 215, 25, 0);

            // Each block reads as "id:name:kind:left:top:sign", and the blocks s, op and f are
            // joined by '#'.
            Assert.Equal(s + ":Накладная:5:15:25:0#" + op + ":Проверка:1:115:25:1#" + f + ":Проведено " + s + ":7:215:25:0",
                ReadBD.GetDataProcedure(Cs, bp));
            // The post name comes first, then the process name, joined by '#'.
            Assert.Equal("Начальник участка#Обработка накладной", ReadBD.GetInformProcedure(Cs, bp));
            // READ_FIRST_BO returns "name#id" of the kind 5 start block.
            Assert.Equal("Накладная#" + s, ReadBD.READ_FIRST_BO(Cs, bp));
            // ReadRoll_ID_ID lists only the events, each as block id and kind (5 and 7); the kind
            // 1 operation is absent.
            Assert.Equal(new[] { s + "=5", f + "=7" }, ReadBD.ReadRoll_ID_ID(Cs, bp).Select(r => r.propID1 + "=" + r.propID2));
            // ReadRollBO_AUX lists all three blocks, including the operation.
            Assert.Equal(new[] { 5, 1, 7 }, CLASS_MISC_FUNC.ReadRollBO_AUX(Cs, bp).Select(r => r.propKOD_TYPE_BO));
            // A process id with no blocks gives the empty string.
            Assert.Equal("", ReadBD.GetDataProcedure(Cs, NewId()));
        }

        [Fact]
        public void ConnectivityOfProcessIsChecked()
        {
            long bp = NewProc("Сборка", NewPost("Сборщик"));
            long[] b = Chain(bp, "Детали " + bp, "Изделие " + bp);
            // The result is 0 for a chain in which every block is connected.
            Assert.Equal(0, CLASS_MISC_FUNC.FuncCheckConnectionOperationNew(Cs, bp));
            // The string lists the block ids along the path, each followed by "--", then two
            // counts, each introduced by "===".
            Assert.Equal(b[0] + "--" + b[1] + "--" + b[2] + "--===1===1", CLASS_MISC_FUNC.CheckConnectionOperation(Cs, bp));

            // a second finish event that nothing leads to
            AddBo(bp, 6, "Брак");
            // After a second kind 6 block that no connector reaches, the check returns -1. The
            // first count rises from 1 to 2, while the second stays at 1.
            Assert.Equal(-1, CLASS_MISC_FUNC.FuncCheckConnectionOperationNew(Cs, bp));
            Assert.EndsWith("===2===1", CLASS_MISC_FUNC.CheckConnectionOperation(Cs, bp));

            // a process that starts on an event of kind 5
            long bp5 = NewProc("Сборка", NewPost("Сборщик"));
            // This is the same chain that Chain builds, but it starts on a kind 5 event; the path
            // string comes out in the same form.
            long[] t = { AddBo(bp5, 5, "Смена " + bp5), AddBo(bp5, 1, "Работа"), AddBo(bp5, 6, "Изделие " + bp5) };
            Connect(bp5, new[] { t[0], t[1], 0L }, new[] { t[1], t[2], 0L });
            Assert.Equal(t[0] + "--" + t[1] + "--" + t[2] + "--===1===1", CLASS_MISC_FUNC.CheckConnectionOperation(Cs, bp5));
        }

        [Fact]
        public void OperationsWithModelAttributesAreRead()
        {
            // each kind with its attributes, written by their write jobs; the durations in seconds
            string tag = " " + NewId();
            // role is only an id handed to the queue attributes; no post row is written for it.
            long bp = NewProc("Перекладка", NewPost("Диспетчер")), role = NewId();
            // The blocks are added in the order the list is later expected. Only start gets a
            // sign, and square (kind 8) gets no attribute write.
            long start = AddBo(bp, 4, "Сигнал" + tag, sygn: 1), square = AddBo(bp, 8, "Узел"), op = AddBo(bp, 1, "Погрузка"),
                 choice = AddBo(bp, 3, "Есть место?"), loop = AddBo(bp, 14, "Повтор"), queue = AddBo(bp, 17, "Очередь"),
                 timed = AddBo(bp, 7, "Отгружено к сроку" + tag);
            // Each UPDATE_TATTRIB_* job returns 0 on success. Min(2) and Min(4) come back below as
            // 120 and 240 seconds.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, new CL_ATTR_BO { propID_BO = op, propNAME_BO = "Погрузка", propSHORT_NAME_BO = "П",
                propKOD_BO = "1", propNUMBER_OPERATION = 1, propDESCRIPTION = "-", propMIN_TIME = Min(2), propMAX_TIME = Min(4) }));
            // Decision attributes add propPROBABILITY_YES, which is read back as 70 at list[3].
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_IF(Cs, new CL_ATTR_IF { propID_BO = choice, propNAME_BO = "Есть место?", propSHORT_NAME_BO = "М",
                propKOD_BO = "2", propNUMBER_OPERATION = 2, propDESCRIPTION = "-", propMIN_TIME = Min(1), propMAX_TIME = Min(3), propPROBABILITY_YES = 70 }));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_LOOP(Cs, new CL_ATTR_LOOP { propID_BO = loop, propNAME_BO = "Повтор", propSHORT_NAME_BO = "Р",
                propKOD_BO = "3", propNUMBER_OPERATION = 3, propDESCRIPTION = "-", propNAME_PARAM = "Ящики", propVALUE_PARAM = 5 }));
            // Queue attributes carry a role id and the max and min queue values, read back as
            // role, 9 and 2.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_IF_QUEUE(Cs, new Cl_ATTR_IF_QUEUE { propID_BO = queue, propNAME_BO = "Очередь", propSHORT_NAME_BO = "О",
                propKOD_BO = "4", propNUMBER_OPERATION = 4, propDESCRIPTION = "-", propID_ROLE = role, propMAX_VALUE_QUEUE = 9, propMIN_VALUE_QUEUE = 2 }));
            // For the kind 7 event, the delays Min(10) and Min(20) fill the duration fields,
            // giving 600-1200.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_OUT_TIME(Cs, new CL_ATTR_EVENT_OUT_TIME { propID_BO = timed, propNAME_BO = "Отгружено к сроку" + tag,
                propSHORT_NAME_BO = "С", propKOD_BO = "5", propNUMBER_OPERATION = 5, propDESCRIPTION = "-", propTYPE_DELAY = 1,
                propTERM = new DateTime(2025, 3, 5, 14, 30, 0), propDELAY_MAX = Min(20), propDELAY_MIN = Min(10) }));

            // The list keeps the order of adding, so list[3], list[4] and list[5] are choice, loop
            // and queue.
            List<Cl_BO_for_Model> list = CLASS_MISC_FUNC.ReadRollBO_WITH_ATTR(Cs, bp);
            Assert.Equal(new[] { start, square, op, choice, loop, queue, timed }, list.Select(o => o.propID_BO));
            Assert.Equal(new[] { 1, 0, 0, 0, 0, 0, 0 }, list.Select(o => o.propSYGN_Y));
            // Blocks with no time attributes read 0-0.
            Assert.Equal(new[] { "0-0", "0-0", "120-240", "60-180", "0-0", "0-0", "600-1200" },
                list.Select(o => o.propMIN_DURATION + "-" + o.propMAX_DURATION));
            Assert.Equal(70, list[3].propPROBABILITY_YES);
            Assert.Equal("Ящики=5", list[4].propNAME_PARAM + "=" + list[4].propVALUE_PARAM);
            Assert.Equal(new object[] { role, 9, 2 }, new object[] { list[5].propID_ROLE, list[5].propMAX_VALUE_QUEUE, list[5].propMIN_VALUE_QUEUE });
        }

        [Fact]
        public void PriorityOfProcessIsReadAndUnknownProcessRefused()
        {
            // The third argument of NewProc is the priority read back on the next line.
            long bp = NewProc("Срочный ремонт", NewPost("Механик"), 3);
            Assert.Equal(3, CLASS_MISC_FUNC.Get_priority_proc_by_IdProc(Cs, bp));

            long unknown = NewId();
            // An unknown process id raises ApplicationException, and its message names the id.
            var ex = Assert.Throws<ApplicationException>(() => CLASS_MISC_FUNC.Get_priority_proc_by_IdProc(Cs, unknown));
            Assert.StartsWith("Get_priority_proc_by_IdProc error. Процесса с кодом " + unknown + " нет", ex.Message);
        }

        [Fact]
        public void ProcessesAreListedWithTheirPosts()
        {
            // The post name carries an id so the post row belongs to this test; the check below
            // matches only the prefix.
            long post = NewPost("Менеджер " + NewId());
            long first = NewProc("Архивация", post), second = NewProc("Выдача", post);
            // type: 10 marks the process that GET_LIST_BP_WITH_POST returns with propTypeBP 10.
            NewProc("Вызов подпроцесса", post, type: 10);

            // Single throws if the process is listed twice or not at all.
            CL_NAME_ROLE_ID row = ReadBD.GET_LIST_BP(Cs).Single(p => p.propIdProc == first);
            Assert.Equal("Архивация", row.propNameProc);
            Assert.StartsWith("Менеджер", row.propRoleProc);
            Cl_NameProc_IdP_NamePost_IdR call = ReadBD.GET_LIST_BP_WITH_POST(Cs).Single(p => p.propIdPost == post && p.propTypeBP == 10);
            Assert.Equal("Вызов подпроцесса", call.propNameProc);
            // The three processes of the post come back ordered by name: "Выдача" precedes "Вызов
            // подпроцесса" because "д" sorts before "з".
            Assert.Equal(new[] { "Архивация", "Выдача", "Вызов подпроцесса" }, ReadBD.GET_LIST_BP_BY_POST(Cs, post).Select(p => p.propNameProc));
            // GET_LIST_BP_FOR_POST returns process ids and counts the type 10 process as well,
            // which gives 3.
            Assert.Equal(3, ReadBD.GET_LIST_BP_FOR_POST(Cs, post).Count);
            Assert.Contains(second, ReadBD.GET_LIST_BP_FOR_POST(Cs, post));
            // A post with no processes gives an empty list, not an exception.
            Assert.Empty(ReadBD.GET_LIST_BP_FOR_POST(Cs, NewId()));
        }

        [Fact]
        public void ProcessesOfPostAreListedForComboBoxes()
        {
            long post = NewPost("Бухгалтер"), other = NewPost("Кассир");
            long salary = NewProc("Зарплата", post), tax = NewProc("Налоги", post), cash = NewProc("Касса", other);
            // ReadRollBP takes the post id as a string and leaves out cash, which belongs to the
            // other post.
            Assert.Equal(new[] { "Зарплата", "Налоги" }, new Cl_RollBP(Cs).ReadRollBP(post.ToString()).Select(r => r.propNameObj));
            // Cl_Read_List_From_BD returns the same two processes as ids.
            Assert.Equal(new[] { salary, tax }, Cl_Read_List_From_BD.ReadRollBP(Cs, post.ToString()).Select(r => r.propIdObj));
            // the combo box names no post: every process
            List<Cl_RowNameId> all = Cl_RollBP.ReadRollBPForCombobox(Cs);
            Assert.Contains(all, r => r.propIdObj == cash && r.propNameObj == "Касса");
            Assert.Contains(all, r => r.propIdObj == tax);

            // the posts (roles): a list, and a string "name@id$..."
            Assert.Contains(new Cl_Roll_Process(Cs).ReadRollRole(), r => r.propIdObj == other && r.propNameObj == "Кассир");
            // Putting '$' around the whole string lets one Contains call find "$Бухгалтер@<post>$"
            // at the start, middle or end, without matching a longer name or id.
            Assert.Contains("$Бухгалтер@" + post + "$", "$" + CLASS_MISC_FUNC.StringListRole(Cs) + "$");
        }

        [Fact]
        public void EventsAndProcessesOfUserComeFromUnitsUserSelected()
        {
            string tag = " " + NewId();
            // These ids serve as the ids of the unit nodes in the org plan below.
            long user = NewId(), shop = NewId(), store = NewId(), other = NewId();
            // The post ids are reused as the ids of the post nodes, which ties each process to its
            // place in the org plan.
            long master = NewPost("Мастер"), keeper = NewPost("Кладовщик"), guard = NewPost("Охранник");
            long repair = NewProc("Ремонт", master), issue = NewProc("Выдача", keeper), patrol = NewProc("Обход", guard);
            Chain(repair, "Поломка" + tag, "Отремонтировано" + tag);
            Chain(issue, "Требование" + tag, "Выдано" + tag);
            Chain(patrol, "Смена" + tag, "Обход завершён" + tag);
            // V builds one vroot node with id, Name and type attributes; its children may be null,
            // one element or an array.
            Func<long, string, string, object, XElement> V = (id, name, type, children) =>
                new XElement("vroot", new XAttribute("id", id), new XAttribute("Name", name), new XAttribute("type", type), children);
            // In the tree, Завод holds Цех, which has post Мастер and unit Склад with post
            // Кладовщик. It also holds Охрана with post Охранник. The tree is stored under code 1.
            ClWriteRootClass.WritePlanOrg(Cs, 1, V(NewId(), "Завод", "org", new object[] {
                V(shop, "Цех", "unit", new object[] { V(master, "Мастер", "post", null), V(store, "Склад", "unit", V(keeper, "Кладовщик", "post", null)) }),
                V(other, "Охрана", "unit", V(guard, "Охранник", "post", null)) }).ToString());
            // The user selects Склад and Цех but not Охрана; the order of these two calls does not
            // change the read below.
            WriteBD.INSERT_USER_UNIT_TO_TSELECT_UNIT(Cs, user, store);
            WriteBD.INSERT_USER_UNIT_TO_TSELECT_UNIT(Cs, user, shop);

            // Ids from NewId have no known order relative to each other, so Min and Max spell out
            // the ascending order the reader returns.
            Assert.Equal(new[] { Math.Min(shop, store), Math.Max(shop, store) }, ReadBD.GET_LIST_UNIT_PARTLY(Cs, user));
            // the posts right under the units chosen, and their processes
            Assert.Equal(new[] { repair, issue }, ReadBD.GET_LIST_BP_PARTLY(Cs, user).Select(p => p.propIdProc).OrderBy(id => id));
            // Only the start events of repair and issue come back, because patrol's post lies
            // under the unit the user did not select.
            Assert.Equal(new[] { "Поломка" + tag, "Требование" + tag },
                ReadBD.GET_PARTLY_LIST_PROC_START_EVENT(Cs, user).Select(e => e.propEVENT));
            // Each finish event comes with its process id and kind 6.
            Assert.Equal(new[] { repair + ":Отремонтировано" + tag + ":6", issue + ":Выдано" + tag + ":6" },
                ReadBD.GET_PARTLY_LIST_PROC_FIN_EVENT(Cs, user).Select(e => e.propIdProc + ":" + e.propEVENT + ":" + e.propKOD_TYPE_BO));
            // A user with no selected units gets an empty list.
            Assert.Empty(ReadBD.GET_LIST_UNIT_PARTLY(Cs, NewId()));
        }

        [Fact]
        public void StartAndFinishEventsAndTheirDictionaryCoverEveryProcess()
        {
            string tag = " " + NewId();
            long post = NewPost("Оператор");
            long bp = NewProc("Приём заявки", post);
            long[] b = Chain(bp, "Звонок" + tag, "Заявка" + tag);
            // This adds a second start event, of kind 5, to the same process, connected to
            // nothing.
            long timed = AddBo(bp, 5, "Утро" + tag);

            // The WITH_ID reader gives the process and kind of a start event found by its block
            // id.
            CL_PROC_EVENT_ID start = ReadBD.GET_LIST_PROC_START_EVENT_WITH_ID(Cs).Single(e => e.propID_EVENT == b[0]);
            Assert.Equal(bp, start.propIdProc);
            Assert.Equal(4, start.propKOD_TYPE_BO);
            // Both start kinds, 4 and 5, are listed for bp.
            Assert.Equal(new[] { "Звонок" + tag + ":4", "Утро" + tag + ":5" },
                ReadBD.GET_LIST_PROC_START_EVENT(Cs).Where(e => e.propIdProc == bp).Select(e => e.propEVENT + ":" + e.propKOD_TYPE_BO));
            // The stored hash equals Cl_CommonFunction.GetMd5Hash of the event name.
            Assert.Equal(Cl_CommonFunction.GetMd5Hash("Утро" + tag),
                ReadBD.GET_LIST_PROC_START_EVENT_HASH(Cs).Single(e => e.propEVENT == "Утро" + tag).propHASH_EVENT);
            Assert.Equal("Заявка" + tag, ReadBD.GET_LIST_PROC_FIN_EVENT(Cs).Single(e => e.propIdProc == bp).propEVENT);
            Assert.Equal(b[2], ReadBD.GET_LIST_PROC_FIN_EVENT_WITH_ID(Cs).Single(e => e.propIdProc == bp).propID_EVENT);
            Assert.Equal(6, ReadBD.GET_LIST_PROC_FIN_EVENT_HASH(Cs).Single(e => e.propIdProc == bp).propKOD_TYPE_BO);
            // ReadRollBusinessProc pairs each start event with the finish event, so two start
            // events give two rows with the same finish.
            Assert.Equal(new[] { "Звонок" + tag + ">" + "Заявка" + tag, "Утро" + tag + ">" + "Заявка" + tag },
                new Cl_RollBP(Cs).ReadRollBusinessProc().Where(p => p.propID_BP == bp).Select(p => p.propNAME_START_EVENT + ">" + p.propNAME_FIN_EVENT));

            // every event name once, with keys 0..n-1, the same in both directions
            var byName = ReadBD.ReadHB_EVENT(Cs);
            // Both readers return non-generic maps, hence the casts of keys and values to int.
            var byKey = ReadBD.ReadHB_EVENT_REVERSE(Cs);
            Assert.Equal(Enumerable.Range(0, byKey.Count), byKey.Keys.Cast<int>().OrderBy(k => k));
            // Looking up a name's key and then that key gives the name back.
            Assert.Equal("Заявка" + tag, byKey[(int)byName["Заявка" + tag]]);

            // the events of a sub-process procedure stay out of the main plan's lists
            long subProc = NewId();
            // The sub-process procedure gets its own sub-process id and one start block of kind 4.
            Assert.Equal(0, WriteBD.INSERT_BP_SUBPROCESS(Cs, Procedure(subProc, "Внутренний", post), NewId()));
            AddBo(subProc, 4, "Внутреннее" + tag);
            // The event map does not include that block's name, and the start event list does not
            // include the procedure.
            Assert.False(ReadBD.ReadHB_EVENT(Cs).ContainsKey("Внутреннее" + tag));
            Assert.DoesNotContain(ReadBD.GET_LIST_PROC_START_EVENT(Cs), e => e.propIdProc == subProc);
        }

        [Fact]
        public void ProcessPlanIsBuiltFromEventChainsAndItsThreadsListed()
        {
            string tag = " " + NewId();
            long post = NewPost("Кассир");
            // The finish event of pay and the start event of check share one name, which is what
            // links the two processes in the plan.
            long pay = NewProc("Оплата", post), check = NewProc("Чек", post);
            Chain(pay, "Покупка" + tag, "Оплачено" + tag);
            Chain(check, "Оплачено" + tag, "Чек выдан" + tag);
            // The stored plan under code 1 is set to an empty root before the job runs.
            ClWriteRootClass.WritePlanProcess(Cs, 1, "<root />");

            // BUILD_PROCESS returns 0 and stores the plan that READ_PLAN_PROCESS returns.
            Assert.Equal(0, WriteBD.BUILD_PROCESS(Cs));
            XElement plan = XElement.Parse(ReadBD.READ_PLAN_PROCESS(Cs));
            // The thread is found by a proc element carrying pay's id anywhere in its layers.
            XElement thread = plan.Elements("thread").Single(t => t.Descendants("proc").Any(p => (string)p.Attribute("id") == pay.ToString()));
            var keys = ReadBD.ReadHB_EVENT(Cs);
            // text joins the element name with its Name, type, idp and id attributes; a missing
            // attribute gives an empty part.
            Func<XElement, string> text = e => e.Name + ":" + (string)e.Attribute("Name") + ":" + (string)e.Attribute("type") + ":" +
                (string)e.Attribute("idp") + ":" + (string)e.Attribute("id");
            // Layer 1 holds the pay proc and its input and output events. Each event's id is that
            // name's key in ReadHB_EVENT, and its idp is the process id.
            Assert.Equal(new[] { "proc:Оплата::" + ":" + pay, "event:Покупка" + tag + ":in:" + pay + ":" + keys["Покупка" + tag],
                    "event:Оплачено" + tag + ":out:" + pay + ":" + keys["Оплачено" + tag] },
                thread.Elements("layer").Single(l => (string)l.Attribute("id") == "1").Elements().Select(text));
            XElement second = thread.Elements("layer").Single(l => (string)l.Attribute("id") == "2");
            // Layer 2 repeats "Оплачено" as an input event, followed by the check proc and its
            // output event.
            Assert.Equal(new[] { "event:Оплачено" + tag + ":in", "proc:Чек:", "event:Чек выдан" + tag + ":out" },
                second.Elements().Select(e => e.Name + ":" + (string)e.Attribute("Name") + ":" + (string)e.Attribute("type")));
            // The proc's Role attribute holds the post name.
            Assert.Equal("Кассир", (string)second.Element("proc").Attribute("Role"));
            // the second process follows the first: it starts no thread of its own
            Assert.DoesNotContain(plan.Elements("thread"), t => (string)t.Element("layer").Element("proc").Attribute("id") == check.ToString());

            // ReadRollProcess has one row per thread of the stored plan, named "Процесс №"
            // followed by the thread's id.
            List<Cl_RowNameId> threads = new Cl_Roll_Process(Cs).ReadRollProcess();
            Assert.Equal(plan.Elements("thread").Count(), threads.Count);
            Assert.Contains(threads, t => t.propNameObj == "Процесс №" + (string)thread.Attribute("id"));
        }

        [Fact]
        public void ChainsOfProcessesAreSavedAndReadAsExecutedProcess()
        {
            string tag = " " + NewId();
            long post = NewPost("Начальник цеха");
            long store = NewProc("Складирование", post), ship = NewProc("Отпуск", post);
            Chain(store, "Приход" + tag, "На складе" + tag);
            // The shared event name links store to ship.
            Chain(ship, "На складе" + tag, "Отпущено" + tag);
            ClWriteRootClass.WritePlanProcess(Cs, 1, "<root />");

            // MAKE_LIST_PROCESS returns 0 and stores vroot elements in the plan that
            // READ_PLAN_PROCESS reads.
            Assert.Equal(0, WriteBD.MAKE_LIST_PROCESS(Cs));
            // The chain is picked out by its first leaf, store.
            XElement process = XElement.Parse(ReadBD.READ_PLAN_PROCESS(Cs)).Elements("vroot")
                .Single(v => (string)v.Element("leaf").Attribute("id") == store.ToString());
            Assert.Equal("process", (string)process.Attribute("type"));
            // The leaves list the processes in chain order, store then ship.
            Assert.Equal(new[] { store, ship }, process.Elements("leaf").Select(l => (long)l.Attribute("id")));

            // ReadRollProcForProcess takes the vroot id and gives "post:process:id" for each leaf,
            // joined by '#'.
            Assert.Equal("Начальник цеха:Складирование:" + store + "#Начальник цеха:Отпуск:" + ship,
                ReadBD.ReadRollProcForProcess(Cs, (string)process.Attribute("id")));
            // Id "0" names no chain, so the call raises ApplicationException.
            Assert.Throws<ApplicationException>(() => ReadBD.ReadRollProcForProcess(Cs, "0"));
        }

        /// <summary>
        /// Layer 1 has proc 11 with output events 102 (kind 6) and 103 (kind 7). Layer 2 has proc
        /// 12, whose input events 104 and 105 carry the same two names, plus output 106, which has
        /// no match.
        /// </summary>
        private const string LayerPlan =
            "<vroot><layer id='1'><proc id='11'/><event type='out' idp='11' id='102' kind='6' Name='Выпущено'/>" +
            "<event type='out' idp='11' id='103' kind='7' Name='К сроку'/></layer>" +
            "<layer id='2'><proc id='12'/><event type='in' idp='12' id='104' kind='4' Name='Выпущено'/>" +
            "<event type='in' idp='12' id='105' kind='5' Name='К сроку'/><event type='out' idp='12' id='106' kind='6' Name='Итог'/></layer></vroot>";

        /// <summary>
        /// Single throws unless exactly one event has the id, so a lost or duplicated event fails
        /// the test here.
        /// </summary>
        private static string KindOf(string plan, string id)
        {
            return (string)XElement.Parse(plan).Descendants("event").Single(e => (string)e.Attribute("id") == id).Attribute("kind");
        }

        [Fact]
        public void MatchedEventsOfStoredPlansAreMarked()
        {
            long user = NewId();
            // The partly plan is stored under the user's id.
            ClWriteRootClass.WritePlanPartlyProcess(Cs, user, LayerPlan);
            // The matched kind 6 output 102 becomes 8, while the kind 7 output 103 keeps 7 until
            // the time job runs.
            Assert.Equal(0, ReadBD.PaintMatchEventPlanPartlyProcess(Cs, user));
            Assert.Equal("8", KindOf(StoredPlan("PARTLY_PROCESS", user), "102"));
            Assert.Equal("7", KindOf(StoredPlan("PARTLY_PROCESS", user), "103"));
            // The time job turns the matched kind 7 event 103 into 9.
            Assert.Equal(0, ReadBD.PaintMatchEventTimePlanPartlyProcess(Cs, user));
            Assert.Equal("9", KindOf(StoredPlan("PARTLY_PROCESS", user), "103"));

            // The same plan is now stored under code 1 for the whole-process variant.
            ClWriteRootClass.WritePlanProcess(Cs, 1, LayerPlan);
            // Only the time job runs here, so 103 becomes 9 and 102 keeps kind 6.
            Assert.Equal(0, ReadBD.PaintMatchEventTimePlanProcess(Cs));
            Assert.Equal("9", KindOf(StoredPlan("PROCESS", 1), "103"));
            Assert.Equal("6", KindOf(StoredPlan("PROCESS", 1), "102"));
            // the incidence string of the same plan: its inputs, then its outputs, layer by layer
            Assert.Equal("&p11:e102&p11:e103&e104:p12&e105:p12&p12:e106", ReadBD.MAKING_STRING_JOIN(Cs));
        }

        [Fact]
        public void EventNumbersOfGraphModelAreUnified()
        {
            // The two events named Пуск carry different nums, 1 and 7.
            ClWriteRootClass.WritePlanGraphModel(Cs, 1,
                "<vroot><layer><event Name='Пуск' num='1'/><event Name='Стоп' num='2'/></layer><layer><event Name='Пуск' num='7'/></layer></vroot>");
            // The job gives each event the num of the first event with its name, so the second
            // Пуск gets 1 and Стоп keeps 2.
            Assert.Equal(0, ReadBD.СorrectEventPlanGraph(Cs));
            Assert.Equal(new[] { "1", "2", "1" },
                XElement.Parse(StoredPlan("GRAPH_MODEL", 1)).Descendants("event").Select(e => (string)e.Attribute("num")));
        }

        [Fact]
        public void PathToNodeOfInputGraphIsListed()
        {
            // The root "Входы" has id 0, and nodes 5, 6 and 7 are nested inside it.
            ClWriteRootClass.WriteGraphInput(Cs, 1, "<vroot id='0' Name='Входы'><vroot id='5' Name='Цех'>" +
                "<vroot id='6' Name='Участок'><vroot id='7' Name='Станок'/></vroot></vroot></vroot>");
            // The path runs from the node just under the root down to the requested node, names
            // joined by '/'; the root's name is left out.
            Assert.Equal("Цех/Участок/Станок", ReadBD.LIST_PARENT_NODE_FROM_GRAPH(Cs, "7"));
            // A node directly under the root gives just its own name.
            Assert.Equal("Цех", ReadBD.LIST_PARENT_NODE_FROM_GRAPH(Cs, "5"));
        }

        [Fact]
        public void BlocksAreFoundByPartOfTheirName()
        {
            // This tag has no space, so it fits inside a word of the block names and of the search
            // text.
            string tag = NewId().ToString();
            long bp = NewProc("Механообработка", NewPost("Фрезеровщик"));
            long body = AddBo(bp, 1, "Фрезеровка" + tag + " корпуса"), cover = AddBo(bp, 1, "фрезеровка" + tag + " крышки");
            // The search text drops the first letter, so it matches both "Фрезеровка" and
            // "фрезеровка". Each hit reads "name:kind:process name", and hits are joined by '$'.
            Assert.Equal("Фрезеровка" + tag + " корпуса:1:Механообработка$фрезеровка" + tag + " крышки:1:Механообработка",
                ReadBD.StringListOperation(Cs, "резеровка" + tag));
            // When nothing matches, the result is the empty string.
            Assert.Equal("", ReadBD.StringListOperation(Cs, "нет такого " + tag));
        }

        [Fact]
        public void GraphIsDrawnAsStringsFromPlanXml()
        {
            // Nodes read "e<kind>:<h_kod>_<id>:<Name>" for events and "p<id>:<Name>:<Role>:<type>"
            // for procs, joined by '#'. After '%' come the "from:to" edges, joined by '&'. Output
            // 102 and input 103 share the name Принято and h_kod 2.
            string plan = "<vroot><layer id='1'><proc id='11' Name='Приём' Role='Секретарь' type='1'/>" +
                "<event type='in' idp='11' Name='Заявка' id='101' kind='4' h_kod='1'/>" +
                "<event type='out' idp='11' Name='Принято' id='102' kind='7' h_kod='2'/></layer>" +
                "<layer id='2'><proc id='12' Name='Проверка' Role='Инженер' type='0'/>" +
                "<event type='in' idp='12' Name='Принято' id='103' kind='5' h_kod='2'/>" +
                "<event type='out' idp='12' Name='Готово' id='104' kind='6' h_kod='3'/></layer></vroot>";
            // the event that joins the layers is drawn once, as a joint (e9999)
            Assert.Equal("e4:1_101:Заявка#p11:Приём:Секретарь:1#e9999:2_103:Принято#p12:Проверка:Инженер:0#e6:3_104:Готово" +
                "%e1_101:p0_11&p0_11:e2_102&e2_103:p0_12&p0_12:e3_104", CONNECT_GRAF.MAKING_STRING_CONNECT_GRAF(Cs, plan));
            // The NEW variant returns only the edges. It writes the type 1 proc as p1_11 where the
            // other variant writes p0_11.
            Assert.Equal("e1_101:p1_11&p1_11:e2_102&e2_103:p0_12&p0_12:e3_104", CONNECT_GRAF.MAKING_STRING_CONNECT_GRAF_NEW(Cs, plan));

            // an output event (kind 6) whose event some process waits for: a joint with a delay (its attributes) or without
            string tag = " " + NewId();
            long bp = NewProc("Сортировка", NewPost("Сортировщик"));
            long delayed = AddBo(bp, 6, "Сдано" + tag), plain = AddBo(bp, 6, "Возврат" + tag);
            // Only delayed gets output attributes, with delays Min(5) and Min(15); plain gets
            // none.
            Assert.Equal(0, Cl_OBMEN_DAY.UPDATE_TATTRIB_EVENT_OUTPUT_DAY(Cs, new CL_ATTR_EVENT_OUTPUT { propID_BO = delayed,
                propNAME_BO = "Сдано" + tag, propSHORT_NAME_BO = "С", propKOD_BO = "6", propNUMBER_OPERATION = 1, propDESCRIPTION = "-",
                propDELAY_MIN = Min(5), propDELAY_MAX = Min(15) }));
            // Each output event here shares its name and h_kod with an input event of the same
            // layer: Сдано with 202, Возврат with 201.
            string joined = "<vroot><layer id='1'><proc id='21' Name='Сортировка' Role='Сортировщик' type='0'/>" +
                "<event type='in' idp='21' Name='Возврат' id='201' kind='4' h_kod='7'/>" +
                "<event type='in' idp='21' Name='Сдано' id='202' kind='4' h_kod='8'/>" +
                "<event type='out' idp='21' Name='Сдано' id='" + delayed + "' kind='6' h_kod='8'/>" +
                "<event type='out' idp='21' Name='Возврат' id='" + plain + "' kind='6' h_kod='7'/></layer></vroot>";
            // The event with attributes becomes joint e9999, the one without becomes e8888. The
            // input events are not drawn as nodes, so the node part opens with an empty item
            // before "#p21".
            Assert.Equal("#p21:Сортировка:Сортировщик:0#e9999:8_" + delayed + ":Сдано&e8888:7_" + plain + ":Возврат" +
                "%e7_201:p0_21&e8_202:p0_21&p0_21:e8_" + delayed + "&p0_21:e7_" + plain, CONNECT_GRAF.MAKING_STRING_CONNECT_GRAF(Cs, joined));

            // a layer without output events: its row stays empty
            Assert.Equal(new[] { "e4:9_301:Сдано", "" }, XElement.Parse(Cl_GENERATE_GRAF.CLEAN_NODE_GRAF("<vroot><layer id='1'><row sort='input_event'>" +
                "e4:9_301:Сдано</row><row sort='output_event'></row></layer></vroot>")).Descendants("row").Select(r => r.Value));
        }

        [Fact]
        public void ProcedureDrawnInEditorIsSavedUpdatedAndPrunedOfBlocks()
        {
            // the editor's blocks "kind>NAMEid<id>l<left>t<top>s_y<sign>"; the procedure becomes the session's current one
            // of the editor's fixed login "555" (a user written by MelvaLix's own job)
            if (ReadBD.GET_ID_USER_BY_LOGIN(Cs, "555") == 0)
                MelvaLix.Cl_RELATE_LOG_USER.Insert_LOG_USER(Cs, (ulong)NewId(), "555", "555", 2, DateTime.Today.AddYears(1));
            // The tag keeps this start event's name apart from same-named events of other
            // processes.
            string tag = " " + NewId();
            // Every id here comes from NewId; PROC_INSERT_BO creates the process under bp itself.
            long post = NewPost("Конструктор"), bp = NewId(), start = NewId(), work = NewId(), check = NewId(), fin = NewId();
            // B renders one editor block; for example, B(4, "Заказ", 7, "l10t20s_y0") gives
            // "4>Заказid7l10t20s_y0". Blocks are joined by '*'.
            Func<int, string, long, string, string> B = (kind, name, id, place) => kind + ">" + name + "id" + id + place;
            // The process name goes in with spaces around it and is read back trimmed, as
            // "Чертёж".
            Assert.Equal(0, ObmenBD.PROC_INSERT_BO(Cs, bp, " Чертёж ", B(4, "Заказ" + tag, start, "l10t20s_y0") + "*" +
                B(1, "Черчение", work, "l110.4t20s_y1") + "*" + B(2, "Проверка", check, "l210t20s_y0"), post));
            Assert.Equal("Конструктор#Чертёж", ReadBD.GetInformProcedure(Cs, bp));
            // The operation's left of 110.4 reads back as 111; the integer coordinates come back
            // unchanged.
            Assert.Equal(start + ":Заказ" + tag + ":4:10:20:0#" + work + ":Черчение:1:111:20:1#" + check + ":Проверка:2:210:20:0",
                ReadBD.GetDataProcedure(Cs, bp));
            // After the insert, the current procedure of login "555" is bp.
            Assert.Equal(bp, Cl_CommonFunc.GetCurrentProcedure(Cs, "555"));

            // the blocks that the editor did not send back are the inactive ones, with their kinds
            WriteBD.TRUNCATE_TOPERATION_RECEIVE(Cs);
            WriteBD.INSERT_BO_TO_OPERATION_RECEIV(Cs, work, bp);
            // Every other block of bp comes back as inactive, with its id and kind: start with 4
            // and check with 2.
            Assert.Equal(new[] { start + ":4", check + ":2" }, ReadBD.ReadRoll_NOT_ACTIVE_BO(Cs, bp).Select(r => r.propID1 + ":" + r.propID2));

            // the decision is gone from the diagram (with its attributes), the operation moved, a finish event added
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_IF(Cs, new CL_ATTR_IF { propID_BO = check, propNAME_BO = "Проверка", propSHORT_NAME_BO = "П",
                propKOD_BO = "2", propNUMBER_OPERATION = 2, propDESCRIPTION = "-", propMIN_TIME = Min(1), propMAX_TIME = Min(2), propPROBABILITY_YES = 50 }));
            // The update string leaves check out, moves work to l150t40 and adds fin, of kind 6.
            Assert.Equal(0, ObmenBD.PROC_UPDATA_BO(Cs, bp, "Чертёж", B(4, "Заказ" + tag, start, "l10t20s_y0") + "*" +
                B(1, "Черчение", work, "l150t40s_y1") + "*" + B(6, "Чертёж готов" + tag, fin, "l250t20s_y0")));
            Assert.Equal(start + ":Заказ" + tag + ":4:10:20:0#" + work + ":Черчение:1:150:40:1#" + fin + ":Чертёж готов" + tag + ":6:250:20:0",
                ReadBD.GetDataProcedure(Cs, bp));
            // For the removed block, TAKE_ATTRIB_IF returns an object whose name is null, not a
            // null object.
            Assert.Null(ReadBD.TAKE_ATTRIB_IF(Cs, check).propNAME_BO);

            // a block that the editor's string does not describe
            var ex = Assert.Throws<ApplicationException>(() => ObmenBD.PROC_INSERT_BO(Cs, NewId(), "Пусто", "1>Без кода", post));
            Assert.StartsWith("PROC_INSERT_BO: 2 error", ex.Message);
        }

        [Fact]
        public void ProcedureIsDeletedWithBlocksAndAttributesByTheirKinds()
        {
            string tag = " " + NewId();
            long post = NewPost("Упаковщик");
            long bp = NewProc("Упаковка", post);
            // b[1] is the operation whose kind 1 attributes are written below.
            long[] b = Chain(bp, "Товар" + tag, "Упаковано" + tag);
            long choice = AddBo(bp, 2, "Хрупкое?");
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, new CL_ATTR_BO { propID_BO = b[1], propNAME_BO = "Работа", propSHORT_NAME_BO = "Р",
                propKOD_BO = "1", propNUMBER_OPERATION = 1, propDESCRIPTION = "-", propMIN_TIME = Min(2), propMAX_TIME = Min(4) }));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_IF(Cs, new CL_ATTR_IF { propID_BO = choice, propNAME_BO = "Хрупкое?", propSHORT_NAME_BO = "Х",
                propKOD_BO = "2", propNUMBER_OPERATION = 2, propDESCRIPTION = "-", propMIN_TIME = Min(1), propMAX_TIME = Min(2), propPROBABILITY_YES = 10 }));

            // the attributes of a kind: those of another kind stay, the block stays
            WriteBD.DeleteAttributeBO(Cs, b[1], 2);
            // Deleting for kind 2 leaves the operation's times untouched; they still read 2-4.
            Assert.Equal("2-4", ReadBD.TAKE_ATTRIB_BO_TIME(Cs, b[1], 2));
            WriteBD.DeleteAttributeBO(Cs, b[1], 1);
            // Deleting for kind 1 clears them, and the reader then gives 0-0 rather than the empty
            // string.
            Assert.Equal("0-0", ReadBD.TAKE_ATTRIB_BO_TIME(Cs, b[1], 2));
            // The block itself remains, still of kind 1.
            Assert.Equal(1, ReadBD.GET_KOD_TYPE_BO(Cs, b[1]));

            // DeleteSelectedProc removes the process and its blocks, and the IF time reader then
            // gives the empty string for choice.
            WriteBD.DeleteSelectedProc(Cs, bp);
            Assert.DoesNotContain(ReadBD.GET_LIST_BP(Cs), p => p.propIdProc == bp);
            Assert.Equal("", ReadBD.GetDataProcedure(Cs, bp));
            Assert.Equal("", ReadBD.TAKE_ATTRIB_IF_TIME(Cs, choice, 2));

            // a procedure of a sub-process: its block renamed, its attributes dropped, then the procedure deleted
            long subProc = NewId();
            // The sub-process procedure gets two operations whose attributes share the name
            // "Вязка".
            Assert.Equal(0, WriteBD.INSERT_BP_SUBPROCESS(Cs, Procedure(subProc, "Обвязка", post), NewId()));
            long tie = AddBo(subProc, 1, "Вязка"), knot = AddBo(subProc, 1, "Узел");
            foreach (long op in new[] { tie, knot })
                Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, new CL_ATTR_BO { propID_BO = op, propNAME_BO = "Вязка", propSHORT_NAME_BO = "В",
                    propKOD_BO = "1", propNUMBER_OPERATION = 1, propDESCRIPTION = "-", propMIN_TIME = Min(3), propMAX_TIME = Min(5) }));
            // For a block that has attributes, the job returns 0 and the attribute name becomes
            // the new text.
            Assert.Equal(0, WriteBD.RewriteAttrOperationSubprocess(Cs, tie, "Вязка лентой"));
            Assert.Equal("Вязка лентой", ReadBD.TAKE_ATTRIB_BO(Cs, tie).propNAME_BO);
            // For a block id without attributes, the job returns 1.
            Assert.Equal(1, WriteBD.RewriteAttrOperationSubprocess(Cs, NewId(), "Нет"));
            // The sub-process variant clears knot's kind 1 attributes, as DeleteAttributeBO does
            // for a main process.
            WriteBD.DeleteAttributeBO_SUBPROCESS(Cs, knot, 1);
            Assert.Equal("0-0", ReadBD.TAKE_ATTRIB_BO_TIME(Cs, knot, 2));
            // Deleting the sub-process procedure removes its blocks and the attributes still on
            // tie.
            WriteBD.DeleteSelectedProcSubprocess(Cs, subProc);
            Assert.Empty(new Cl_RollBO(Cs).ReadRollBO_SUBPROCESS(subProc));
            Assert.Null(ReadBD.TAKE_ATTRIB_BO(Cs, tie).propNAME_BO);
        }

        [Fact]
        public void OperationAndProcedureAreDeleted()
        {
            long post = NewPost("Фасовщик");
            long bp = NewProc("Фасовка", post);
            long[] b = Chain(bp, "Сырьё " + bp, "Пачка " + bp);
            // This adds a resource row to the operation, so its removal along with the operation
            // can be checked.
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, bp, b[1], "Весы", "шт", 1, 1, 0));

            // Both connectors of the chain touch b[1], and once it is removed no connector of bp
            // remains; its resource list is empty too.
            WriteBD.DELETE_OPERATION_FROM_TOPERATION(Cs, b[1]);
            Assert.Equal(new[] { b[0], b[2] }, CLASS_MISC_FUNC.ReadRollBO_AUX(Cs, bp).Select(o => o.propID_BO));
            Assert.Equal("", ReadBD.GetDataConnection(Cs, bp));
            Assert.Equal("", Cl_OBJECT_OPERATION.StringListRESOURCE_OPERATION(Cs, b[1].ToString()));

            // a procedure whose blocks are gone is deleted; its sub-process variant leaves a main process alone
            WriteBD.DELETE_OPERATION_FROM_TOPERATION(Cs, b[0]);
            // Once this last block goes, bp has no blocks left.
            WriteBD.DELETE_OPERATION_FROM_TOPERATION(Cs, b[2]);
            // The sub-process delete leaves a main process in GET_LIST_BP, even with no blocks
            // left.
            WriteBD.DeleteSelectedProcSubprocess(Cs, bp);
            Assert.Contains(ReadBD.GET_LIST_BP(Cs), p => p.propIdProc == bp);
            // The main-process delete removes it from the list.
            WriteBD.DeleteSelectedProc(Cs, bp);
            Assert.DoesNotContain(ReadBD.GET_LIST_BP(Cs), p => p.propIdProc == bp);

            long subProc = NewId(), sub = NewId();
            Assert.Equal(0, WriteBD.INSERT_BP_SUBPROCESS(Cs, Procedure(subProc, "Упаковка", post), sub));
            WriteBD.DeleteSelectedProcSubprocess(Cs, subProc);
            // After the delete, the same id can be written again with code 0 instead of the
            // duplicate code 1.
            Assert.Equal(0, WriteBD.INSERT_BP_SUBPROCESS(Cs, Procedure(subProc, "Упаковка", post), sub));
        }

        [Fact]
        public void JournalRecordIsWritten()
        {
            string record = "Пересчитан план " + NewId();
            // The result of INSERT_JOURNAL is not checked, so the row is counted directly.
            WriteBD.INSERT_JOURNAL(Cs, record);
            // The record text carries an id, so exactly one matching row is expected.
            Assert.Equal(1L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM T_JOURNAL WHERE RECORD = @r", "@r", record)));
        }

        [Fact]
        public void StatesOfPostsAreAddedRenamedAndDeleted()
        {
            long id = NewId();
            // The codes are 0 for a new state, 1 for the same id again and 3 for a blank name.
            Assert.Equal(0, WriteBD.INSERT_STATE(Cs, id, "Вакантна"));
            Assert.Equal(1, WriteBD.INSERT_STATE(Cs, id, "Вакантна"));
            Assert.Equal(3, WriteBD.INSERT_STATE(Cs, NewId(), " "));
            // UPDATE_STATE returns 0 and renames the state; it returns 2 for an unknown id.
            Assert.Equal(0, WriteBD.UPDATE_STATE(Cs, id, "Занята"));
            Assert.Equal("Занята", Db.Scalar("SELECT NAME_STATE FROM T_STATE WHERE ID_STATE = @id", "@id", id));
            Assert.Equal(2, WriteBD.UPDATE_STATE(Cs, NewId(), "Нет такой"));
            // DELETE_STATE returns 0, then 2 once the row is gone.
            Assert.Equal(0, WriteBD.DELETE_STATE(Cs, id));
            Assert.Equal(2, WriteBD.DELETE_STATE(Cs, id));
        }

        private static long Count(string table, string key, long id)
        {
            // The table and column names are joined into the SQL text; only the id is sent as a
            // parameter.
            return Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + key + " = @id", "@id", id));
        }

        [Fact]
        public void StaffAndUsersAreAdministered()
        {
            long order = NewId(), dismissal = NewId(), department = NewId(), employee = NewId(), user = NewId();
            // The order id becomes the employee's base document below.
            Assert.Equal(0, WriteBD.INSERT_ORDER(Cs, new CL_ORDER { propID_ORDER = order, propNUMBER_ORDER = "1", propNAME_ORDER = "Приём",
                propFULL_NAME_ORDER = "Приказ о приёме", propDESCRIPT_ORDER = "-", propDATE_ORDER = DateTime.Today, propDATE_CREATE = DateTime.Now }));
            Assert.Equal(0, WriteBD.INSERT_DEPARTMENT(Cs, new CL_DEPARTMENT { propID_DEPARTMENT = department, propLNAME = "Отдел кадров",
                propSHORT_NAME = "ОК", propKOD_DEPARTMENT = "01", propDESCRIPT = "-", propDATE_CREATE = DateTime.Now }));
            long post = NewPost("Кадровик");
            Assert.Equal(0, WriteBD.INSERT_EMPLOYEE(Cs, new CL_EMPLOYEE { propID_EMPLOYEE = employee, propFK_ID_POST = post,
                propFK_ID_PERSON = NewId(), propFK_ID_DOC_BASE = order, propDATE_CREATE = DateTime.Now }));

            // Both ids go in as strings. The dismissal id lands in FK_ID_DOC_BASE_MISS, while
            // FK_ID_DOC_BASE keeps the order.
            Assert.Equal(0, WriteBD.DISMISS_EMPLOYEE(Cs, employee.ToString(), dismissal.ToString()));
            Assert.Equal(dismissal, Convert.ToInt64(Db.Scalar("SELECT FK_ID_DOC_BASE_MISS FROM T_EMPLOYEE WHERE ID_EMPLOYEE = @id", "@id", employee)));
            Assert.Equal(order, Convert.ToInt64(Db.Scalar("SELECT FK_ID_DOC_BASE FROM T_EMPLOYEE WHERE ID_EMPLOYEE = @id", "@id", employee)));
            long unknown = NewId();
            // An unknown employee raises ApplicationException, and its message names the id.
            var ex = Assert.Throws<ApplicationException>(() => WriteBD.DISMISS_EMPLOYEE(Cs, unknown.ToString(), order.ToString()));
            Assert.StartsWith("valtavanSP_DISMISS_EMPLOYEE error. Сотрудника с кодом " + unknown + " нет", ex.Message);

            // The three deletes return nothing here, so the rows are counted directly and the sum
            // must be 0.
            WriteBD.DELETE_UNIT_FROM_BD(Cs, department);
            WriteBD.DELETE_POST_FROM_BD(Cs, post);
            WriteBD.DELETE_ORDER_FROM_BD(Cs, order);
            Assert.Equal(0L, Count("T_DEPARTMENT", "ID_DEPARTMENT", department) + Count("T_POST", "ID_POST", post) + Count("T_ORDER", "ID_ORDER", order));

            // The user is written by MelvaLix's own job, with a login built from the user's id.
            MelvaLix.Cl_RELATE_LOG_USER.Insert_LOG_USER(Cs, (ulong)user, "kadry" + user, "секрет", 1, DateTime.Today.AddYears(1));
            // Blocking returns 0 and replaces the stored password with "блок"; it returns 1 for an
            // unknown user.
            Assert.Equal(0, WriteBD.BLOCKING_USER_FROM_BD(Cs, user));
            Assert.Equal("блок", Db.Scalar("SELECT PASSWORD_USER FROM T_USER WHERE ID_USER = @id", "@id", user));
            Assert.Equal(1, WriteBD.BLOCKING_USER_FROM_BD(Cs, NewId()));

            // After deletion the login maps to id 0, and a second delete throws with a message
            // naming the user id.
            WriteBD.DELETE_USER_FROM_BD(Cs, user);
            Assert.Equal(0L, ReadBD.GET_ID_USER_BY_LOGIN(Cs, "kadry" + user));
            Assert.Contains("Пользователя с кодом " + user + " нет",
                Assert.Throws<ApplicationException>(() => WriteBD.DELETE_USER_FROM_BD(Cs, user)).Message);
        }

        [Fact]
        public void FirmsAndReportTemplatesFillComboBoxes()
        {
            // The firm id is taken from NewId and cast to int.
            int firm = (int)NewId();
            // no job of the libraries writes firms
            Db.Scalar("INSERT INTO T_FIRM (ID_FIRM, NAME_FIRM) VALUES (@id, @name)", "@id", firm, "@name", "Вектор");
            // The list opens with the "Все фирмы" row, followed by the firms.
            List<Cl_Name_Id> firms = ReadBD.ReadRollFirmForCombobox(Cs);
            Assert.Equal("Все фирмы", firms[0].propNameObj);
            Assert.Contains(firms, f => f.propIdObj == firm && f.propNameObj == "Вектор");

            // a site's folder with the shipped list of templates in its ReportPatterns folder
            string site = Path.Combine(Path.GetTempPath(), "site" + NewId()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(site + "ReportPatterns");
            // Only Patterns.xml is copied into the site's ReportPatterns folder.
            File.Copy(Path.Combine(Shipped("ReportPatterns"), "Patterns.xml"), Path.Combine(site, "ReportPatterns", "Patterns.xml"));
            // The list opens with "Выбор отчета" under id 0, followed by the template "Описание
            // процедуры" under id 1.
            Assert.Equal(new[] { "Выбор отчета:0", "Описание процедуры:1" },
                ReadBD.ReadRollReportForCombobox(Cs, site, "0").Select(r => r.propNameObj + ":" + r.propIdObj));
            // The temporary site folder is removed together with its contents.
            Directory.Delete(site, true);
        }
    }
}

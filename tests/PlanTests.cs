using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GaldaZa;
using Xunit;
using WebTreeNode = System.Web.UI.WebControls.TreeNode;
using WebTreeView = System.Web.UI.WebControls.TreeView;
using static Tests.Make;

namespace Tests
{
    // GaldaZa process plans and graphs: the plans built from the processes' start and finish events, stored, recoloured
    // and turned into layer and drawing strings; the model's plan and work centres; the input graph; event names.
    // The plan builders read every process of the database: each test's events have names of their own.
    public class PlanTests
    {
        private static readonly string Cs = Db.ConnectionString;

        // Two processes of their posts: A starts on S and finishes with M, B starts on M and finishes with F
        private class Chain
        {
            public long PostA, A, B, S, MA, MB, F;
            public string Tag, NameS, NameM, NameF;
        }

        /// <summary>
        /// A post id of 0 makes a new post for that process. Passing the same post twice puts both
        /// processes on one post, as the partial plan test does.
        /// </summary>
        private static Chain NewChain(long postA = 0, long postB = 0)
        {
            // The builders read every process in the database, so the event names carry a fresh
            // id. Otherwise a start event of another test with the same name would pull its
            // process into this plan.
            string tag = " " + NewId();
            var c = new Chain { Tag = tag, NameS = "Заказ" + tag, NameM = "Собрано" + tag, NameF = "Отгружено" + tag };
            c.PostA = postA != 0 ? postA : NewPost("Сборщик");
            c.A = NewProc("Сборка", c.PostA);
            c.B = NewProc("Отгрузка", postB != 0 ? postB : NewPost("Кладовщик"));
            // The kinds as the plans show them: 4 is a start (in) event, 1 an operation and 6 a
            // finish (out) event.
            c.S = AddBo(c.A, 4, c.NameS);
            long work = AddBo(c.A, 1, "Собрать");
            c.MA = AddBo(c.A, 6, c.NameM);
            Connect(c.A, c.S, work);
            Connect(c.A, work, c.MA);
            // B's start event has the same name as A's finish event M. That match by name is what
            // puts B in the layer after A.
            c.MB = AddBo(c.B, 4, c.NameM);
            c.F = AddBo(c.B, 6, c.NameF);
            Connect(c.B, c.MB, c.F);
            return c;
        }

        // the events of a plan's layers as "layer:type:Name:kind" and its processes as "layer:Name:Role"
        private static string[] Events(XElement plan)
        {
            // The strings keep document order, so the asserts also check the order of the layers
            // and of the events inside each layer.
            return plan.Elements("layer").SelectMany(l => l.Elements("event").Select(e => (string)l.Attribute("id") + ":" +
                (string)e.Attribute("type") + ":" + (string)e.Attribute("Name") + ":" + (string)e.Attribute("kind"))).ToArray();
        }

        private static string[] Procs(XElement plan)
        {
            return plan.Elements("layer").SelectMany(l => l.Elements("proc").Select(p => (string)l.Attribute("id") + ":" +
                (string)p.Attribute("Name") + ":" + (string)p.Attribute("Role"))).ToArray();
        }

        [Fact]
        public void GlobalPlanIsBuiltFromEventSavedAndRecoloured()
        {
            Chain c = NewChain();
            // A's timed finish event Q starts B too (timed start): both pairs of adjacent layers are matched
            string nameQ = "Срок" + c.Tag;
            AddBo(c.A, 7, nameQ);
            AddBo(c.B, 5, nameQ);
            // Starts from an empty stored plan under code 1, the code the plan jobs read and
            // write.
            ClWriteRootClass.WritePlanProcess(Cs, 1, "<root />");

            // The build starts from the name of the start event, not from a process id. It returns
            // 0 on success.
            Assert.Equal(0L, WriteBD.BUILD_PROCESS_BY_EVENT(Cs, 0, 0, c.NameS));

            XElement plan = XElement.Parse(ReadBD.READ_PLAN_PROCESS(Cs));
            Assert.Equal("root", plan.Name.LocalName);
            Assert.Equal(new[] { "1:Сборка:Сборщик", "2:Отгрузка:Кладовщик" }, Procs(plan));
            // M and Q that end A in layer 1 and start B in layer 2 are marked 8 and 9; the last finish event keeps its kind
            Assert.Equal(new[] { "1:in:" + c.NameS + ":4", "1:out:" + c.NameM + ":8", "1:out:" + nameQ + ":9",
                "2:in:" + c.NameM + ":4", "2:in:" + nameQ + ":5", "2:out:" + c.NameF + ":6" }, Events(plan));
            // idp ties each event to its process: the first three events are A's in layer 1, the
            // last three are B's in layer 2.
            Assert.Equal(new[] { c.A, c.A, c.A, c.B, c.B, c.B }, plan.Descendants("event").Select(e => (long)e.Attribute("idp")));
            // each event of the plan has an identifier of its own
            Assert.Equal(6, plan.Descendants("event").Select(e => (long)e.Attribute("id")).Distinct().Count());

            // an event that starts no process gives a plan without processes
            Assert.Equal(0L, WriteBD.BUILD_PROCESS_BY_EVENT(Cs, 0, 0, "Нет такого" + c.Tag));
            // READ_PLAN_PROCESS reads what the last build stored, so this second build has
            // replaced the first plan.
            Assert.Empty(XElement.Parse(ReadBD.READ_PLAN_PROCESS(Cs)).Descendants("proc"));
        }

        [Fact]
        public void PartialPlanOfUserIsBuiltFromProcessesOfSelectedUnits()
        {
            long unit = NewId(), user = NewId(), post = NewPost("Мастер");
            // The tree runs org > unit > post. The post's vroot carries the id of the post that
            // owns both processes, which links the user's unit to them.
            ClWriteRootClass.WritePlanOrg(Cs, 1, new XElement("vroot", new XAttribute("id", NewId()), new XAttribute("Name", "Завод"),
                new XAttribute("type", "org"), new XElement("vroot", new XAttribute("id", unit), new XAttribute("Name", "Цех"),
                    new XAttribute("type", "unit"), new XElement("vroot", new XAttribute("id", post), new XAttribute("Name", "Мастер"),
                        new XAttribute("type", "post")))).ToString());
            // both processes belong to the post of the user's unit; a third one of another post starts on M too
            Chain c = NewChain(post, post);
            // This third process starts on M, but its post is under no unit of the user. It stays
            // out, so the plan holds two processes, not three.
            long other = NewProc("Учёт", NewPost("Бухгалтер"));
            AddBo(other, 4, c.NameM);
            Assert.Equal(0, WriteBD.INSERT_USER_UNIT_TO_TSELECT_UNIT(Cs, user, unit));

            Assert.Equal(0L, WriteBD.BUILD_PARTLY_PROCESS_BY_EVENT(Cs, 0, 0, c.NameS, user));

            // The partial plan is stored under the user's id, and its root is vroot rather than
            // root.
            XElement plan = XElement.Parse(StoredPlan("PARTLY_PROCESS", user));
            Assert.Equal("vroot", plan.Name.LocalName);
            Assert.Equal(new[] { "1:Сборка:Мастер", "2:Отгрузка:Мастер" }, Procs(plan));
            Assert.Equal(new[] { "1:in:" + c.NameS + ":4", "1:out:" + c.NameM + ":8", "2:in:" + c.NameM + ":4",
                "2:out:" + c.NameF + ":6" }, Events(plan));
        }

        [Fact]
        public void StoredPlansAreWrittenAsLayerStrings()
        {
            ClWriteRootClass.WritePlanProcess(Cs, 1,
                "<root><layer id='1'><proc id='11' Name='P1' Role='R1'/><proc id='12' Name='P2' Role='R2'/>" +
                "<event Name='S' idp='11' id='101' type='in' kind='4'/><event Name='S' idp='12' id='102' type='in' kind='4'/>" +
                "<event Name='M' idp='11' id='103' type='out' kind='8'/><event Name='N' idp='12' id='104' type='out' kind='6'/></layer>" +
                "<layer id='2'><proc id='13' Name='P3' Role='R3'/><event Name='M' idp='13' id='105' type='in' kind='4'/>" +
                "<event Name='T' idp='13' id='106' type='in' kind='5'/><event Name='F' idp='13' id='107' type='out' kind='6'/></layer></root>");
            // S of both processes is drawn once; M of layer 2 is the out-event M of layer 1
            Assert.Equal("e4:101:S#p11:P1:R1&p12:P2:R2#e8:103:M&e6:104:N&e5:106:T#p13:P3:R3#e6:107:F" +
                "%e101:p11&e101:p12&p11:e103&p12:e104&e103:p13&e106:p13&p13:e107", ReadBD.MAKING_STRING_LAYER_PROC_EVENT(Cs));

            long user = NewId();
            // a user without a plan gets an empty string
            Assert.Equal("", ReadBD.MAKING_STRING_LAYER_PARTLY_PROC_EVENT(Cs, user));
            ClWriteRootClass.WritePlanPartlyProcess(Cs, user,
                "<vroot><layer id='1'><proc id='21' Name='Q1' Role='R'/><event Name='A' idp='21' id='201' type='in' kind='4'/>" +
                "<event Name='B' idp='21' id='202' type='out' kind='6'/></layer><layer id='2'><proc id='22' Name='Q2' Role='R'/>" +
                "<event Name='B' idp='22' id='203' type='in' kind='4'/><event Name='C' idp='22' id='204' type='out' kind='6'/></layer></vroot>");
            // a layer whose every input is an output of the layer before starts straight with "#"
            Assert.Equal("e4:201:A#p21:Q1:R#e6:202:B#p22:Q2:R#e6:204:C%e201:p21&p21:e202&e202:p22&p22:e204",
                ReadBD.MAKING_STRING_LAYER_PARTLY_PROC_EVENT(Cs, user));
        }

        /// <summary>
        /// Layer 1 takes timed inputs T and U and plain inputs S and X, and puts out K (6) and
        /// timed U (7). Layer 2 takes K and puts out timed T and plain S. Kinds lists them in this
        /// order.
        /// </summary>
        private const string PaintPlan =
            "<vroot><layer id='1'><proc id='1' Name='P' Role='R'/>" +
            "<event Name='T' idp='1' id='1' type='in' kind='5'/><event Name='U' idp='1' id='2' type='in' kind='5'/>" +
            "<event Name='S' idp='1' id='3' type='in' kind='4'/><event Name='X' idp='1' id='4' type='in' kind='4'/>" +
            "<event Name='K' idp='1' id='5' type='out' kind='6'/><event Name='U' idp='1' id='6' type='out' kind='7'/></layer>" +
            "<layer id='2'><proc id='2' Name='Q' Role='R'/><event Name='K' idp='2' id='7' type='in' kind='4'/>" +
            "<event Name='T' idp='2' id='8' type='out' kind='7'/><event Name='S' idp='2' id='9' type='out' kind='6'/></layer></vroot>";

        private static string Kinds(string xml)
        {
            return string.Join(" ", XElement.Parse(xml).Descendants("event").Select(e => (string)e.Attribute("kind")));
        }

        [Fact]
        public void StoredPlansAreRecolouredAndSaved()
        {
            ClWriteRootClass.WritePlanProcess(Cs, 1, PaintPlan);
            Assert.Equal(0, ReadBD.PaintMatchEventPlanProcess(Cs));
            // K that ends layer 1 and starts layer 2 becomes 8
            Assert.Equal("5 5 4 4 8 7 4 7 6", Kinds(ReadBD.READ_PLAN_PROCESS(Cs)));
            // The order of the steps matters. Once K is 8 it is not paired here, while in the
            // user's plan below, where no match step ran, K is still 6 and 4 and becomes pair 22.
            Assert.Equal(0, ReadBD.PaintPairTimePlanProcess(Cs));
            // the timed pairs T and U get 10 and 11, the pair S gets 20; X and K have no pair left
            Assert.Equal("10 11 20 4 8 11 4 10 20", Kinds(ReadBD.READ_PLAN_PROCESS(Cs)));

            long user = NewId();
            // The same plan is stored for a user, and only the pair step runs on it.
            ClWriteRootClass.WritePlanPartlyProcess(Cs, user, PaintPlan);
            Assert.Equal(0, ReadBD.PaintPairTimePlanPartlyProcess(Cs, user));
            // unmatched before, K is a pair here too (22)
            Assert.Equal("10 11 20 4 22 11 22 10 20", Kinds(StoredPlan("PARTLY_PROCESS", user)));
            // a user without a plan: nothing is written, and the step that failed comes back
            long none = NewId();
            Assert.Equal(5, ReadBD.PaintPairTimePlanPartlyProcess(Cs, none));
            Assert.Null(StoredPlan("PARTLY_PROCESS", none));
        }

        [Fact]
        public void PlanXmlStringIsRecoloured()
        {
            // The string variant returns the recoloured XML instead of storing it. It gives the
            // same kinds as the stored plan's match step.
            Assert.Equal("5 5 4 4 8 7 4 7 6", Kinds(ReadBD.ChangeMatchEventPlanProcess(PaintPlan)));
            // by hash code: an event that is an input first and an output later gets a colour from 20
            string model = "<vroot><layer id='1'><event h_kod='1' type='in' kind='4'/><event h_kod='2' type='out' kind='6'/></layer>" +
                "<layer id='2'><event h_kod='2' type='in' kind='4'/><event h_kod='1' type='out' kind='6'/>" +
                "<event h_kod='3' type='in' kind='5'/></layer><layer id='3'><event h_kod='3' type='out' kind='7'/></layer></vroot>";
            // Worked out: h_kod 1 is an input in layer 1 and an output in layer 2, so both get 20.
            // h_kod 3 is an input in layer 2 and an output in layer 3, so both get 21. h_kod 2
            // goes out first and in later, and keeps 6 and 4.
            Assert.Equal("20 6 4 20 21 21", Kinds(ReadBD.PaintPairEventPlanProcessDynamic(model)));
            // an event without its hash code: the error code comes back
            Assert.Equal("Err Kod=2", ReadBD.PaintPairEventPlanProcessDynamic("<vroot><layer id='1'><event type='in'/></layer></vroot>"));
            // A plan whose layers have no id or the id 'x' comes back with the same error string.
            Assert.Equal("Err Kod=2", ReadBD.ChangeMatchEventPlanProcess("<vroot><layer/><layer id='x'/></vroot>"));
        }

        [Fact]
        public void EventNamesAreReadByIdForProcessAndSubprocess()
        {
            Chain c = NewChain();
            Assert.Equal(c.NameM, CL_GRAPH_PROC.GetNameEvent(Cs, c.A, c.MA));
            Assert.Equal(c.NameF, CL_GRAPH_PROC.GetNameEventByIdEvent(Cs, c.F));

            long sub = NewId(), subProc = NewId();
            // subProc becomes the procedure of sub-process sub. Its events are found by the
            // sub-process reader and by the id-only reader, not by GetNameEvent.
            Assert.Equal(0, WriteBD.INSERT_BP_SUBPROCESS(Cs, Procedure(subProc, "Проверка", c.PostA), sub));
            long subEvent = AddBo(subProc, 11, "Вход в проверку" + c.Tag);
            Assert.Equal("Вход в проверку" + c.Tag, CL_GRAPH_PROC.GetNameEventSubprocess(Cs, subProc, subEvent));
            Assert.Equal("Вход в проверку" + c.Tag, CL_GRAPH_PROC.GetNameEventByIdEvent(Cs, subEvent));

            // an event of another process, a sub-process's event asked as one of the main plan and the reverse are refused
            var e = Assert.Throws<ApplicationException>(() => CL_GRAPH_PROC.GetNameEvent(Cs, c.B, c.MA));
            Assert.StartsWith("GetNameEvent error.", e.Message);
            Assert.Throws<ApplicationException>(() => CL_GRAPH_PROC.GetNameEvent(Cs, subProc, subEvent));
            Assert.Throws<ApplicationException>(() => CL_GRAPH_PROC.GetNameEventSubprocess(Cs, c.A, c.MA));
            Assert.Throws<ApplicationException>(() => CL_GRAPH_PROC.GetNameEventByIdEvent(Cs, NewId()));
        }

        [Fact]
        public void ModelPlanIsBuiltFromInputEventAndItsWorkCentresSaved()
        {
            Chain c = NewChain();
            // The model build takes the ids of a process and its start event, where
            // BUILD_PROCESS_BY_EVENT takes the event's name.
            Assert.Equal(0L, CL_GRAPH_PROC.BUILD_PROCESS_BY_EVENT_FOR_MODEL(Cs, c.A, c.S));

            XElement plan = XElement.Parse(ReadBD.READ_PLAN_PROCESS_MODEL(Cs));
            Assert.Equal(new[] { "1:Сборка:Сборщик", "2:Отгрузка:Кладовщик" }, Procs(plan));
            Assert.Equal(c.PostA, (long)plan.Descendants("proc").First().Attribute("idRole"));
            // the events keep the ids of their blocks; M has one hash code as output of A and as input of B
            Assert.Equal(new[] { c.S, c.MA, c.MB, c.F }, plan.Descendants("event").Select(e => (long)e.Attribute("id")));
            // Unlike the global plan, the model plan leaves M at kind 6 and does not mark it 8.
            Assert.Equal(new[] { "1:in:" + c.NameS + ":4", "1:out:" + c.NameM + ":6", "2:in:" + c.NameM + ":4",
                "2:out:" + c.NameF + ":6" }, Events(plan));
            // h_kod follows the name: S, M and F give three codes, and M's two events share one.
            string[] hash = plan.Descendants("event").Select(e => (string)e.Attribute("h_kod")).ToArray();
            Assert.Equal(hash[1], hash[2]);
            Assert.Equal(3, hash.Distinct().Count());

            // The dynamic variant returns the same XML as the stored one, without needing to read
            // it back.
            Assert.Equal(plan.ToString(), XElement.Parse(CL_GRAPH_PROC.DYNAMIC_BUILD_PROCESS_BY_EVENT_FOR_MODEL(Cs, c.A, c.S)).ToString());
            XElement fromEvent = XElement.Parse(CL_GRAPH_PROC.DYNAMIC_BUILD_PROCESS_FROM_EVENT(Cs, c.A, c.S));
            Assert.Equal(Events(plan), Events(fromEvent));
            Assert.Equal(new[] { "0", "0" }, fromEvent.Descendants("proc").Select(p => (string)p.Attribute("type")));

            Assert.Equal(0L, CL_GRAPH_PROC.MAKE_OUTPUT_INFORMATION_FOR_MODEL(Cs, plan.ToString()));
            // The work centres are stored under code 2.
            XElement centres = XElement.Parse(StoredPlan("PROCESS_MODEL", 2));
            XElement first = centres.Elements("wcenter").First();
            // idwc is the process id with "_1" appended, for example 123_1 for process 123.
            Assert.Equal(new[] { c.A + "_1", "Сборка", "Сборщик", c.PostA.ToString(), c.A.ToString() },
                new[] { "idwc", "Name", "Role", "idRole", "idp" }.Select(a => (string)first.Attribute(a)));
            Assert.Equal(c.A.ToString(), (string)first.Element("proc").Attribute("id"));
            Assert.Equal(2, centres.Elements("wcenter").Count());

            // M starts B and, last, D of layer 1: B still makes layer 2
            long d = NewProc("Контроль", c.PostA);
            // D starts on S, which puts it in layer 1 beside A. Starting on M as well does not
            // move it to layer 2.
            AddBo(d, 4, c.NameS);
            AddBo(d, 4, c.NameM);
            Assert.Equal(new[] { "1:Сборка:Сборщик", "1:Контроль:Сборщик", "2:Отгрузка:Кладовщик" },
                Procs(XElement.Parse(CL_GRAPH_PROC.DYNAMIC_BUILD_PROCESS_FROM_EVENT(Cs, c.A, c.S))));
        }

        [Fact]
        public void DrawingStringOfModelPlanMarksDelayedOutputEvents()
        {
            Chain c = NewChain();
            // the output M of A has a delay: where M starts B, it is drawn as 9999
            SimulationTests.OutputDelay(c.MA, c.NameM, 600, 1200);
            XElement plan = XElement.Parse(CL_GRAPH_PROC.DYNAMIC_BUILD_PROCESS_FROM_EVENT(Cs, c.A, c.S));
            string[] h = plan.Descendants("event").Select(e => (string)e.Attribute("h_kod")).ToArray();

            string graph = Cl_GENERATE_GRAF.MAKING_STRING_DATA_FOR_DRAW_GRAF(Cs, plan.ToString());

            // Nodes are e<kind>:<h_kod>_<id>:<Name> and p<id>:<Name>:<Role>:<type>, and in the
            // edges a process is p<type>_<id>. MA is not among the nodes, but its edge
            // p0_A:e<h>_MA stays.
            Assert.Equal("e4:" + h[0] + "_" + c.S + ":" + c.NameS + "#p" + c.A + ":Сборка:Сборщик:0" +
                "#e9999:" + h[2] + "_" + c.MB + ":" + c.NameM + "#p" + c.B + ":Отгрузка:Кладовщик:0" +
                "#e6:" + h[3] + "_" + c.F + ":" + c.NameF +
                "%e" + h[0] + "_" + c.S + ":p0_" + c.A + "&p0_" + c.A + ":e" + h[1] + "_" + c.MA +
                "&e" + h[2] + "_" + c.MB + ":p0_" + c.B + "&p0_" + c.B + ":e" + h[3] + "_" + c.F, graph);
        }

        [Fact]
        public void DelayOfOutputEventIsChecked()
        {
            Chain c = NewChain();
            SimulationTests.OutputDelay(c.F, c.NameF, 600, 1200);
            // the mean of the two delays, in ticks; a block without output attributes has none
            Assert.Equal(TimeSpan.FromMinutes(15).Ticks, Cl_GENERATE_GRAF.TAKE_DELAY_ATTRIB_EVENT_OUTPUT_DAY(Cs, c.F));
            Assert.Equal(0L, Cl_GENERATE_GRAF.TAKE_DELAY_ATTRIB_EVENT_OUTPUT_DAY(Cs, c.MA));
            // The AUX variant takes the block id as a string. It gives 1 when the block has a
            // delay and 0 when it has none.
            Assert.Equal(1, Cl_GENERATE_GRAF.CHECK_DELAY_OUTPUT_EVENT_AUX(Cs, c.F.ToString()));
            Assert.Equal(0, Cl_GENERATE_GRAF.CHECK_DELAY_OUTPUT_EVENT_AUX(Cs, c.MA.ToString()));

            XElement plan = XElement.Parse(CL_GRAPH_PROC.DYNAMIC_BUILD_PROCESS_FROM_EVENT(Cs, c.A, c.S));
            // Events come in order S, MA, MB, F: the last is F's output, and element 1 is M as A's
            // output.
            string hashF = (string)plan.Descendants("event").Last().Attribute("h_kod");
            string hashM = (string)plan.Descendants("event").ElementAt(1).Attribute("h_kod");
            Assert.Equal(1, Cl_GENERATE_GRAF.CHECK_DELAY_OUTPUT_EVENT(Cs, plan, hashF));
            Assert.Equal(0, Cl_GENERATE_GRAF.CHECK_DELAY_OUTPUT_EVENT(Cs, plan, hashM));
            // a hash code that no output event of the plan has is refused
            Assert.Throws<ApplicationException>(() => Cl_GENERATE_GRAF.CHECK_DELAY_OUTPUT_EVENT(Cs, plan, "0"));
        }

        /// <summary>
        /// A vroot node of the input graph. Its children may be further nodes or any other element.
        /// </summary>
        private static XElement Node(long id, string name, params object[] children)
        {
            return new XElement("vroot", new XAttribute("id", id), new XAttribute("Name", name), children);
        }

        [Fact]
        public void InputGraphIsShownAndItsNamedNodesFound()
        {
            long docs = NewId(), bill = NewId(), acts = NewId(), copy = NewId();
            ClWriteRootClass.WriteGraphInput(Cs, 1, Node(0, "Элементы", Node(docs, "Документы", Node(bill, "Счёт"),
                new XElement("note", Node(NewId(), "Скрытый"))), Node(acts, "Акты", Node(copy, "Счёт"))).ToString());

            var tree = new WebTreeView();
            // The tree view is passed by ref and filled in place. The root shows a fixed caption
            // and the value 0, not the stored root's Name.
            new Cl_GraphForInput(ref tree, Cs).ReadRoot_To_TreeView();
            WebTreeNode root = tree.Nodes.Cast<WebTreeNode>().Single();
            Assert.Equal(new[] { "Структура информационных элементов ", "0", "~/PictureSBM/Small.bmp" },
                new[] { root.Text, root.Value, root.ImageUrl });
            Assert.Equal(new[] { " - Документы", " - Акты" }, root.ChildNodes.Cast<WebTreeNode>().Select(n => n.Text));
            // an element that is not a vroot is left out with all below it
            WebTreeNode documents = root.ChildNodes[0];
            Assert.Equal(new[] { bill.ToString() }, documents.ChildNodes.Cast<WebTreeNode>().Select(n => n.Value));
            Assert.Equal("~/PictureSBM/TXT.BMP", documents.ChildNodes[0].ImageUrl);

            // A path leaves out the root and runs parent/child. The two nodes named Счёт give two
            // paths.
            var paths = new Cl_ReadRoll_Element(Cs).ReadRollPathElement("Счёт");
            Assert.Equal(new[] { "Документы/Счёт", "Акты/Счёт" }, paths.Select(p => p.propNameObj));
            Assert.Empty(new Cl_ReadRoll_Element(Cs).ReadRollPathElement("Нет такого"));
        }

        [Fact]
        public void InputGraphNodeIsRenamedAndDeletedWithItsElements()
        {
            long docs = NewId(), bill = NewId(), line = NewId(), acts = NewId();
            ClWriteRootClass.WriteGraphInput(Cs, 1, Node(0, "Элементы", Node(docs, "Документы", Node(bill, "Счёт", Node(line, "Строка"))),
                Node(acts, "Акты")).ToString());
            // The element-father rows are written apart from the graph XML. A father of 0 is the
            // root.
            ClWriteRootClass.InsertRelateClass(Cs, new List<Cl_RowRollRelate> { new Cl_RowRollRelate { propId = docs, propId_Father = 0 },
                new Cl_RowRollRelate { propId = bill, propId_Father = docs }, new Cl_RowRollRelate { propId = line, propId_Father = bill },
                new Cl_RowRollRelate { propId = acts, propId_Father = 0 } });

            Assert.Equal(0L, WriteBD.UPDATE_NODE_TO_GRAPH(Cs, "Накладная\u0001" + bill));
            Assert.Equal(new[] { "Документы/Накладная" }, new Cl_ReadRoll_Element(Cs).ReadRollPathElement("Накладная").Select(p => p.propNameObj));

            // Takes the node id as a string. The node goes with its whole subtree: bill and line
            // leave with docs.
            Assert.Equal(0L, WriteBD.DELETE_NODE_FROM_GRAPH(Cs, docs.ToString()));
            var tree = new WebTreeView();
            new Cl_GraphForInput(ref tree, Cs).ReadRoot_To_TreeView();
            Assert.Equal(new[] { acts.ToString() }, tree.Nodes[0].ChildNodes.Cast<WebTreeNode>().Select(n => n.Value));
            // the elements below the deleted node leave the table of elements and their fathers; the others stay
            Func<long, long> rows = id => (long)Db.Scalar("SELECT COUNT(*) FROM T_RELATE_CLASS WHERE ID = @id", "@id", id);
            Assert.Equal(new[] { 0L, 0L, 1L }, new[] { rows(bill), rows(line), rows(acts) });
        }

        [Fact]
        public void PoissonArrivalsOfEventDrawIdentifiers()
        {
            Chain c = NewChain();
            long before = NewId();
            // An empty string is the success result.
            Assert.Equal("", CL_GRAPH_PROC.RunModel(Cs, 0.2, c.A, c.S, 0, 0, 30));
            // one identifier a generated event, the last one past the model's time included
            Assert.True(NewId() > before + 1);
            // S belongs to A, not B, so running B from it is refused.
            Assert.Throws<ApplicationException>(() => CL_GRAPH_PROC.RunModel(Cs, 0.2, c.B, c.S, 0, 0, 30));
        }

        [Fact]
        public void AdjacencyMatrixOfProcessIsWrittenToFiles()
        {
            long bp = NewProc("Приёмка", NewPost("Контролёр"));
            long[] inputs = { AddBo(bp, 4, "Вход 1"), AddBo(bp, 5, "Вход 2") };
            long check = AddBo(bp, 1, "Проверка"), done = AddBo(bp, 6, "Принято");
            foreach (long input in inputs)
                Connect(bp, input, check);
            Connect(bp, check, done);

            // The folder is named after the new process id, so each run writes into a fresh
            // folder.
            string folder = Path.Combine(Path.GetTempPath(), "plan-tests-" + bp);
            Directory.CreateDirectory(folder);
            string current = Environment.CurrentDirectory;
            try
            {
                // the job writes to the fixed files D:\11\...: here, files of that name in the current folder
                Environment.CurrentDirectory = folder;
                // blocks in a loop, and a process without start events, are walked too
                long loop = NewProc("Круг", NewPost("Контролёр")), a = AddBo(loop, 1, "А"), b = AddBo(loop, 1, "Б");
                Connect(loop, AddBo(loop, 4, "Вход"), a);
                Connect(loop, a, b);
                Connect(loop, b, a);
                // The loop a<->b must not hang the walk, so the call runs on a task and the test
                // waits at most 30 s.
                Assert.True(System.Threading.Tasks.Task.Run(() => CL_GRAPH_PROC.FormAdjacencyMatrixProc(Cs, loop)).Wait(30000));
                Assert.Equal(0, CL_GRAPH_PROC.FormAdjacencyMatrixProc(Cs, NewProc("Пусто", NewPost("Контролёр"))));
                Assert.Equal(0, CL_GRAPH_PROC.FormAdjacencyMatrixProc(Cs, bp));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            string[] matrix = File.ReadAllLines(Path.Combine(folder, "D:\\11\\AdjacencyMatrix.txt"));
            // check is number 3 and done is number 4 (see HB_BO). Each input's row therefore has a
            // 1 in column 3, check's row has a 1 in column 4, and done's row is empty.
            Assert.Equal(new[] { "01234", "00010", "00010", "00001", "00000" }, matrix);
            string[] numbers = File.ReadAllLines(Path.Combine(folder, "D:\\11\\HB_BO.txt"));
            Assert.Contains(check + ": 3 : Проверка", numbers);
            // One line per block: the two inputs, check and done.
            Assert.Equal(4, numbers.Length);
            Directory.Delete(folder, true);
        }
    }
}

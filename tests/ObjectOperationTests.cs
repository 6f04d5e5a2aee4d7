/*
 * These tests drive the GaldaZa calls for documents, tools and objects of operations, and for
 * interval modifiers, against a live database. The tests build their own rows with fresh ids from
 * NewId, and names that carry those ids, so lookups by name find exactly one row. Trees come back
 * as XML of nested vroot elements with id and Name attributes, and LINQ to XML picks nodes out of
 * them. Writers return integer codes that the tests pin, 0 for success and small numbers for
 * refusals. Readers return "" when nothing is linked, and list strings put '$' between rows and
 * '@' between fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GaldaZa;
using Xunit;
using WebTreeView = System.Web.UI.WebControls.TreeView;
using static Tests.Make;

namespace Tests
{
    // Objects, documents and tools of operations and the modifiers of intervals (GaldaZa) against the database
    public class ObjectOperationTests
    {
        /// <summary>
        /// One connection string read once from Db; every call in the class goes through it.
        /// </summary>
        private static readonly string Cs = Db.ConnectionString;

        // an operation: a block of kind 1 of a new process, written through WriteBD
        private static long NewOperation()
        {
            // The returned block id is what the WRITE_*_FOR_OPERATION calls accept as an
            // operation. Adding 1000000 to it gives an id that no operation has, which the refusal
            // test uses.
            return AddBo(NewProc("Сборка", 0), 1, "Сварка");
        }

        private static XElement Node(string structure, long id)
        {
            // DescendantsAndSelf lets the root itself match, so a document's own id finds the
            // root. Single throws when the id is missing or appears twice, so a bad tree fails the
            // test at once.
            return XElement.Parse(structure).DescendantsAndSelf("vroot").Single(e => (long)e.Attribute("id") == id);
        }

        // the id of a main document (tool) that INSERT_DOC (INSERT_TOOL) made, found by its name in the list
        private static long IdByName(List<Cl_RowNameId> roll, string name)
        {
            // Single throws on zero or several matches; the callers' names carry a NewId suffix,
            // so exactly one row matches.
            return roll.Single(r => r.propNameObj == name).propIdObj;
        }

        [Fact]
        public void DocumentIsCreatedListedAndItsTreeEdited()
        {
            // The NewId suffix keeps this document's name unique, so IdByName finds exactly one
            // row.
            string name = "Техкарта " + NewId();
            Assert.Equal(0, Cl_DOC_OPERATION.INSERT_DOC(Cs, name));
            List<Cl_RowNameId> roll = Cl_DOC_OPERATION.ReadRollDoc(Cs);
            // The roll starts with a heading row ahead of the real documents, so real entries
            // begin at index 1.
            Assert.Equal("Выбор документа", roll[0].propNameObj);
            long doc = IdByName(roll, name);
            // The root of the structure is the document itself: its id is the document id and its
            // Name the document name.
            Assert.Equal(name, (string)Node(Cl_DOC_OPERATION.READ_STRUCTURE_DOC(Cs, doc), doc).Attribute("Name"));

            // Passing the document id as the parent puts the section directly under the root.
            Assert.Equal(0, Cl_DOC_OPERATION.INSERT_SUB_DOC(Cs, doc, doc, "Раздел"));
            // Element("vroot") takes the first child of the root, which at this point is the only
            // one, the new section.
            long section = (long)XElement.Parse(Cl_DOC_OPERATION.READ_STRUCTURE_DOC(Cs, doc)).Element("vroot").Attribute("id");
            Assert.Equal(0, Cl_DOC_OPERATION.INSERT_SUB_DOC(Cs, doc, section, "Лист"));
            // EDIT_NODE_FROM_GRAPH renames the node in place and keeps its id, which later calls
            // still use as section.
            Assert.Equal(0, Cl_DOC_OPERATION.EDIT_NODE_FROM_GRAPH(Cs, doc, section, "Глава"));
            // the chapter with its sheet is pasted under the root with new ids
            Assert.Equal(0, Cl_DOC_OPERATION.PAST_DOC(Cs, doc, doc, doc + "=" + section));
            XElement root = XElement.Parse(Cl_DOC_OPERATION.READ_STRUCTURE_DOC(Cs, doc));
            // The root now holds the renamed original and its pasted copy, in that order. The
            // argument names the source as "document=node", for example "1234=1240".
            Assert.Equal(new[] { "Глава", "Глава" }, root.Elements("vroot").Select(e => (string)e.Attribute("Name")));
            // Five distinct ids: root, chapter and sheet, plus the copy's chapter and sheet. This
            // shows the copy got new ids and did not reuse the originals.
            Assert.Equal(5, root.DescendantsAndSelf("vroot").Select(e => (long)e.Attribute("id")).Distinct().Count());
            // The pasted copy is the last child and carries the sheet beneath it.
            Assert.Equal("Лист", (string)root.Elements("vroot").Last().Element("vroot").Attribute("Name"));

            // This call returns a long. Cutting the original chapter leaves only the pasted copy
            // under the root.
            Assert.Equal(0L, Cl_DOC_OPERATION.DELETE_SUB_DOC_FROM_GRAPH(Cs, doc, section));
            Assert.Single(XElement.Parse(Cl_DOC_OPERATION.READ_STRUCTURE_DOC(Cs, doc)).Elements("vroot"));

            // A rename changes both the Name of the tree root and the document's row in the roll,
            // as the next two checks show.
            Assert.Equal(0, Cl_DOC_OPERATION.RENAME_MAIN_DOCUMENT(Cs, doc, "Маршрутная карта"));
            Assert.Equal("Маршрутная карта", (string)XElement.Parse(Cl_DOC_OPERATION.READ_STRUCTURE_DOC(Cs, doc)).Attribute("Name"));
            Assert.Contains(Cl_DOC_OPERATION.ReadRollDoc(Cs), r => r.propIdObj == doc && r.propNameObj == "Маршрутная карта");
        }

        [Fact]
        public void DocumentIsLinkedToOperationAndItsRowsDeleted()
        {
            long operation = NewOperation();
            string name = "Операционная карта " + NewId();
            Cl_DOC_OPERATION.INSERT_DOC(Cs, name);
            long doc = IdByName(Cl_DOC_OPERATION.ReadRollDoc(Cs), name);
            Cl_DOC_OPERATION.INSERT_SUB_DOC(Cs, doc, doc, "Эскиз");
            long sketch = (long)XElement.Parse(Cl_DOC_OPERATION.READ_STRUCTURE_DOC(Cs, doc)).Element("vroot").Attribute("id");

            // Before any link the reader gives an empty string, not null.
            Assert.Equal("", Cl_DOC_OPERATION.TAKE_DOCUMENT_FOR_OPERATION(Cs, operation));
            // The name is written with spaces around it; the next check reads it back without
            // them.
            Assert.Equal(0, Cl_DOC_OPERATION.WRITE_DOC_FOR_OPERATION(Cs, operation, doc, doc, " " + name + " "));
            Assert.Equal(name, Cl_DOC_OPERATION.TAKE_DOCUMENT_FOR_OPERATION(Cs, operation));
            // a second link replaces the first
            Assert.Equal(0, Cl_DOC_OPERATION.WRITE_DOC_FOR_OPERATION(Cs, operation, doc, sketch, "Эскиз"));
            // The reader returns the node's name as written with the link, not the document's
            // name.
            Assert.Equal("Эскиз", Cl_DOC_OPERATION.TAKE_DOCUMENT_FOR_OPERATION(Cs, operation));

            // cutting the node off the tree deletes the links to it
            Assert.Equal(0L, Cl_DOC_OPERATION.DELETE_SUB_DOC_FROM_GRAPH(Cs, doc, sketch));
            Assert.Equal("", Cl_DOC_OPERATION.TAKE_DOCUMENT_FOR_OPERATION(Cs, operation));

            // The root is linked again so the next check shows that deleting the whole document
            // drops the link too.
            Cl_DOC_OPERATION.WRITE_DOC_FOR_OPERATION(Cs, operation, doc, doc, name);
            Cl_DOC_OPERATION.DELETE_DOCUMENT_FOR_ID(Cs, doc);
            Assert.Equal("", Cl_DOC_OPERATION.TAKE_DOCUMENT_FOR_OPERATION(Cs, operation));
            Assert.DoesNotContain(Cl_DOC_OPERATION.ReadRollDoc(Cs), r => r.propIdObj == doc);
            // the tree of a deleted document is not there to edit
            Assert.Throws<ApplicationException>(() => Cl_DOC_OPERATION.READ_STRUCTURE_DOC(Cs, doc));
            // The two renamers report a missing document differently: RENAME_MAIN_DOCUMENT gives
            // -2, UPDATE_NAME_DOC gives 1.
            Assert.Equal(-2, Cl_DOC_OPERATION.RENAME_MAIN_DOCUMENT(Cs, doc, "Нет"));
            Assert.Equal(1, Cl_DOC_OPERATION.UPDATE_NAME_DOC(Cs, doc, "Нет"));
        }

        [Fact]
        public void LinksToMissingOperationOrNodeAreRefused()
        {
            long operation = NewOperation();
            string name = "Штамп " + NewId();
            Cl_DOC_OPERATION.INSERT_DOC(Cs, name);
            long doc = IdByName(Cl_DOC_OPERATION.ReadRollDoc(Cs), name);
            Cl_TOOL_OPERATION.INSERT_TOOL(Cs, name);
            long tool = IdByName(Cl_TOOL_OPERATION.ReadRollTool(Cs), name);
            // Objects take an id chosen by the caller, unlike documents and tools, whose ids are
            // found by name. The last argument of INSERT_OBJECT is the number that ReadRollObject
            // later lists by.
            long obj = NewId();
            Cl_OBJECT_OPERATION.INSERT_OBJECT(Cs, obj, "Заготовка", 5);

            // 1: no such operation (the process itself is not an operation), 2: the tree holds no such node
            Assert.Equal(1, Cl_DOC_OPERATION.WRITE_DOC_FOR_OPERATION(Cs, operation + 1000000, doc, doc, name));
            // obj is not a node of the document's tree, so the link is refused with code 2.
            Assert.Equal(2, Cl_DOC_OPERATION.WRITE_DOC_FOR_OPERATION(Cs, operation, doc, obj, name));
            Assert.Equal(1, Cl_TOOL_OPERATION.WRITE_TOOL_FOR_OPERATION(Cs, operation + 1000000, tool, tool, name));
            // The document id passed as the tool and node matches no node of a tool tree, so code
            // 2 follows.
            Assert.Equal(2, Cl_TOOL_OPERATION.WRITE_TOOL_FOR_OPERATION(Cs, operation, doc, doc, name));
            Assert.Equal(1, Cl_OBJECT_OPERATION.WRITE_OBJECT_FOR_OPERATION(Cs, operation + 1000000, 1, obj, obj, "Заготовка"));
            // The tool id is not a node of the object's tree, so the input link is refused with 2.
            Assert.Equal(2, Cl_OBJECT_OPERATION.WRITE_INPUT_OBJECT_FOR_OPERATION(Cs, operation, obj, tool, "Заготовка"));
            Assert.Equal(1, Cl_OBJECT_OPERATION.WRITE_ROW_WORK_PARAM_FOR_OPERATION(Cs, operation + 1000000, obj, obj, "Масса", "кг", 2, 1, 0));
            // Here a node missing from the object's tree gives 1, not 2: each writer uses its own
            // codes.
            Assert.Equal(1, Cl_OBJECT_OPERATION.INSERT_PARAM_OBJECT_OPERATION(Cs, obj, tool, "Масса", "кг", 1, 2, 0));
            // None of the refused writes left a row, so every reader still returns an empty
            // string.
            Assert.Equal("", Cl_DOC_OPERATION.TAKE_DOCUMENT_FOR_OPERATION(Cs, operation));
            Assert.Equal("", Cl_TOOL_OPERATION.TAKE_TOOL_FOR_OPERATION(Cs, operation));
            Assert.Equal("", Cl_OBJECT_OPERATION.TAKE_ARRAY_INPUT_OBJECT_FOR_OPERATION(Cs, operation));
            Assert.Equal("", Cl_OBJECT_OPERATION.StringListParamObject(Cs, obj, tool));
            // a refused input string of working parameters reaches the caller as its own error
            var ex = Assert.Throws<ApplicationException>(() =>
                Cl_OBJECT_OPERATION.WRITE_OBJECT_WORK_PARAM_FOR_OPERATION(Cs, operation, obj, obj, "0@Масса@кг@2,5@1"));
            Assert.StartsWith("WRITE_OBJECT_WORK_PARAM_FOR_OPERATION error.", ex.Message);
            // After the exception no working parameter was written.
            Assert.Equal("", Cl_OBJECT_OPERATION.StringListParamObjectWork(Cs, operation, obj, obj));
        }

        [Fact]
        public void ToolIsCreatedItsTreeEditedAndBoundToOperation()
        {
            long operation = NewOperation();
            string name = "Кондуктор " + NewId();
            Assert.Equal(0, Cl_TOOL_OPERATION.INSERT_TOOL(Cs, name));
            List<Cl_RowNameId> roll = Cl_TOOL_OPERATION.ReadRollTool(Cs);
            // Like the document roll, the tool roll starts with a heading row.
            Assert.Equal("Выбор инструмента", roll[0].propNameObj);
            long tool = IdByName(roll, name);

            // Passing the tool's own id as the parent puts the plate directly under the root.
            Assert.Equal(0, Cl_TOOL_OPERATION.INSERT_SUB_TOOL(Cs, tool, tool, "Плита"));
            long plate = (long)XElement.Parse(Cl_TOOL_OPERATION.READ_STRUCTURE_TOOL(Cs, tool)).Element("vroot").Attribute("id");
            Assert.Equal(0, Cl_TOOL_OPERATION.INSERT_SUB_TOOL(Cs, tool, plate, "Втулка"));
            Assert.Equal(0, Cl_TOOL_OPERATION.EDIT_NODE_FROM_GRAPH(Cs, tool, plate, "Корпус"));
            // PAST_TOOL uses the same "tool=node" source form as PAST_DOC.
            Assert.Equal(0, Cl_TOOL_OPERATION.PAST_TOOL(Cs, tool, tool, tool + "=" + plate));
            XElement root = XElement.Parse(Cl_TOOL_OPERATION.READ_STRUCTURE_TOOL(Cs, tool));
            Assert.Equal(new[] { "Корпус", "Корпус" }, root.Elements("vroot").Select(e => (string)e.Attribute("Name")));
            // Five distinct ids again: root, body, bush, and the copy's body and bush.
            Assert.Equal(5, root.DescendantsAndSelf("vroot").Select(e => (long)e.Attribute("id")).Distinct().Count());
            Assert.Equal(0, Cl_TOOL_OPERATION.RENAME_MAIN_TOOL(Cs, tool, name + " М"));
            // The rename keeps the id: the new name leads back to the same tool.
            Assert.Equal(tool, IdByName(Cl_TOOL_OPERATION.ReadRollTool(Cs), name + " М"));

            // Node finds the original plate by its id; its first child is the bush added under it.
            long bush = (long)Node(Cl_TOOL_OPERATION.READ_STRUCTURE_TOOL(Cs, tool), plate).Element("vroot").Attribute("id");
            Assert.Equal(0, Cl_TOOL_OPERATION.WRITE_TOOL_FOR_OPERATION(Cs, operation, tool, bush, " Втулка "));
            // The spaces around " Втулка " are gone when read back.
            Assert.Equal("Втулка", Cl_TOOL_OPERATION.TAKE_TOOL_FOR_OPERATION(Cs, operation));
            // the bush goes with its plate, and the operation loses its tool
            Assert.Equal(0L, Cl_TOOL_OPERATION.DELETE_SUB_TOOL_FROM_GRAPH(Cs, tool, plate));
            Assert.Equal("", Cl_TOOL_OPERATION.TAKE_TOOL_FOR_OPERATION(Cs, operation));
            // Only the pasted copy of the body is left under the root.
            Assert.Single(XElement.Parse(Cl_TOOL_OPERATION.READ_STRUCTURE_TOOL(Cs, tool)).Elements("vroot"));

            // The root is linked again so that deleting the tool can be seen to drop the link.
            Cl_TOOL_OPERATION.WRITE_TOOL_FOR_OPERATION(Cs, operation, tool, tool, name);
            Cl_TOOL_OPERATION.DELETE_TOOL_FOR_ID(Cs, tool);
            Assert.Equal("", Cl_TOOL_OPERATION.TAKE_TOOL_FOR_OPERATION(Cs, operation));
            // Editing a node of a deleted tool gives -1.
            Assert.Equal(-1, Cl_TOOL_OPERATION.EDIT_NODE_FROM_GRAPH(Cs, tool, tool, "Нет"));
        }

        [Fact]
        public void StructuresAreShownInWebTreeViews()
        {
            string name = "Чертёж " + NewId();
            Cl_DOC_OPERATION.INSERT_DOC(Cs, name);
            long doc = IdByName(Cl_DOC_OPERATION.ReadRollDoc(Cs), name);
            Cl_DOC_OPERATION.INSERT_SUB_DOC(Cs, doc, doc, "Вид А");
            Cl_TOOL_OPERATION.INSERT_TOOL(Cs, name);
            long tool = IdByName(Cl_TOOL_OPERATION.ReadRollTool(Cs), name);
            long obj = NewId();
            Cl_OBJECT_OPERATION.INSERT_OBJECT(Cs, obj, "Вал", 3);
            Cl_OBJECT_OPERATION.INSERT_SUBOBJECT(Cs, obj, obj, "Шпонка", 3);

            var docTree = new WebTreeView();
            // Each structure reader takes the TreeView by ref and fills it when
            // ReadRoot_To_TreeView runs.
            new Cl_STRUCTURE_DOC(ref docTree, Cs, doc).ReadRoot_To_TreeView();
            var objTree = new WebTreeView();
            new Cl_STRUCTURE_OBJECT(ref objTree, Cs, obj).ReadRoot_To_TreeView();
            var toolTree = new WebTreeView();
            new Cl_STRUCTURE_TOOL(ref toolTree, Cs, tool).ReadRoot_To_TreeView();

            // The view has one top node with a caption; the structure's root hangs beneath it.
            Assert.Equal("Структура документа", docTree.Nodes.Cast<System.Web.UI.WebControls.TreeNode>().Single().Text);
            var docRoot = docTree.Nodes[0].ChildNodes[0];
            // Node text gets a " - " prefix, and Value holds the id as a string.
            Assert.Equal(" - " + name, docRoot.Text);
            Assert.Equal(doc.ToString(), docRoot.Value);
            // The document root gets the gear picture from the site's picture folder.
            Assert.Equal("~/PictureSBM/gear.png", docRoot.ImageUrl);
            Assert.Equal(" - Вид А", docRoot.ChildNodes[0].Text);
            Assert.Equal("Структура объекта", objTree.Nodes[0].Text);
            Assert.Equal(" - Вал", objTree.Nodes[0].ChildNodes[0].Text);
            // Sub-objects nest under their object just as they do in the XML tree.
            Assert.Equal(" - Шпонка", objTree.Nodes[0].ChildNodes[0].ChildNodes[0].Text);
            Assert.Equal("Структура инструмента", toolTree.Nodes[0].Text);
            Assert.Equal(tool.ToString(), toolTree.Nodes[0].ChildNodes[0].Value);
            // A tool with no sub-nodes gets a root node with no children.
            Assert.Empty(toolTree.Nodes[0].ChildNodes[0].ChildNodes);

            // a structure that is not there shows nothing
            var none = new WebTreeView();
            new Cl_STRUCTURE_DOC(ref none, Cs, doc + 1000000).ReadRoot_To_TreeView();
            // Not even the caption node is added when the structure is missing.
            Assert.Empty(none.Nodes);
        }

        [Fact]
        public void ObjectTreeIsRenamedPastedAndCutWithRowsOfItsNodes()
        {
            long obj = NewId();
            Cl_OBJECT_OPERATION.INSERT_OBJECT(Cs, obj, "Редуктор", 9);
            Cl_OBJECT_OPERATION.INSERT_SUBOBJECT(Cs, obj, obj, "Вал", 9);
            // The shaft is the root's first and only child at this point.
            long shaft = (long)XElement.Parse(Cl_OBJECT_OPERATION.READ_STRUCTURE_OBJECT(Cs, obj)).Element("vroot").Attribute("id");
            Cl_OBJECT_OPERATION.INSERT_SUBOBJECT(Cs, obj, shaft, "Шестерня", 9);
            // The gear is found under the shaft, whose first child it is.
            long gear = (long)Node(Cl_OBJECT_OPERATION.READ_STRUCTURE_OBJECT(Cs, obj), shaft).Element("vroot").Attribute("id");
            // A design parameter on the gear, so the paste and the cut below can be checked
            // against it.
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_PARAM_OBJECT_OPERATION(Cs, obj, gear, "Модуль", "мм", 2, 3, 0));

            // The "object=node" source form pastes a copy of the shaft, with its gear, under the
            // root.
            Assert.Equal(0, Cl_OBJECT_OPERATION.PAST_OBJECT(Cs, obj, obj, obj + "=" + shaft));
            XElement root = XElement.Parse(Cl_OBJECT_OPERATION.READ_STRUCTURE_OBJECT(Cs, obj));
            Assert.Equal(new[] { "Вал", "Вал" }, root.Elements("vroot").Select(e => (string)e.Attribute("Name")));
            // the parameters of copied nodes are not copied
            long gearCopy = (long)root.Elements("vroot").Last().Element("vroot").Attribute("id");
            Assert.NotEqual(gear, gearCopy);
            // The copied gear has no parameter rows.
            Assert.Equal("", Cl_OBJECT_OPERATION.StringListParamObject(Cs, obj, gearCopy));

            Assert.Equal(0, Cl_OBJECT_OPERATION.RENAME_MAIN_OBJECT(Cs, obj, "Мотор-редуктор"));
            // The roll is filtered by the number passed to INSERT_OBJECT, 9 here, and shows the
            // new name.
            Assert.Contains(Cl_OBJECT_OPERATION.ReadRollObject(Cs, 9), r => r.propIdObj == obj && r.propNameObj == "Мотор-редуктор");
            Assert.Equal("Мотор-редуктор", (string)XElement.Parse(Cl_OBJECT_OPERATION.READ_STRUCTURE_OBJECT(Cs, obj)).Attribute("Name"));

            // cutting the shaft off takes the gear's parameters with it
            Assert.Equal(0L, Cl_OBJECT_OPERATION.DELETE_NODE_FROM_GRAPH(Cs, obj, shaft));
            Assert.Single(XElement.Parse(Cl_OBJECT_OPERATION.READ_STRUCTURE_OBJECT(Cs, obj)).Elements("vroot"));
            // The parameter row of the original gear went with its node.
            Assert.Equal("", Cl_OBJECT_OPERATION.StringListParamObject(Cs, obj, gear));

            Cl_OBJECT_OPERATION.DELETE_OBJECT_FOR_ID(Cs, obj);
            Assert.DoesNotContain(Cl_OBJECT_OPERATION.ReadRollObject(Cs, 9), r => r.propIdObj == obj);
            // As with documents, a missing object gives 1 from UPDATE_NAME_OBJECT and -2 from
            // RENAME_MAIN_OBJECT.
            Assert.Equal(1, Cl_OBJECT_OPERATION.UPDATE_NAME_OBJECT(Cs, obj, "Нет"));
            Assert.Equal(-2, Cl_OBJECT_OPERATION.RENAME_MAIN_OBJECT(Cs, obj, "Нет"));
        }

        [Fact]
        public void DesignParametersOfObjectAreWrittenChangedAndReadAsStrings()
        {
            long obj = NewId();
            Cl_OBJECT_OPERATION.INSERT_OBJECT(Cs, obj, "Лист", 4);
            // Arguments after name and unit are min, max and mark. The name is padded with spaces,
            // which are gone when read back.
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_PARAM_OBJECT_OPERATION(Cs, obj, obj, " Толщина ", "мм", 1.5, 2.5, 1));
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_PARAM_OBJECT_OPERATION(Cs, obj, obj, "Масса", "кг", 10, 12, 0));

            // The list holds one '$'-separated row per parameter of the node.
            string list = Cl_OBJECT_OPERATION.StringListParamObject(Cs, obj, obj);
            string[] rows = list.Split('$');
            Assert.Equal(2, rows.Length);
            // Fields of a row, split on '@': name, unit, max, min, row id, mark.
            string[] first = rows[0].Split('@');
            // Max comes before min in the string, so 1.5 and 2.5 come back as F4(2.5) then
            // F4(1.5).
            Assert.Equal(new[] { "Толщина", "мм", F4(2.5), F4(1.5) }, first.Take(4));
            // The sixth field is the mark, 1 as written.
            Assert.Equal("1", first[5]);
            // the twin in A_MODIFIER_INTERVAL gives the same string
            Assert.Equal(list, A_MODIFIER_INTERVAL.StringListParamObject(Cs, obj, obj));

            // The fifth field is the row id that the update and delete calls take.
            long aux = long.Parse(first[4]);
            Assert.Equal(0, Cl_OBJECT_OPERATION.UPDATE_PARAM_OBJECT_OPERATION(Cs, aux, "Толщина листа", "мм", 2, 3, 0));
            // StringListParamObjectAfterUpdate reads the single row by its id, so its result has
            // no '$'. The values 2 and 3 show up as 3 then 2.
            Assert.Equal("Толщина листа@мм@" + F4(3) + "@" + F4(2) + "@" + aux + "@0",
                Cl_OBJECT_OPERATION.StringListParamObjectAfterUpdate(Cs, aux));
            Assert.Equal(0, Cl_OBJECT_OPERATION.DELETE_PARAM_OBJECT_OPERATION(Cs, aux));
            // Once the row is deleted, reading it by its id gives an empty string.
            Assert.Equal("", Cl_OBJECT_OPERATION.StringListParamObjectAfterUpdate(Cs, aux));
            // Only the mass row is left in the object's list.
            Assert.StartsWith("Масса@кг@", Cl_OBJECT_OPERATION.StringListParamObject(Cs, obj, obj));
            // Updating a row that is gone gives 1.
            Assert.Equal(1, Cl_OBJECT_OPERATION.UPDATE_PARAM_OBJECT_OPERATION(Cs, aux, "Нет", "-", 0, 0, 0));
        }

        [Fact]
        public void ResourcesOfOperationAreChangedReadAndDeleted()
        {
            // The process and operation here are plain NewId values; the test does not create them
            // before adding resources.
            long proc = NewId(), operation = NewId();
            Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, proc, operation, "Станок", "ч", 1, 2, 0);
            Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, proc, operation, "Оператор", "чел", 1, 1, 1);
            // The reader takes the operation id as a string. The fifth field of its first row is
            // that row's id, here the machine's.
            long aux = long.Parse(Cl_OBJECT_OPERATION.StringListRESOURCE_OPERATION(Cs, operation.ToString()).Split('$')[0].Split('@')[4]);

            // The padded name " Пресс " comes back trimmed.
            Assert.Equal(0, Cl_OBJECT_OPERATION.UPDATE_RESOURCE_OPERATION(Cs, aux, " Пресс ", "мин", 3, 4, 1));
            List<Cl_RESOURCE_FOR_OPERATION> list = Cl_OBJECT_OPERATION.READ_LIST_RESOURCE_FOR_OPERATION(Cs, operation);
            // The updated row stays first in the list, ahead of the operator.
            Assert.Equal(new[] { "Пресс", "Оператор" }, list.Select(r => r.propNAME_RESOURCE));
            Assert.Equal(operation, list[0].propID_OPERATION);
            Assert.Equal("мин", list[0].propUNIT_MEASURE);
            // The arguments were min 3 and max 4; the typed row keeps each value in its own
            // property.
            Assert.Equal(4.0, list[0].propMAX_VALUE);
            Assert.Equal(3.0, list[0].propMIN_VALUE);
            Assert.Equal(1, list[0].propMARK_SUM);

            Assert.Equal(0, Cl_OBJECT_OPERATION.DELETE_RESOURCE_OPERATION(Cs, aux));
            // Only the operator row is left after deleting the updated one.
            Assert.Equal("Оператор", Cl_OBJECT_OPERATION.READ_LIST_RESOURCE_FOR_OPERATION(Cs, operation).Single().propNAME_RESOURCE);
            // Updating a deleted row gives 1, as for design parameters.
            Assert.Equal(1, Cl_OBJECT_OPERATION.UPDATE_RESOURCE_OPERATION(Cs, aux, "Нет", "-", 0, 0, 0));
        }

        [Fact]
        public void ObjectsAreBoundToOperationAsMainInputAndOutput()
        {
            long operation = NewOperation();
            long obj = NewId();
            Cl_OBJECT_OPERATION.INSERT_OBJECT(Cs, obj, "Кронштейн", 6);
            Cl_OBJECT_OPERATION.INSERT_SUBOBJECT(Cs, obj, obj, "Пластина", 6);
            Cl_OBJECT_OPERATION.INSERT_SUBOBJECT(Cs, obj, obj, "Уголок", 6);
            // The ids of the two children, in the order they were inserted.
            long[] parts = XElement.Parse(Cl_OBJECT_OPERATION.READ_STRUCTURE_OBJECT(Cs, obj)).Elements("vroot")
                .Select(e => (long)e.Attribute("id")).ToArray();

            Assert.Equal("", Cl_OBJECT_OPERATION.TAKE_OBJECT_FOR_OPERATION(Cs, operation));
            Assert.Equal(0, Cl_OBJECT_OPERATION.WRITE_OBJECT_FOR_OPERATION(Cs, operation, 1, obj, parts[0], "Пластина"));
            // A second main object replaces the first, and the padded name comes back trimmed.
            Assert.Equal(0, Cl_OBJECT_OPERATION.WRITE_OBJECT_FOR_OPERATION(Cs, operation, 1, obj, obj, " Кронштейн "));
            Assert.Equal("Кронштейн", Cl_OBJECT_OPERATION.TAKE_OBJECT_FOR_OPERATION(Cs, operation));
            // The extended reader joins name and ids with '#'; binding the root makes both ids
            // equal to obj.
            Assert.Equal("Кронштейн#" + obj + "#" + obj, Cl_OBJECT_OPERATION.TAKE_OBJECT_FOR_OPERATION_DOP(Cs, operation));

            Assert.Equal(0, Cl_OBJECT_OPERATION.WRITE_INPUT_OBJECT_FOR_OPERATION(Cs, operation, obj, parts[0], "Пластина"));
            // Inputs add up, unlike the main link: both parts are kept.
            Assert.Equal(0, Cl_OBJECT_OPERATION.WRITE_INPUT_OBJECT_FOR_OPERATION(Cs, operation, obj, parts[1], "Уголок"));
            Assert.Equal(0, Cl_OBJECT_OPERATION.WRITE_OUTPUT_OBJECT_FOR_OPERATION(Cs, operation, obj, obj, "Кронштейн"));
            // The single-name reader gives the first input.
            Assert.Equal("Пластина", Cl_OBJECT_OPERATION.TAKE_INPUT_OBJECT_FOR_OPERATION(Cs, operation));
            Assert.Equal("Кронштейн", Cl_OBJECT_OPERATION.TAKE_OUTPUT_OBJECT_FOR_OPERATION(Cs, operation));
            string[] inputs = Cl_OBJECT_OPERATION.TAKE_ARRAY_INPUT_OBJECT_FOR_OPERATION(Cs, operation).Split('$');
            Assert.Equal(new[] { "Пластина@" + parts[0], "Уголок@" + parts[1] },
                inputs.Select(s => s.Substring(0, s.LastIndexOf('@'))));
            Assert.StartsWith("Кронштейн@" + obj + "@", Cl_OBJECT_OPERATION.TAKE_ARRAY_OUTNPUT_OBJECT_FOR_OPERATION(Cs, operation));

            // Deleting the inputs leaves the output in place.
            Assert.Equal(0, Cl_OBJECT_OPERATION.DELETE_INPUT_OBJECT_FOR_OPERATION(Cs, operation));
            Assert.Equal("", Cl_OBJECT_OPERATION.TAKE_ARRAY_INPUT_OBJECT_FOR_OPERATION(Cs, operation));
            Assert.Equal("Кронштейн", Cl_OBJECT_OPERATION.TAKE_OUTPUT_OBJECT_FOR_OPERATION(Cs, operation));
            Assert.Equal(0, Cl_OBJECT_OPERATION.DELETE_OUTPUT_OBJECT_FOR_OPERATION(Cs, operation));
            Assert.Equal("", Cl_OBJECT_OPERATION.TAKE_OUTPUT_OBJECT_FOR_OPERATION(Cs, operation));
            // Deleting inputs and output leaves the main object bound.
            Assert.Equal("Кронштейн", Cl_OBJECT_OPERATION.TAKE_OBJECT_FOR_OPERATION(Cs, operation));
        }

        [Fact]
        public void WorkingParametersAreWrittenFromStringAndRunSamplesThem()
        {
            long operation = NewOperation(), proc = NewId(), obj = NewId();
            // The run key is a timestamp string in yyyyMMdd_HHmmss form. Taking NewId modulo
            // 31536000 seconds keeps the offset within 365 days.
            string run = new DateTime(2024, 1, 1).AddSeconds(NewId() % 31536000).ToString("yyyyMMdd_HHmmss");
            Cl_OBJECT_OPERATION.INSERT_OBJECT(Cs, obj, "Деталь", 2);
            // Rows are separated by '#' and fields by '@': mark, name, unit, max, min. The space
            // before the second row is gone when read back.
            Assert.Equal(0, Cl_OBJECT_OPERATION.WRITE_OBJECT_WORK_PARAM_FOR_OPERATION(Cs, operation, obj, obj,
                "1@Масса@кг@5@5# 0@Длина@мм@120@100"));
            string[] rows = Cl_OBJECT_OPERATION.StringListParamObjectWork(Cs, operation, obj, obj).Split('$');
            // Rows come back with '$' between them and one more trailing field, so only the part
            // up to the last '@' is compared.
            Assert.Equal("1@Масса@кг@5@5@", rows[0].Substring(0, rows[0].LastIndexOf('@') + 1));
            Assert.Equal("0@Длина@мм@120@100@", rows[1].Substring(0, rows[1].LastIndexOf('@') + 1));

            List<Cl_PARAM_OBJECT_FOR_OPERATION> forRun = Cl_OBJECT_OPERATION.READ_LIST_PARAM_OBJECT_FOR_OPERATION_FOR_RUN(Cs, operation);
            // The order of the list is not relied on, so max values are sorted before comparing:
            // 120 for length, 5 for mass.
            Assert.Equal(new[] { 120.0, 5.0 }, forRun.Select(p => p.propMAX_VALUE).OrderByDescending(v => v));
            // Every entry carries the object the parameters were written for.
            Assert.All(forRun, p => Assert.Equal(obj, p.propID_OBJECT));

            Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, proc, operation, "Сварщик", "ч", 2, 2, 1);
            // 7 is the token under which the sampled values are stored, as the SQL below filters
            // by TOKEN = 7.
            Assert.Equal(0, Cl_OBJECT_OPERATION.SAVE_PARAM_OBJECT_FOR_OPERATION_TO_RUN(Cs, run, proc, operation, 7));
            Assert.Equal(0, Cl_OBJECT_OPERATION.SAVE_RESOURCE_FOR_OPERATION_TO_RUN(Cs, run, proc, operation, 7, 1, 4));
            // Mass has max and min both 5, so the stored value is exactly 5.
            Assert.Equal(5.0, Convert.ToDouble(Db.Scalar("SELECT VALUE_PARAM FROM T_MODELING_WORK_PARAM WHERE DATE_TIME = @r AND NAME_PARAM = 'Масса' AND TOKEN = 7 AND ID_PROC = @p",
                "@r", run, "@p", proc)));
            double length = Convert.ToDouble(Db.Scalar("SELECT VALUE_PARAM FROM T_MODELING_WORK_PARAM WHERE DATE_TIME = @r AND NAME_PARAM = 'Длина'", "@r", run));
            // Length was given as 120 max and 100 min. The stored value varies, and the check
            // accepts 95 to 125, a wider window than 100 to 120.
            Assert.InRange(length, 110 - 15, 110 + 15);
            // a resource marked for orders that are collected is shared between them: 2 h / 4
            Assert.Equal(0.5, Convert.ToDouble(Db.Scalar("SELECT VALUE_PARAM FROM T_MODELING_WORK_RESOURCE WHERE DATE_TIME = @r AND ID_OPERATION = @o",
                "@r", run, "@o", operation)));
            // Only mass has mark 1, and only it appears in the sum list as "name@unit".
            Assert.Equal("Масса@кг", Cl_OBJECT_OPERATION.StringListSumParamObjectForRun(Cs, run));

            Assert.Equal(0, Cl_OBJECT_OPERATION.DELETE_WORK_PARAM_FOR_OPERATION(Cs, operation));
            // Deleting the operation's working parameters empties both the string reader and the
            // run reader.
            Assert.Equal("", Cl_OBJECT_OPERATION.StringListParamObjectWork(Cs, operation, obj, obj));
            Assert.Empty(Cl_OBJECT_OPERATION.READ_LIST_PARAM_OBJECT_FOR_OPERATION_FOR_RUN(Cs, operation));
        }

        [Fact]
        public void ModifierIsCreatedClonedListedAndDeleted()
        {
            string marker = "Смена " + NewId(), copy = marker + " копия";
            Assert.Equal(0, A_MODIFIER_INTERVAL.INSERT_MODIFIER_INTERVAL(Cs, marker));
            // A second insert under the same name is refused with 1.
            Assert.Equal(1, A_MODIFIER_INTERVAL.INSERT_MODIFIER_INTERVAL(Cs, marker));
            // A modifier with no points gives an empty graph string.
            Assert.Equal("", A_MODIFIER_INTERVAL.GET_STRING_POINT_GRAPH_MODIFIER_INTERVAL(Cs, marker));
            // The time is given as hours, minutes and seconds strings, here 8:0:0, with multiplier
            // 1.0.
            Assert.Equal(0, A_MODIFIER_INTERVAL.INSERT_POINT_MODIFIER_INTERVAL(Cs, marker, "8", "0", "0", 1.0));

            Assert.Equal(0, A_MODIFIER_INTERVAL.CLONE_MODIFIER_INTERVAL(Cs, marker, copy));
            // Cloning onto a name that already exists gives 2; a source that does not exist gives
            // 1.
            Assert.Equal(2, A_MODIFIER_INTERVAL.CLONE_MODIFIER_INTERVAL(Cs, marker, copy));
            Assert.Equal(1, A_MODIFIER_INTERVAL.CLONE_MODIFIER_INTERVAL(Cs, marker + " нет", marker + " другая"));
            // The pure string is "h:m:s@value", with the value formatted to two decimals in the
            // current culture.
            Assert.Equal("8:0:0@" + string.Format("{0:f2}", 1.0), A_MODIFIER_INTERVAL.GET_PURE_STRING_POINT_GRAPH_MODIFIER_INTERVAL(Cs, copy));

            string[] names = A_MODIFIER_INTERVAL.GET_LIST_MODIFIER_INTERVAL(Cs).Split('$');
            Assert.Contains(marker, names);
            Assert.Contains(copy, names);
            // The roll starts with a heading row, and the clone has an id of its own.
            List<Cl_Name_Id> roll = A_MODIFIER_INTERVAL.GET_ROLL_MODIFIER_INTERVAL(Cs);
            Assert.Equal("Выбор модификатора", roll[0].propNameObj);
            Assert.NotEqual(roll.Single(r => r.propNameObj == marker).propIdObj, roll.Single(r => r.propNameObj == copy).propIdObj);

            Assert.Equal(0, A_MODIFIER_INTERVAL.DELETE_MODIFIER_INTERVAL(Cs, marker));
            // Deleting again gives 1 because the modifier is gone.
            Assert.Equal(1, A_MODIFIER_INTERVAL.DELETE_MODIFIER_INTERVAL(Cs, marker));
            Assert.DoesNotContain(marker, A_MODIFIER_INTERVAL.GET_LIST_MODIFIER_INTERVAL(Cs).Split('$'));
            // A deleted modifier gives an empty pure string.
            Assert.Equal("", A_MODIFIER_INTERVAL.GET_PURE_STRING_POINT_GRAPH_MODIFIER_INTERVAL(Cs, marker));
            // the copy keeps its points
            Assert.Single(A_MODIFIER_INTERVAL.DELIVERY_POINT_GRAPH_MODIFIER_INTERVAL(Cs, copy));
        }

        [Fact]
        public void ModifierPointsAreWrittenReadInTimeOrderAndScaleDuration()
        {
            string marker = "Сутки " + NewId();
            A_MODIFIER_INTERVAL.INSERT_MODIFIER_INTERVAL(Cs, marker);
            // The points go in out of time order: 0:2:0, then 0:0:0, then 0:1:0.
            Assert.Equal(0, A_MODIFIER_INTERVAL.INSERT_POINT_MODIFIER_INTERVAL(Cs, marker, "0", "2", "0", 1.0));
            Assert.Equal(0, A_MODIFIER_INTERVAL.INSERT_POINT_MODIFIER_INTERVAL(Cs, marker, "0", "0", "0", 1.0));
            Assert.Equal(0, A_MODIFIER_INTERVAL.INSERT_POINT_MODIFIER_INTERVAL(Cs, marker, "0", "1", "0", 3.0));
            // refused: no such modifier, not a time of day, a time that has a point
            Assert.Equal(1, A_MODIFIER_INTERVAL.INSERT_POINT_MODIFIER_INTERVAL(Cs, marker + " нет", "0", "0", "0", 1.0));
            // Minute 60 and hour 24 are refused with 2, as no time of day has them.
            Assert.Equal(2, A_MODIFIER_INTERVAL.INSERT_POINT_MODIFIER_INTERVAL(Cs, marker, "0", "60", "0", 1.0));
            Assert.Equal(2, A_MODIFIER_INTERVAL.INSERT_POINT_MODIFIER_INTERVAL(Cs, marker, "24", "0", "1", 1.0));
            // 0:1:0 already has a point, so a second one there is refused with 3.
            Assert.Equal(3, A_MODIFIER_INTERVAL.INSERT_POINT_MODIFIER_INTERVAL(Cs, marker, "0", "1", "0", 5.0));

            List<Cl_POINT_MODIFIER> points = A_MODIFIER_INTERVAL.DELIVERY_POINT_GRAPH_MODIFIER_INTERVAL(Cs, marker);
            // Points come back sorted by time, in seconds: 0, 60, 120.
            Assert.Equal(new long[] { 0, 60, 120 }, points.Select(p => p.propTIME_POINT));
            // Each value stays with its time: 3.0 belongs to the 60 s point.
            Assert.Equal(new[] { 1.0, 3.0, 1.0 }, points.Select(p => p.propVALUE_POINT));
            // at 30 s the multiplier is 2 (between 1 and 3): 90 / 2
            Assert.Equal(45.0, A_MODIFIER_INTERVAL.COMPUTATION_NEW_DELTA(0.5, 90, 30, points), 6);

            // The id of the middle point, as a string, selects it for editing.
            string peak = points[1].propID_AUX.ToString();
            // The peak moves to 0:1:30 with multiplier 2.5.
            Assert.Equal(0, A_MODIFIER_INTERVAL.EDIT_POINT_MODIFIER_INTERVAL(Cs, marker, peak, "0", "1", "30", 2.5));
            // Moving the peak onto 0:2:0, where a point exists, is refused with 3.
            Assert.Equal(3, A_MODIFIER_INTERVAL.EDIT_POINT_MODIFIER_INTERVAL(Cs, marker, peak, "0", "2", "0", 2.5));
            // An id that matches no point gives 1.
            Assert.Equal(1, A_MODIFIER_INTERVAL.EDIT_POINT_MODIFIER_INTERVAL(Cs, marker, "0", "0", "1", "0", 2.5));
            string v1 = string.Format("{0:f2}", 1.0), v25 = string.Format("{0:f2}", 2.5);
            // The pure string lists the points in time order after the move.
            Assert.Equal("0:0:0@" + v1 + "$0:1:30@" + v25 + "$0:2:0@" + v1,
                A_MODIFIER_INTERVAL.GET_PURE_STRING_POINT_GRAPH_MODIFIER_INTERVAL(Cs, marker));
            // polyline on 800 x 500 with a margin of 20: x = t * 800 / 120, y = 500 - v * 500 / 2.5
            Assert.Equal("20,320 620,20 820,320", A_MODIFIER_INTERVAL.GET_STRING_POINT_GRAPH_MODIFIER_INTERVAL(Cs, marker));
        }
    }
}

/*
 * Integration tests of the MelvaLix store and services against the shared database: class, object
 * and system object plans, typed and row-table values, handbooks, logins, journal, UDP signals,
 * master list and relation tables. NewId draws ids from the database. Obj, Par and Class build
 * plan XML that the Save helpers write whole, replacing what an earlier test saved under the same
 * code, so tests must run one at a time. Val stores a value first and returns the paramOb pointing
 * at it. Listener and Receive catch datagrams the library sends, and Count reads tables directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using MelvaLix;
using Xunit;

namespace Tests
{
    // MelvaLix: the object store (classes, objects, system objects, typed parameters, handbooks), users, lists, journal.
    // The plans of the store are one a kind (code 1): each test writes the plans it reads.
    public class MelvaLixTests
    {
        /// <summary>
        /// Read once when the class is first used; Db.ConnectionString throws when
        /// ENTERPRISE_CONNECTION is unset, so every test of the class then fails.
        /// </summary>
        private static readonly string Cs = Db.ConnectionString;
        // the master list object that tests/App.config names in its setting MasterList (below the ids the database gives)
        private const ulong MasterList = 500;
        /// <summary>
        /// A fixed time with whole seconds, so dates written and read back compare exactly; tests
        /// tell writes apart by adding days or hours to it.
        /// </summary>
        private static readonly DateTime T = new DateTime(2024, 3, 5, 10, 20, 30);

        /// <summary>
        /// Each call asks the database for a new identifier; the tests use these as distinct keys
        /// for objects, parameters, users and classes alike.
        /// </summary>
        private static ulong NewId()
        {
            return ExchangeBD.GetIdentifier(Cs);
        }

        /// <summary>
        /// A vobject element of the object plans; content takes nested vobject elements as child
        /// objects and paramOb elements as parameters.
        /// </summary>
        private static XElement Obj(ulong id, string name, ulong idCl, params object[] content)
        {
            return new XElement("vobject", new XAttribute("id", id), new XAttribute("Name", name),
                new XAttribute("idCl", idCl), new XAttribute("type", "obj"), content);
        }

        /// <summary>
        /// A paramOb element: NameCl is the parameter's name in its class, Name is that name with a
        /// par prefix, and idCl defaults to 1; its text is what the plan holds before values are
        /// filled in.
        /// </summary>
        private static XElement Par(ulong id, string nameCl, string type, ulong idCl = 1)
        {
            return new XElement("paramOb", new XAttribute("NameCl", nameCl), new XAttribute("idCl", idCl),
                new XAttribute("type", type), new XAttribute("Name", "par" + nameCl), new XAttribute("id", id),
                new XAttribute("timecr", "05.03.2024"), "Нет значения");
        }

        // a parameter of an object with its value written through Cl_WRITE_PARAM
        private static XElement Val(ulong obj, string nameCl, object value)
        {
            ulong id = NewId();
            // The same order of type tests picks both the type attribute and the writer, so the
            // two agree. A value of any other type is cast to string and throws
            // InvalidCastException unless it is a string.
            string type = value is int ? "int" : value is DateTime ? "datetime" : value is double ? "float" : value is bool ? "bit" : "string";
            int cod = value is int ? Cl_WRITE_PARAM.WRITE_PARAM_INT(Cs, id, T, (int)value, obj)
                : value is DateTime ? Cl_WRITE_PARAM.WRITE_PARAM_DATETIME(Cs, id, T, (DateTime)value, obj)
                : value is double ? Cl_WRITE_PARAM.WRITE_PARAM_FLOAT(Cs, id, T, (double)value, obj)
                : value is bool ? Cl_WRITE_PARAM.WRITE_PARAM_BIT(Cs, id, T, (bool)value, obj)
                : Cl_WRITE_PARAM.WRITE_PARAM_STRING(Cs, id, T, (string)value, obj);
            // A writer returns 0 when the value is stored. The returned element has the
            // parameter's id, so the plan saved later points at this value.
            Assert.Equal(0, cod);
            return Par(id, nameCl, type);
        }

        // a plan rewritten through the library's writer, or added when its code has none yet
        private static void Save(Action<string> insert, Action<string> update, XElement plan)
        {
            // Any ApplicationException from the update leads to an insert. InsertPlan in turn
            // throws when the code already has a plan, so an update failing for another reason is
            // not hidden.
            try { update(plan.ToString()); }
            catch (ApplicationException) { insert(plan.ToString()); }
        }

        /// <summary>
        /// Each call replaces the whole plan with the given top-level objects, so a test sees none
        /// of the objects an earlier test saved; system objects and classes are saved the same way
        /// below.
        /// </summary>
        private static void SaveObjects(params XElement[] objects)
        {
            var w = new ClWritePlanObject(Cs);
            Save(w.InsertPlan, w.UpdatePlan, new XElement("vobjectes", objects));
        }

        private static void SaveSystemObjects(params XElement[] objects)
        {
            var w = new ClWritePlanSystemObj(Cs);
            Save(w.InsertPlan, w.UpdatePlan, new XElement("vobjectes", objects));
        }

        private static void SaveClasses(params XElement[] classes)
        {
            var w = new ClWritePlan(Cs);
            Save(w.InsertPlan, w.UpdatePlan, new XElement("vclasses", classes));
        }

        private static XElement Class(ulong id, string name, params object[] content)
        {
            return new XElement("vclass", new XAttribute("Name", name), new XAttribute("id", id), content);
        }

        /// <summary>
        /// COUNT(*) comes back as an int; Convert.ToInt64 makes every count a long to match the
        /// long literals of the assertions.
        /// </summary>
        private static long Count(string sql, params object[] parameters)
        {
            return Convert.ToInt64(Db.Scalar(sql, parameters));
        }

        private static UdpClient Listener(out string port)
        {
            // Port 0 lets the system pick a free loopback port; the five-second timeout makes
            // Receive throw instead of waiting for ever when no datagram comes.
            var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            udp.Client.ReceiveTimeout = 5000;
            // The port is kept as text because the library's UDP calls take it as a string.
            port = ((IPEndPoint)udp.Client.LocalEndPoint).Port.ToString();
            return udp;
        }

        private static byte[] Receive(UdpClient udp)
        {
            // Any sender is accepted; Receive fills in its address, which the tests do not check.
            var from = new IPEndPoint(IPAddress.Any, 0);
            return udp.Receive(ref from);
        }

        [Fact]
        public void PlansAreAddedOnceRewrittenAndReadBack()
        {
            // Three plans saved one after another. o2 sits inside o1 and sub inside cls, so
            // top-level reads must leave them out.
            ulong cls = NewId(), sub = NewId(), other = NewId(), o1 = NewId(), o2 = NewId(), o3 = NewId(), s1 = NewId();
            SaveClasses(Class(cls, "Документ", Class(sub, "Приказ")), Class(other, "Склад"));
            SaveObjects(Obj(o1, "Договор", cls, Obj(o2, "Приложение", cls)), Obj(o3, "Накладная", other));
            SaveSystemObjects(Obj(s1, "Пользователи", other));

            // a code that has a plan is not added again
            var ex = Assert.Throws<ApplicationException>(() => new ClWritePlanObject(Cs).InsertPlan("<vobjectes/>"));
            // The plan code is 1 for each kind, so each plan saved just before makes a second
            // insert fail, with a message naming the code.
            Assert.StartsWith("InsertPlanObject error.План OBJECT с кодом 1 уже есть", ex.Message);
            Assert.Throws<ApplicationException>(() => new ClWritePlan(Cs).InsertPlan("<vclasses/>"));
            Assert.Throws<ApplicationException>(() => new ClWritePlanSystemObj(Cs).InsertPlan("<vobjectes/>"));

            // top-level objects, all or of a class
            var roll = new Cl_RollObj(Cs);
            // ReadRollObj's first argument picks the plan (0 objects, 1 system objects) and the
            // second a class, with 0 for all. Only top-level objects come back, so the nested o2
            // is absent.
            Assert.Equal(new[] { o1, o3 }, roll.ReadRollObj(0, 0).Select(r => r.propIdObj));
            Assert.Equal(new[] { "Накладная" }, roll.ReadRollObj(0, other).Select(r => r.propNameObj));
            Assert.Equal(new[] { s1 }, roll.ReadRollObj(1, 0).Select(r => r.propIdObj));

            // root classes: rows, the combo box's list and the XML of CTransferRoll
            Assert.Equal(new[] { "Документ", "Склад" }, new Cl_RollClass(Cs).ReadRollClass().Select(r => r.propNameObj));
            // The combo box's list begins with an extra entry of id 0 before the root classes, and
            // CTransferRoll's list begins with a named entry for all classes.
            Assert.Equal(new[] { 0UL, cls, other }, Cl_RollClass.ReadRollClassForCombobox(Cs).Select(r => r.propIdObj));
            Assert.Equal(new[] { "Все классы АПМК", "Документ", "Склад" },
                new CTransferRoll(Cs).ReadRollClass().Select(c => c.propNAME_Class));

            // the class of an object, the objects of the same class
            Assert.Equal(cls.ToString(), ExchangeBD.Get_IDCLASS_OBJECT_BY_ID(Cs, o2.ToString()));
            // The class of an object is found in the system object plan too: s1 is only there.
            Assert.Equal(other.ToString(), ExchangeBD.Get_IDCLASS_OBJECT_BY_ID(Cs, s1.ToString()));
            // For o2 the list holds o1 alone: o3 and s1 belong to another class, and o2 itself is
            // not listed.
            var same = new CTransferRoll(Cs).FormListObjForClass(o2.ToString());
            Assert.Equal(new[] { o1.ToString() }, same.Select(s => s.propID_OBJ));
            Assert.Equal("Договор", same[0].propNAME_OBJ);
        }

        [Fact]
        public void RootAncestorOfNodeIsFoundInEachPlan()
        {
            // A class plan of cls holding sub with a parameter prm; an object chain top, mid, leaf
            // with a parameter p on leaf; and a system object sTop holding sLeaf.
            ulong cls = NewId(), sub = NewId(), prm = NewId(), top = NewId(), mid = NewId(), leaf = NewId(), p = NewId();
            ulong sTop = NewId(), sLeaf = NewId();
            SaveClasses(Class(cls, "Документ", Class(sub, "Приказ", new XElement("param",
                new XAttribute("Name", "Номер"), new XAttribute("id", prm), new XAttribute("type", "int")))));
            SaveObjects(Obj(top, "Верх", cls, Obj(mid, "Середина", cls, Obj(leaf, "Низ", cls, Par(p, "Номер", "int")))));
            SaveSystemObjects(Obj(sTop, "Система", cls, Obj(sLeaf, "Подсистема", cls)));

            // GetID_RootNode climbs from any node, a parameter included, to the top-level node of
            // the plan its second argument names (0 objects, 1 system objects, 2 classes).
            Assert.Equal(top, Cl_CommonFunction.GetID_RootNode(Cs, 0, leaf.ToString()));
            Assert.Equal(top, Cl_CommonFunction.GetID_RootNode(Cs, 0, p.ToString()));
            Assert.Equal(sTop, Cl_CommonFunction.GetID_RootNode(Cs, 1, sLeaf.ToString()));
            Assert.Equal(cls, Cl_CommonFunction.GetID_RootNode(Cs, 2, prm.ToString()));
            // a top-level node has no ancestor below the plan's root
            Assert.Equal(0UL, Cl_CommonFunction.GetID_RootNode(Cs, 0, top.ToString()));
        }

        [Fact]
        public void TypedValuesAreWrittenReadBackKeptToTheirObjectAndDeleted()
        {
            ulong obj = NewId(), other = NewId();
            ulong pi = NewId(), pf = NewId(), ps = NewId(), pd = NewId(), pb = NewId(), pt = NewId();
            ulong bin = NewId(), method = NewId(), list = NewId();
            byte[] file = Encoding.UTF8.GetBytes("содержимое"), body = { 1, 2, 0, 255 };
            // Each typed writer takes the parameter id, its time, the value and the owning object.
            // A second write with the same id replaces both value and time, as the reads below
            // show.
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_INT(Cs, pi, T, 7, obj));
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_INT(Cs, pi, T.AddDays(1), 8, obj)); // rewritten
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_FLOAT(Cs, pf, T, 2.5, obj));
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_STRING(Cs, ps, T, "Строка", obj));
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_DATETIME(Cs, pd, T, T.AddHours(5), obj));
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_BIT(Cs, pb, T, true, obj));
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_TEXT(Cs, pt, T, new string('т', 9000), obj));
            // File-like values carry a name and bytes: the type readers give back the name, and
            // ViborParamBin and ViborParamBodyMethod give back the bytes.
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_BIN(Cs, bin, T, "скан.pdf", file, obj));
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_METHOD(Cs, method, T, "проверка.cs", body, obj));
            // The list writer takes a stream and a list type name; only the type name is read
            // back.
            using (var stream = new MemoryStream())
            {
                stream.Write(new byte[] { 5, 6 }, 0, 2);
                Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_LIST(Cs, list, T, "intList", stream, obj));
            }
            // a parameter belongs to one object: another object's write is refused
            Assert.Equal(1, Cl_WRITE_PARAM.WRITE_PARAM_INT(Cs, pi, T, 9, other));

            // One reader serves all types: each Vibor call fills the property of its type and the
            // time, so each assertion must follow its own call. Bin and method share one name
            // property.
            var r = new Cl_READ_PARAM();
            r.ViborParamInt(Cs, pi);
            // 8 comes from the rewrite at T plus one day; the refused write for the other object
            // changed neither value nor time.
            Assert.Equal(8, r.propVARVALUE_INT);
            Assert.Equal(T.AddDays(1), r.propDATE_CREATE);
            r.ViborParamFloat(Cs, pf);
            Assert.Equal(2.5, r.propVARVALUE_FLOAT);
            r.ViborParamString(Cs, ps);
            Assert.Equal("Строка", r.propVARVALUE_STRING);
            r.ViborParamDateTime(Cs, pd);
            Assert.Equal(T.AddHours(5), r.propVARVALUE_DATETIME);
            r.ViborParamBit(Cs, pb);
            Assert.True(r.propVARVALUE_BIT);
            r.ViborParamText(Cs, pt);
            Assert.Equal(9000, r.propVARVALUE_TEXT.Length);
            r.ViborParamBinType(Cs, bin);
            Assert.Equal("скан.pdf", r.propVARVALUE_BIN_TYPE_VALUE);
            r.ViborParamMethod(Cs, method);
            Assert.Equal("проверка.cs", r.propVARVALUE_BIN_TYPE_VALUE);
            r.ViborParamListType(Cs, list);
            Assert.Equal("intList", r.propVARVALUE_LIST_TYPE_VALUE);
            Assert.Equal("скан.pdf", Cl_READ_PARAM.ViborParamNameFileBinType(Cs, bin));
            Assert.Equal("проверка.cs", Cl_READ_PARAM.ViborParamNameFileMethodType(Cs, method));
            Assert.Equal(file, Cl_READ_PARAM.ViborParamBin(Cs, bin));
            Assert.Equal(body, Cl_READ_PARAM.ViborParamBodyMethod(Cs, method));
            Assert.Equal("скан.pdf", ExchangeBD.GetTypeBinParam(Cs, bin));
            Assert.Equal("проверка.cs", ExchangeBD.GetTypeMethodParam(Cs, method));

            // Every typed parameter except the list one reports obj as its owner when asked with
            // its type name.
            var owners = new[] { Tuple.Create(pi, "int"), Tuple.Create(pf, "float"), Tuple.Create(ps, "string"),
                Tuple.Create(pd, "datetime"), Tuple.Create(pb, "bit"), Tuple.Create(pt, "text"), Tuple.Create(bin, "bin"),
                Tuple.Create(method, "method") };
            foreach (var p in owners)
                Assert.Equal(obj, ExchangeBD.Get_Parent_Param(Cs, p.Item1, p.Item2));

            // DeleteParam takes a type code, 1 for int and 6 for bin here. A deleted parameter has
            // owner 0, and its file can no longer be read.
            ExchangeBD.DeleteParam(Cs, 1, pi);
            ExchangeBD.DeleteParam(Cs, 6, bin);
            Assert.Equal(0UL, ExchangeBD.Get_Parent_Param(Cs, pi, "int"));
            Assert.Equal(0UL, ExchangeBD.Get_Parent_Param(Cs, bin, "bin"));
            var ex = Assert.Throws<ApplicationException>(() => Cl_READ_PARAM.ViborParamBin(Cs, bin));
            Assert.StartsWith("ViborParamBin error.Параметра-файла " + bin + " нет", ex.Message);
            // An unknown type code throws and leaves the float parameter with its owner.
            ex = Assert.Throws<ApplicationException>(() => ExchangeBD.DeleteParam(Cs, 99, pf));
            Assert.StartsWith("DeleteParam error.Типа данных 99 нет", ex.Message);
            Assert.Equal(obj, ExchangeBD.Get_Parent_Param(Cs, pf, "float"));
        }

        /// <summary>
        /// Pairs of values become rows; an odd count runs past the end of the array and throws.
        /// </summary>
        private static List<Cl_RowHB> Rows(params string[] values)
        {
            var rows = new List<Cl_RowHB>();
            for (int i = 0; i < values.Length; i += 2)
                rows.Add(new Cl_RowHB { propVALUE_1 = values[i], propVALUE_2 = values[i + 1] });
            return rows;
        }

        /// <summary>
        /// The rows flattened back to value 1, value 2, and so on, for comparison with string
        /// arrays.
        /// </summary>
        private static string[] Flat(List<Cl_RowHB> rows)
        {
            return rows.SelectMany(r => new[] { r.propVALUE_1, r.propVALUE_2 }).ToArray();
        }

        [Fact]
        public void RowTableParametersAreWrittenCheckedUpdatedAndDeleted()
        {
            ulong obj = NewId(), ht = NewId(), hbstr = NewId(), hbint = NewId();
            var hb = new Cl_Roll_HB(Cs);
            // On the key-value table ht: a plain write of key 1, a checked write of key 2, then a
            // checked write of key 2 again, which returns 2 and leaves the row as it was.
            Assert.Equal(0, Cl_CommonFunction.WRITE_ROW_PARAM_HT(Cs, ht, T, 1, "один", obj));
            Assert.Equal(0, Cl_CommonFunction.WRITE_ROW_PARAM_HT_WITH_CHECK(Cs, ht, T.AddDays(1), 2, "два", obj));
            Assert.Equal(2, Cl_CommonFunction.WRITE_ROW_PARAM_HT_WITH_CHECK(Cs, ht, T, 2, "снова", obj)); // the key is there
            // Updating an existing key returns 0; key 3, which is not there, returns 1 and adds
            // nothing.
            Assert.Equal(0, Cl_CommonFunction.UPDATE_ROW_PARAM_HT(Cs, ht, T, 1, "первый", obj));
            Assert.Equal(1, Cl_CommonFunction.UPDATE_ROW_PARAM_HT(Cs, ht, T, 3, "нет", obj));
            Assert.Equal(new[] { "1", "первый", "2", "два" }, Flat(hb.ReadRoll_HT(ht)));
            var r = new Cl_READ_PARAM();
            r.ViborParamHTType(Cs, ht);
            // The time is the checked write's T plus one day; the later update at T did not move
            // it.
            Assert.Equal(T.AddDays(1), r.propDATE_CREATE);
            // Deleting key 2 returns 0, and a second delete of the gone key returns 1.
            Assert.Equal(0, Cl_CommonFunction.DELETE_ROW_PARAM_HT(Cs, ht, 2, obj));
            Assert.Equal(1, Cl_CommonFunction.DELETE_ROW_PARAM_HT(Cs, ht, 2, obj));
            Assert.Equal(new[] { "1", "первый" }, Flat(hb.ReadRoll_HT(ht)));
            // A write to ht on behalf of another object is refused with 1.
            Assert.Equal(1, Cl_CommonFunction.WRITE_ROW_PARAM_HT(Cs, ht, T, 5, "чужой", NewId()));

            // HBSTR writes add rows rather than replace them, and the time kept is that of the
            // last write, T plus two days; HBINT reads its numbers back as text.
            Assert.Equal(0, Cl_CommonFunction.WRITE_ROW_PARAM_HBSTR(Cs, hbstr, T, "а", "б", obj));
            Assert.Equal(0, Cl_CommonFunction.WRITE_ROW_PARAM_HBSTR(Cs, hbstr, T.AddDays(2), "в", "г", obj));
            Assert.Equal(0, Cl_CommonFunction.WRITE_ROW_PARAM_HBINT(Cs, hbint, T, 10, 20, obj));
            Assert.Equal(new[] { "а", "б", "в", "г" }, Flat(hb.ReadRollHBStr(hbstr)));
            Assert.Equal(new[] { "10", "20" }, Flat(hb.ReadRollHBInt(hbint)));
            r.ViborParamHBSTRType(Cs, hbstr);
            Assert.Equal(T.AddDays(2), r.propDATE_CREATE);
            r.ViborParamHBINTType(Cs, hbint);
            Assert.Equal(T, r.propDATE_CREATE);

            // Each whole-parameter delete returns 0 and leaves no rows to read.
            Assert.Equal(0, Cl_CommonFunction.Delete_PARAM_HBSTR(Cs, hbstr));
            Assert.Equal(0, Cl_CommonFunction.Delete_PARAM_HBINT(Cs, hbint));
            Assert.Equal(0, Cl_CommonFunction.Delete_PARAM_HT(Cs, ht));
            Assert.Empty(hb.ReadRollHBStr(hbstr));
            Assert.Empty(hb.ReadRollHBInt(hbint));
            Assert.Empty(hb.ReadRoll_HT(ht));
        }

        [Fact]
        public void RowTableParameterIsReplacedByItsValidRows()
        {
            ulong obj = NewId(), hbstr = NewId(), hbint = NewId(), ht = NewId();
            var hb = new Cl_Roll_HB(Cs);
            // Cl_WRITE_PARAM's row writers take the whole row list and replace every row the
            // parameter had. The first call's result is not checked; it only gives the second call
            // something to replace.
            Cl_WRITE_PARAM.WRITE_PARAM_HBSTR(Cs, hbstr, T, obj, Rows("а", "б", "в", "г"));
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_HBSTR(Cs, hbstr, T, obj, Rows("д", "е")));
            Assert.Equal(new[] { "д", "е" }, Flat(hb.ReadRollHBStr(hbstr)));
            // rows that are not numbers are left out
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_HBINT(Cs, hbint, T, obj, Rows("1", "2", "x", "3", "4", "5")));
            // The pair x, 3 is dropped whole, not only its bad half.
            Assert.Equal(new[] { "1", "2", "4", "5" }, Flat(hb.ReadRollHBInt(hbint)));
            // For ht only the key must be a number: 7 keeps its text value, and the pair y, z is
            // dropped.
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_HT(Cs, ht, T, obj, Rows("7", "семь", "y", "z")));
            Assert.Equal(new[] { "7", "семь" }, Flat(hb.ReadRoll_HT(ht)));
        }

        [Fact]
        public void ObjectXmlComesWithValuesAndFillsStructureGrid()
        {
            ulong cls = NewId(), o = NewId(), sub = NewId(), bin = NewId(), method = NewId(), text = NewId();
            // Val writes each value before the plan exists, and the plan then names those
            // parameter ids. The file and method values are written directly because Val has no
            // such types, and the text parameter gets no value at all.
            XElement num = Val(o, "Номер", 12), sum = Val(o, "Сумма", 2.5), side = Val(o, "Сторона", "ООО Ромашка");
            XElement date = Val(o, "Дата", T), signed = Val(o, "Подписан", true);
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_BIN(Cs, bin, T, "скан.pdf", new byte[] { 1 }, o));
            Assert.Equal(0, Cl_WRITE_PARAM.WRITE_PARAM_METHOD(Cs, method, T, "проверка.cs", new byte[] { 2 }, o));
            SaveObjects(Obj(o, "Договор", cls, num, sum, side, date, signed, Par(bin, "Скан", "bin"),
                Par(method, "Проверка", "method"), Par(text, "Примечание", "text"), Obj(sub, "Приложение", cls)));

            // READ_FILL_OBJECT returns the object's XML with each paramOb's text replaced by its
            // stored value, converted with the current culture as the expected Convert.ToString
            // calls show. Files and methods show their file names, and the text parameter keeps
            // the text the plan gave it.
            XElement filled = XElement.Parse(Cl_READ_FILL_OBJECT.READ_FILL_OBJECT(Cs, o.ToString()));
            // Ids are compared as text, so the lambda accepts both attribute strings and ulong
            // ids.
            Func<object, string> value = p => filled.Elements("paramOb").Single(e => (string)e.Attribute("id") == p.ToString()).Value;
            Assert.Equal("12", value(num.Attribute("id").Value));
            Assert.Equal(Convert.ToString(2.5), value(sum.Attribute("id").Value));
            Assert.Equal("ООО Ромашка", value(side.Attribute("id").Value));
            Assert.Equal(Convert.ToString(T), value(date.Attribute("id").Value));
            Assert.Equal("True", value(signed.Attribute("id").Value));
            Assert.Equal("скан.pdf", value(bin));
            Assert.Equal("проверка.cs", value(method));
            Assert.Equal("Нет значения", value(text));
            // An id far past any written one is not in the plan, and the error names it.
            var ex = Assert.Throws<ApplicationException>(() => Cl_READ_FILL_OBJECT.READ_FILL_OBJECT(Cs, (o + 1000000).ToString()));
            Assert.Contains("Объекта с кодом " + (o + 1000000) + " нет", ex.Message);

            // AllowUserToAddRows is off, so Rows.Count holds only filled rows.
            var grid = new DataGridView { AllowUserToAddRows = false };
            using (var form = new Form())
            {
                form.Controls.Add(grid);
                new Cl_FormGridViewForObject(ref grid, Cs).FormGridView(o.ToString(), 1);
                // Nine rows: the eight parameters first and the nested object last. Each row holds
                // a check box (true for parameters), a kind label, the type, the name and the id.
                Assert.Equal(9, grid.Rows.Count);
                Assert.Equal("Наименование", grid.Columns[3].HeaderText);
                DataGridViewRow first = grid.Rows[0], last = grid.Rows[8];
                Assert.Equal(new object[] { true, "параметр", "int", "parНомер", ulong.Parse((string)num.Attribute("id")) },
                    first.Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                Assert.Equal(new object[] { false, "О Б Ъ Е К Т", "obj", "Приложение", sub },
                    last.Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            }
        }

        [Fact]
        public void ObjectIsCompletedWithParametersOfItsClass()
        {
            ulong cls = NewId(), o = NewId(), s = NewId();
            string[] types = { "int", "float", "string", "datetime", "bit", "text", "bin", "method", "intList", "strList",
                "floatList", "hbstr", "hbint" };
            // The class has one parameter of each of the thirteen types; the object starts with an
            // int parameter of its own.
            SaveClasses(Class(cls, "Договор", types.Select(t => new XElement("param", new XAttribute("Name", "П_" + t),
                new XAttribute("id", NewId()), new XAttribute("type", t)))));
            XElement had = Val(o, "П_int", 41);
            SaveObjects(Obj(o, "Договор 1", cls, had));
            SaveSystemObjects(Obj(s, "Система", cls));

            // AddParametrToFunctionalObject adds to the object every class parameter it lacks,
            // with a default per type, and keeps the ones it has, with their id and value.
            new Cl_RefreshObject(Cs).AddParametrToFunctionalObject(o.ToString());
            XElement filled = XElement.Parse(Cl_READ_FILL_OBJECT.READ_FILL_OBJECT(Cs, o.ToString()));
            Dictionary<string, XElement> pars = filled.Elements("paramOb").ToDictionary(p => (string)p.Attribute("NameCl"));
            Assert.Equal(types.Length, pars.Count);
            Assert.Equal((string)had.Attribute("id"), (string)pars["П_int"].Attribute("id")); // the object's own is kept
            Assert.Equal("41", pars["П_int"].Value);
            Assert.Equal("0", pars["П_float"].Value);
            Assert.Equal("Нет значения", pars["П_string"].Value);
            Assert.Equal("False", pars["П_bit"].Value);
            Assert.Equal("нет.txt", pars["П_bin"].Value);
            Assert.Equal("нет.txt", pars["П_method"].Value);
            Assert.Equal("parП_text", (string)pars["П_text"].Attribute("Name"));
            Func<string, ulong> id = t => ulong.Parse((string)pars["П_" + t].Attribute("id"));
            // The added text parameter is registered to the object, and the row-table types start
            // with one row of 0, 0.
            Assert.Equal(o, ExchangeBD.Get_Parent_Param(Cs, id("text"), "text"));
            Assert.Equal(new[] { "0", "0" }, Flat(new Cl_Roll_HB(Cs).ReadRollHBStr(id("hbstr"))));
            Assert.Equal(new[] { "0", "0" }, Flat(new Cl_Roll_HB(Cs).ReadRollHBInt(id("hbint"))));
            var r = new Cl_READ_PARAM();
            r.ViborParamListType(Cs, id("floatList"));
            Assert.Equal("floatList", r.propVARVALUE_LIST_TYPE_VALUE);

            // For the system object the class parameters come back as its list, in class order,
            // after the leading entry that Skip(1) drops.
            new Cl_RefreshObject(Cs).AddParametrToSystemObject(s.ToString());
            var names = new CTransferRoll(Cs).ReadRollSysList(s.ToString()).Skip(1).Select(m => m.propNAME_LIST);
            Assert.Equal(types.Select(t => "П_" + t), names);
        }

        [Fact]
        public void MarkedParametersAreCopiedBetweenObjectsOfOneStructure()
        {
            // Both objects are built from the same template, so their parameters match by position
            // in name, type and idCl; only the ids differ.
            ulong cls = NewId(), src = NewId(), dst = NewId();
            ulong[] s = { NewId(), NewId(), NewId(), NewId(), NewId() }, d = { NewId(), NewId(), NewId(), NewId(), NewId() };
            Func<ulong, ulong[], XElement> obj = (id, p) => Obj(id, "Договор", cls, Par(p[0], "Номер", "int", 10),
                Par(p[1], "Сторона", "string", 11), Par(p[2], "Скан", "bin", 12), Par(p[3], "Проверка", "method", 13),
                Par(p[4], "Примечание", "text", 14));
            SaveObjects(obj(src, s), obj(dst, d));
            // Per object: the parameter ids, then the int, the string, the file name (its UTF-8
            // bytes are the file body), the method name (likewise) and the text.
            var values = new[] { Tuple.Create(s, 5, "Источник", "скан.pdf", "проверка.cs", "образец"),
                Tuple.Create(d, 0, "Нет", "нет.txt", "нет.txt", "пусто") };
            foreach (var v in values)
            {
                // The id arrays are compared by reference to find the owning object.
                ulong o = v.Item1 == s ? src : dst;
                Cl_WRITE_PARAM.WRITE_PARAM_INT(Cs, v.Item1[0], T, v.Item2, o);
                Cl_WRITE_PARAM.WRITE_PARAM_STRING(Cs, v.Item1[1], T, v.Item3, o);
                Cl_WRITE_PARAM.WRITE_PARAM_BIN(Cs, v.Item1[2], T, v.Item4, Encoding.UTF8.GetBytes(v.Item4), o);
                Cl_WRITE_PARAM.WRITE_PARAM_METHOD(Cs, v.Item1[3], T, v.Item5, Encoding.UTF8.GetBytes(v.Item5), o);
                Cl_WRITE_PARAM.WRITE_PARAM_TEXT(Cs, v.Item1[4], T, v.Item6, o);
            }

            // The list marks source parameters s[0], s[2] and s[3]. The int, file and method
            // values reach the destination's matching parameters, file bytes included, while the
            // unmarked string keeps its own value and the parameters stay owned by dst.
            new Cl_CopyObject(Cs).FormListObject(src.ToString(), dst.ToString(), new List<ulong> { s[0], s[2], s[3] });
            var r = new Cl_READ_PARAM();
            r.ViborParamInt(Cs, d[0]);
            Assert.Equal(5, r.propVARVALUE_INT);
            r.ViborParamString(Cs, d[1]);
            Assert.Equal("Нет", r.propVARVALUE_STRING); // not marked
            Assert.Equal("скан.pdf", ExchangeBD.GetTypeBinParam(Cs, d[2]));
            Assert.Equal(Encoding.UTF8.GetBytes("скан.pdf"), Cl_READ_PARAM.ViborParamBin(Cs, d[2]));
            Assert.Equal("проверка.cs", ExchangeBD.GetTypeMethodParam(Cs, d[3]));
            Assert.Equal(Encoding.UTF8.GetBytes("проверка.cs"), Cl_READ_PARAM.ViborParamBodyMethod(Cs, d[3]));
            Assert.Equal(dst, ExchangeBD.Get_Parent_Param(Cs, d[0], "int"));

            // Copy_ParamObject copies one value of the given type from one parameter to another.
            Assert.Equal(0, ExchangeBD.Copy_ParamObject(Cs, "text", s[4], d[4]));
            r.ViborParamText(Cs, d[4]);
            Assert.Equal("образец", r.propVARVALUE_TEXT);
        }

        [Fact]
        public void SystemObjectIsDeletedWithItsValues()
        {
            ulong cls = NewId(), keep = NewId(), del = NewId(), sub = NewId();
            // del holds two values and a nested object sub with one value of its own, so the
            // delete must reach nested values too.
            XElement code = Val(del, "Код", 3), name = Val(del, "Имя", "Касса"), date = Val(sub, "Дата", T);
            SaveSystemObjects(Obj(keep, "Остаётся", cls), Obj(del, "Удаляемый", cls, code, name, Obj(sub, "Часть", cls, date)));

            // DelObject takes the object out of the system plan and removes the values of its
            // parameters and of its nested objects, whose owners then read 0.
            new Cl_Del_SystemObject(Cs, del.ToString()).DelObject();
            Assert.Equal(new[] { keep }, new Cl_RollObj(Cs).ReadRollObj(1, 0).Select(r => r.propIdObj));
            Assert.Equal(0UL, ExchangeBD.Get_Parent_Param(Cs, ulong.Parse((string)code.Attribute("id")), "int"));
            Assert.Equal(0UL, ExchangeBD.Get_Parent_Param(Cs, ulong.Parse((string)name.Attribute("id")), "string"));
            Assert.Equal(0UL, ExchangeBD.Get_Parent_Param(Cs, ulong.Parse((string)date.Attribute("id")), "datetime"));
        }

        [Fact]
        public void ParameterTypesFillComboBoxAndList()
        {
            var combo = new ComboBox();
            using (var form = new Form())
            {
                form.Controls.Add(combo);
                // The box gets fourteen parameter types, shown by name with a long id as value:
                // position 6 is datetime with id 7.
                new Cl_LoadComboBoxType().RepaintComboboxType(ref combo, Cs);
                Assert.Equal(14, combo.Items.Count);
                Assert.Equal("int", combo.GetItemText(combo.Items[0]));
                combo.SelectedIndex = 6;
                Assert.Equal("datetime", combo.Text);
                Assert.Equal(7L, combo.SelectedValue);
            }
            // The same types as a list of rows: position 5 is bin with id 6, matching
            // DeleteParam's code 6, and ht comes last.
            List<Cl_RowRollClass> types = Cl_LoadComboBoxType.ReadRollClassFormirovParam(Cs);
            Assert.Equal("bin", types[5].propNameObj);
            Assert.Equal(6UL, types[5].propIdObj);
            Assert.Equal("ht", types.Last().propNameObj);
        }

        [Fact]
        public void HandbooksAreRebuiltFromPlans()
        {
            ulong cls = NewId(), a = NewId(), b = NewId(), c = NewId(), extra = NewId();
            // The system plan holds two objects and a parameter, the object plan one object; each
            // replaces the plan an earlier test left.
            SaveSystemObjects(Obj(a, "Система", cls, Par(NewId(), "Код", "int"), Obj(b, "Подсистема", cls)));
            SaveObjects(Obj(c, "Документ", cls));

            // FormSystReferenceBook rebuilds the system handbook from the plan: three rows, with
            // names taken from the plan.
            Assert.Equal(0, Cl_CommonFunction.FormSystReferenceBook(Cs));
            Assert.Equal(3L, Count("SELECT COUNT(*) FROM T_HB_SYSTEM_OBJECT"));
            Assert.Equal("Подсистема", Db.Scalar("SELECT NAME_OBJECT FROM T_HB_SYSTEM_OBJECT WHERE ID_OBJECT = @id", "@id", (long)b));
            // FormInfReferenceBook does the same for the object plan.
            Assert.Equal(0, Cl_CommonFunction.FormInfReferenceBook(Cs));
            Assert.Equal(1L, Count("SELECT COUNT(*) FROM T_HB_INFORM_OBJECT WHERE ID_OBJECT = @id", "@id", (long)c));

            // WRITE_OBJECT_TO_HB adds a row to handbook 1, the one of objects, giving two rows.
            // CLEAR_HAND_BOOK with 1 empties only that handbook; the system one keeps its three
            // rows.
            ExchangeBD.WRITE_OBJECT_TO_HB(Cs, (long)extra, "Ещё", 1);
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM T_HB_INFORM_OBJECT"));
            ExchangeBD.CLEAR_HAND_BOOK(Cs, 1);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM T_HB_INFORM_OBJECT"));
            Assert.Equal(3L, Count("SELECT COUNT(*) FROM T_HB_SYSTEM_OBJECT"));
        }

        [Fact]
        public void DocumentsInSectionsAreCounted()
        {
            ulong cls = NewId(), section = NewId(), d1 = NewId(), d2 = NewId(), loose = NewId();
            SaveObjects(Obj(section, "Раздел", cls, Par(NewId(), "Код", "int"), Obj(d1, "Приказ", cls), Obj(d2, "Отчёт", cls)),
                Obj(loose, "Письмо", cls));
            // A document nested in a section gives 1 and a top-level one gives 0. The section
            // counts its two nested objects but not its parameter, and an object with nothing
            // nested counts 0.
            Assert.Equal(1, Cl_CommonFunction.CHECK_DOCUMENT_INTO_SECTION(Cs, d1));
            Assert.Equal(0, Cl_CommonFunction.CHECK_DOCUMENT_INTO_SECTION(Cs, loose));
            Assert.Equal(2L, Cl_CommonFunction.CHECK_NUMBER_DOCUMENT_INTO_SECTION(Cs, section));
            Assert.Equal(0L, Cl_CommonFunction.CHECK_NUMBER_DOCUMENT_INTO_SECTION(Cs, loose));
        }

        [Fact]
        public void UserLoginIsRecordedFoundByLoginAndRemoved()
        {
            ulong user = NewId();
            string login = "user" + user;
            // Status 2 and an expiry 30 days ahead. The user id is found by login through both the
            // MelvaLix and the GaldaZa reader, one as ulong, the other as long, and an unknown
            // login gives 0.
            Cl_RELATE_LOG_USER.Insert_LOG_USER(Cs, user, login, "пароль", 2, DateTime.Today.AddDays(30));
            Assert.Equal(user, Cl_CommonFunction.Read_ID_USER_BY_LOGIN(Cs, login));
            Assert.Equal((long)user, GaldaZa.ReadBD.GET_ID_USER_BY_LOGIN(Cs, login));
            Assert.Equal(0UL, Cl_CommonFunction.Read_ID_USER_BY_LOGIN(Cs, "нет" + login));

            // After the delete the login is gone, and deleting the same user again throws with the
            // user's id in the message.
            Cl_RELATE_LOG_USER.Delete_LOG_USER(Cs, user);
            Assert.Equal(0UL, Cl_CommonFunction.Read_ID_USER_BY_LOGIN(Cs, login));
            var ex = Assert.Throws<ApplicationException>(() => Cl_RELATE_LOG_USER.Delete_LOG_USER(Cs, user));
            Assert.StartsWith("Delete_LOG_USER error.Пользователя с кодом " + user + " нет", ex.Message);
        }

        [Fact]
        public void AdministratorLogsInOnlyWithPasswordStatusAndTime()
        {
            ulong user = NewId();
            string login = "admin" + user;
            // AuthAdmin is true only with status 1, the password exactly as stored (a change of
            // case fails) and an expiry still ahead. Each new Insert_LOG_USER for the user takes
            // the place of the last one in what AuthAdmin reads.
            Cl_RELATE_LOG_USER.Insert_LOG_USER(Cs, user, login, "секрет", 1, DateTime.Today.AddDays(1));
            Assert.True(ExchangeBD.AuthAdmin(Cs, login, "секрет"));
            Assert.False(ExchangeBD.AuthAdmin(Cs, login, "Секрет"));
            Cl_RELATE_LOG_USER.Insert_LOG_USER(Cs, user, login, "секрет", 2, DateTime.Today.AddDays(1));
            Assert.False(ExchangeBD.AuthAdmin(Cs, login, "секрет")); // not an administrator
            Cl_RELATE_LOG_USER.Insert_LOG_USER(Cs, user, login, "секрет", 1, DateTime.Today.AddDays(-1));
            Assert.False(ExchangeBD.AuthAdmin(Cs, login, "секрет")); // past the time limit

            // Status codes map to names; an unknown code throws with the code in the message.
            Assert.Equal("Администратор", ExchangeBD.Get_USER_STATUS(Cs, 1));
            var ex = Assert.Throws<ApplicationException>(() => ExchangeBD.Get_USER_STATUS(Cs, 99));
            Assert.StartsWith("ViborUSER_STATUS error. Статуса пользователя 99 нет", ex.Message);
        }

        [Fact]
        public void SoundIsQueuedClearedAndRequestedByUdp()
        {
            string port;
            using (UdpClient udp = Listener(out port))
            {
                // A sound number taken from the new id, in 300..1299.
                int sound = 300 + (int)(NewId() % 1000);
                // WRITE_QUEUE_SOUND stores number, port and address as one row, and
                // Delete_Queue_Sound empties the whole table.
                Assert.Equal(0, Cl_CommonFunction.WRITE_QUEUE_SOUND(Cs, sound, int.Parse(port), "127.0.0.1"));
                Assert.Equal(1L, Count("SELECT COUNT(*) FROM T_QUEUE_SOUND WHERE NUMBER_SOUND = @n AND PORT = @p AND IP_ADDRESS = '127.0.0.1'",
                    "@n", sound, "@p", int.Parse(port)));
                Cl_CommonFunction.Delete_Queue_Sound(Cs);
                Assert.Equal(0L, Count("SELECT COUNT(*) FROM T_QUEUE_SOUND"));

                // QuerySoundSendUDP sends one datagram to the first address and port. It holds
                // byte 3, the sound number as two bytes in BitConverter's order, the four bytes of
                // the second address, and its port in two bytes.
                Cl_CommonFunction.QuerySoundSendUDP(sound, "127.0.0.1", port, "127.0.0.2", "4567");
                byte[] n = BitConverter.GetBytes((ushort)sound), listen = BitConverter.GetBytes((ushort)4567);
                Assert.Equal(new byte[] { 3, n[0], n[1], 127, 0, 0, 2, listen[0], listen[1] }, Receive(udp));
            }
        }

        [Fact]
        public void EventJournalRecordIsWrittenSignalledAndRead()
        {
            string port;
            using (UdpClient udp = Listener(out port))
            {
                // Write_Event_Journal stores the record, returns its positive id and sends that id
                // to the port as byte 9 followed by the four bytes of the int in BitConverter's
                // order.
                int id = Cl_CommonFunction.Write_Event_Journal(Cs, 7, "Вход в систему", NewId(), "127.0.0.1", port);
                Assert.True(id > 0);
                byte[] b = BitConverter.GetBytes(id);
                Assert.Equal(new byte[] { 9, b[0], b[1], b[2], b[3] }, Receive(udp));
                // The text read back ends with " >> " and the event's name.
                Assert.EndsWith(" >> Вход в систему", Cl_CommonFunction.Read_Event_Journal(Cs, id));
            }
            // An id that does not exist returns an error string with code -2 rather than throwing.
            Assert.Equal("Ошибка считывания журнала -2", Cl_CommonFunction.Read_Event_Journal(Cs, -1));
        }

        [Fact]
        public void ConnectionTestAnswersOnlyForReachableDatabase()
        {
            // TestConnectBD gives a positive number for the test database and 0 when no database
            // answers. Port 1 and the three-second timeout keep the failing case short.
            Assert.True(Cl_CommonFunction.TestConnectBD(Cs) > 0);
            Assert.Equal(0UL, Cl_CommonFunction.TestConnectBD("Data Source=127.0.0.1,1;Initial Catalog=x;User ID=x;Password=x;Connect Timeout=3"));
        }

        [Fact]
        public void EventLogIsReadByFilterAndPrintedToFile()
        {
            ulong user = NewId();
            // The user gets a login so that the log can show it next to the id.
            Cl_RELATE_LOG_USER.Insert_LOG_USER(Cs, user, "log" + user, "пароль", 2, DateTime.Today.AddDays(1));
            string port;
            int first, second;
            // The listener takes the datagrams that Write_Event_Journal sends to the port; they
            // are not read here.
            using (UdpClient udp = Listener(out port))
            {
                first = Cl_CommonFunction.Write_Event_Journal(Cs, 11, "Открытие работы", user, "127.0.0.1", port);
                second = Cl_CommonFunction.Write_Event_Journal(Cs, 12, "Закрытие работы", user, "127.0.0.1", port);
            }
            var roll = new CTransferRoll(Cs);
            // ReadRollLog filters by a time window, an event code (11 picks the first record, 0
            // takes all) and a user; the window of the next day finds nothing.
            List<Cl_Roll_Log> log = roll.ReadRollLog(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), 11, (long)user);
            Assert.Equal(new[] { first }, log.Select(l => l.propID_RJ));
            Assert.Equal("Открытие работы", log[0].propNAME_EVENT);
            // The user is shown as the login followed by the id in brackets.
            Assert.Equal("log" + user + " (" + user + ")", log[0].propNAME_ID_USER);
            Assert.Equal(new[] { first, second },
                roll.ReadRollLog(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), 0, (long)user).Select(l => l.propID_RJ));
            Assert.Empty(roll.ReadRollLog(DateTime.Today.AddDays(1), DateTime.Today.AddDays(2), 0, (long)user));

            string dir = Path.Combine(Path.GetTempPath(), "melvalix-log-" + user);
            Directory.CreateDirectory(dir);
            try
            {
                // LogPrint writes one file named LogFile_..._.txt into the folder in the 1251 code
                // page, with one line per record of the user. The last line ends with event name,
                // login, user id and record id joined by " = ".
                roll.LogPrint((long)user, dir + Path.DirectorySeparatorChar);
                string[] lines = File.ReadAllLines(Directory.GetFiles(dir, "LogFile_*_.txt").Single(), Encoding.GetEncoding(1251));
                Assert.Equal(2, lines.Length);
                Assert.EndsWith(" = Закрытие работы = log" + user + " = " + user + " = " + second, lines[1]);
            }
            finally
            {
                // The temporary folder is removed whether the assertions pass or not.
                Directory.Delete(dir, true);
            }
        }

        // The master list (id MasterList) with its lists of users, databases, subsystems (ФП) and works
        private static ulong[] SaveMasterList()
        {
            // Builds the system plan of a master list with id 500 and four list objects. The
            // master list points at them through int parameters, so their ids must fit an int.
            ulong cls = NewId(), users = NewId(), dbs = NewId(), fps = NewId(), works = NewId();
            ulong u1 = NewId(), u2 = NewId(), db = NewId(), fp1 = NewId(), fp2 = NewId(), w1 = NewId(), w2 = NewId();
            // A user object is named by the first word of the full name and carries a registration
            // time, an access limit one year on and a status code.
            Func<ulong, string, int, XElement> user = (id, fio, status) => Obj(id, fio.Split(' ')[0], cls, Val(id, "ФИО", fio),
                Val(id, "Дата регистрации", T), Val(id, "Предельная дата доступа", T.AddYears(1)),
                Val(id, "Код статуса пользователя", status));
            // A subsystem carries its registration time, an access flag and a code made from the
            // flag.
            Func<ulong, string, int, XElement> fp = (id, name, access) => Obj(id, name, cls, Val(id, "Время регистрации", T),
                Val(id, "Блокировка доступа", access), Val(id, "Код ФС", "К-" + access));
            // A work lists both subsystems by id, joined with ';'.
            Func<ulong, string, XElement> work = (id, name) => Obj(id, name, cls, Val(id, "Наименование", "Работа " + name),
                Val(id, "Дата открытия", T), Val(id, "Режим", "Ежедневно"), Val(id, "Список ФП", fp1 + ";" + fp2),
                Val(id, "Сведения", "Сведения " + name));
            SaveSystemObjects(
                Obj(MasterList, "Мастер-список", cls, Val(MasterList, "Список_пользователей", (int)users),
                    Val(MasterList, "Список_БД", (int)dbs), Val(MasterList, "Список_ФП", (int)fps),
                    Val(MasterList, "Список_работ", (int)works)),
                Obj(users, "Пользователи", cls, user(u1, "Иванов Иван Иванович", 2), user(u2, "Петров", 1)),
                Obj(dbs, "Базы", cls, Obj(db, "Склад", cls, Val(db, "Наименование", "База склада"),
                    Val(db, "Строка подключения", "Data Source=склад"))),
                Obj(fps, "Подсистемы", cls, fp(fp1, "Касса", 1), fp(fp2, "Учёт", 0)),
                Obj(works, "Работы", cls, Val(works, "Ссылки", w1 + ";" + w2), work(w1, "приёмки"), work(w2, "отгрузки")));
            // The returned ids: two users, the database, two subsystems and two works, in that
            // order.
            return new[] { u1, u2, db, fp1, fp2, w1, w2 };
        }

        [Fact]
        public void MasterListAndItsUsersAreRead()
        {
            ulong[] ids = SaveMasterList();
            var roll = new CTransferRoll(Cs);
            string master = MasterList.ToString();
            // The lists of the master list come by parameter name, in plan order, after a leading
            // entry for all lists.
            Assert.Equal(new[] { "Все списки", "Список_пользователей", "Список_БД", "Список_ФП", "Список_работ" },
                roll.ReadRollSysList(master).Select(m => m.propNAME_LIST));

            // ReadRollUserN with 0 and an empty text reads every user. The full name splits into
            // surname, name and patronymic, with Нет for missing parts, and the status becomes a
            // type name: 2 for a user, 1 for an administrator.
            List<ClUserForList> users = roll.ReadRollUserN(0, "", master);
            Assert.Equal(new[] { (long)ids[0], (long)ids[1] }, users.Select(u => u.propID_USER));
            Assert.Equal(new[] { "Иванов", "Иван", "Иванович" }, new[] { users[0].propSURNAME, users[0].propNAME_USER, users[0].propPATRONYMIC });
            Assert.Equal(new[] { "Петров", "Нет", "Нет" }, new[] { users[1].propSURNAME, users[1].propNAME_USER, users[1].propPATRONYMIC });
            Assert.Equal(T, users[0].propDATEREG);
            Assert.Equal(T.AddYears(1), users[0].propDATELIMIT);
            Assert.Equal(new[] { "Пользователь", "Администратор" }, users.Select(u => u.propTYPE_USER));

            // The drop-down list puts an entry for all users before the surnames; the list box
            // gives ids only.
            Assert.Equal(new[] { "Все пользователи", "Иванов", "Петров" }, roll.ReadRollUserForListDropDown(master).Select(u => u.propNAME));
            Assert.Equal(new[] { (long)ids[0], (long)ids[1] }, roll.ReadListUserForListBox(master).Select(u => u.propID_USER));

            // an object that the plan does not hold
            var ex = Assert.Throws<ApplicationException>(() => roll.ReadRollSysList("1"));
            // Object 1 is not in the plan, and the error names it.
            Assert.StartsWith("ReadRollSysList: 1 error.>>Объекта с кодом 1 нет", ex.Message);
        }

        [Fact]
        public void DatabasesAndSubsystemsOfMasterListAreRead()
        {
            ulong[] ids = SaveMasterList();
            var roll = new CTransferRoll(Cs);
            string master = MasterList.ToString();
            Cl_RowRollBD db = roll.ReadRollBD().Single(); // the master list of the setting MasterList
            // Short name, full name, connection string and id come from the database object's
            // name, its two parameters and its id.
            Assert.Equal(new object[] { "Склад", "База склада", "Data Source=склад", ids[2] },
                new object[] { db.propShortNameBD, db.propNameBD, db.propStrConnect, db.propIdBD });
            Assert.Equal(new[] { (long)ids[2] }, roll.ReadRollBDforList(master).Select(b => b.propID_BD));

            // The subsystem list begins with an entry for all. The page rows turn the access flag
            // into text with the flag in brackets, and take the code and time from their
            // parameters.
            Assert.Equal(new[] { "Все подсистемы", "Касса", "Учёт" }, roll.ReadRollFP(master).Select(f => f.propNAME_FP));
            List<Cl_FP_PageListFP> page = roll.ReadRollFPforPage(master);
            Assert.Equal(new[] { "Доступ разрешен (1)", "Нет доступа (0)" }, page.Select(f => f.propACCESS));
            Assert.Equal(new[] { "К-1", "К-0" }, page.Select(f => f.propKODFP));
            Assert.Equal(T, page[0].propDATEREG);
            Assert.Equal((long)ids[4], page[1].propID_FP);
        }

        [Fact]
        public void WorksOfMasterListAreReadAndFillGrid()
        {
            ulong[] ids = SaveMasterList();
            var roll = new CTransferRoll(Cs);
            string master = MasterList.ToString();
            // Work rows take their name from the Наименование parameter, not from the object's
            // name, and keep id, opening date and regime.
            List<Cl_Work_For_List> works = roll.ReadRollWork(master);
            Assert.Equal(new[] { (long)ids[5], (long)ids[6] }, works.Select(w => w.propID_WORK));
            Assert.Equal(new[] { "Работа приёмки", "Работа отгрузки" }, works.Select(w => w.propNAME_WORK));
            Assert.Equal(T, works[0].propDATEREG);
            Assert.Equal("Ежедневно", works[1].propREGIME);
            Assert.Equal(new[] { "Все работы", "Работа приёмки", "Работа отгрузки" }, roll.ReadListWork(master).Select(w => w.propNAME_WORK));
            // The subsystem list of the first work comes back as the string it was written as.
            Assert.Equal(ids[3] + ";" + ids[4], ExchangeBD.Get_LIST_FP_WORK(Cs, ids[5].ToString()));
            Assert.Equal("Сведения отгрузки", ExchangeBD.Get_INFORMATION_WORK(Cs, ids[6].ToString()));

            var grid = new DataGridView { AllowUserToAddRows = false };
            using (var form = new Form())
            {
                form.Controls.Add(grid);
                // The grid gets one row per work, with the name in column 0 and the date in column
                // 1, a regime column and a hidden fourth column.
                new Cl_FormGridViewForListWork(ref grid, Cs).FormGridView(master, 0);
                Assert.Equal(2, grid.Rows.Count);
                Assert.Equal("Работа отгрузки", grid.Rows[1].Cells[0].Value);
                Assert.Equal(T, grid.Rows[0].Cells[1].Value);
                Assert.Equal("Режим", grid.Columns[2].HeaderText);
                Assert.False(grid.Columns[3].Visible);
            }
        }

        [Fact]
        public void ApplicationsUsersAndWorksAreLinkedAndUnlinked()
        {
            ulong app = NewId(), fp1 = NewId(), fp2 = NewId(), user = NewId(), db = NewId(), work = NewId();
            // Inserting the same link twice keeps one row; Delete_APP_FP removes every link of the
            // application.
            Cl_RELATE_APP_FP.Insert_APP_FP(Cs, app, fp1);
            Cl_RELATE_APP_FP.Insert_APP_FP(Cs, app, fp2);
            Cl_RELATE_APP_FP.Insert_APP_FP(Cs, app, fp1); // a link is kept once
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM T_APP_FP WHERE ID_APP = @id", "@id", (long)app));
            Cl_RELATE_APP_FP.Delete_APP_FP(Cs, app);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM T_APP_FP WHERE ID_APP = @id", "@id", (long)app));

            // Links are counted per database, so the delete by database removes both users' links.
            Cl_RELATE_USER_BD.Insert_USER_BD(Cs, (long)user, (long)db);
            Cl_RELATE_USER_BD.Insert_USER_BD(Cs, (long)user + 1, (long)db);
            Assert.Equal(2L, Count("SELECT COUNT(*) FROM T_USER_BD WHERE ID_BD = @id", "@id", (long)db));
            Cl_RELATE_USER_BD.Delete_USER_BD(Cs, (long)db);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM T_USER_BD WHERE ID_BD = @id", "@id", (long)db));

            // A work's subsystem link is read straight from T_WORK_FP.
            Cl_RELATE_WORK_FP.Insert_WORK_FP(Cs, work, fp1);
            Assert.Equal((long)fp1, Convert.ToInt64(Db.Scalar("SELECT ID_FP FROM T_WORK_FP WHERE ID_WORK = @id", "@id", (long)work)));
            Cl_RELATE_WORK_FP.Delete_WORK_FP(Cs, work);
            Assert.Equal(0L, Count("SELECT COUNT(*) FROM T_WORK_FP WHERE ID_WORK = @id", "@id", (long)work));
        }
    }
}

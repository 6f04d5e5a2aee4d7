/*
 * Tests single jobs of both libraries, GaldaZa and MelvaLix, each against the database:
 * identifiers, objects of operations and their XML structure, resources of operations, the pay of
 * a post, the journal, and how a refusal by the database reaches the caller. Each test makes its
 * own rows with fresh ids from the shared helpers and reads them back through the libraries' own
 * read calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GaldaZa;
using MelvaLix;
using Xunit;
using static Tests.Make;

namespace Tests
{
    // Jobs of both libraries against the database (PostgreSQL behind the SQL Server stand-in)
    public class DatabaseTests
    {
        private static readonly string Cs = Db.ConnectionString;

        [Fact]
        public void EachCallGivesNewIdentifier()
        {
            // Both libraries draw on one sequence, so ids taken in turns from each still rise
            // strictly.
            ulong first = Cl_CommonFunc.GetIdentifier(Cs);
            ulong second = ExchangeBD.GetIdentifier(Cs);
            ulong third = Cl_CommonFunc.GetIdentifier(Cs);
            Assert.True(first > 0);
            Assert.True(second > first);
            Assert.True(third > second);
        }

        [Fact]
        public void ObjectOfOperationIsCreatedListedAndItsStructureChanged()
        {
            long id = NewId();
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_OBJECT(Cs, id, "Корпус", 77));

            // The list holds only objects of the kind number given at insert (77, not 78); its
            // first entry is a placeholder.
            List<Cl_RowNameId> roll = Cl_OBJECT_OPERATION.ReadRollObject(Cs, 77);
            Assert.Equal("Выбор объекта", roll[0].propNameObj);
            Assert.Contains(roll, r => r.propIdObj == id && r.propNameObj == "Корпус");
            Assert.DoesNotContain(Cl_OBJECT_OPERATION.ReadRollObject(Cs, 78), r => r.propIdObj == id);

            // The structure is XML whose root carries the object's Name and its id.
            XElement root = XElement.Parse(Cl_OBJECT_OPERATION.READ_STRUCTURE_OBJECT(Cs, id));
            Assert.Equal("Корпус", (string)root.Attribute("Name"));
            Assert.Equal(id, (long)root.Attribute("id"));

            // A subobject shows up as a vroot child; its id is read from the XML so that the node
            // can be renamed.
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_SUBOBJECT(Cs, id, id, "Крышка", 77));
            XElement child = XElement.Parse(Cl_OBJECT_OPERATION.READ_STRUCTURE_OBJECT(Cs, id)).Elements("vroot").Single();
            Assert.Equal("Крышка", (string)child.Attribute("Name"));

            Assert.Equal(0, Cl_OBJECT_OPERATION.EDIT_NODE_FROM_GRAPH(Cs, id, (long)child.Attribute("id"), "Дно"));
            child = XElement.Parse(Cl_OBJECT_OPERATION.READ_STRUCTURE_OBJECT(Cs, id)).Elements("vroot").Single();
            Assert.Equal("Дно", (string)child.Attribute("Name"));
            // a node that the tree does not hold is not renamed
            Assert.Equal(-1, Cl_OBJECT_OPERATION.EDIT_NODE_FROM_GRAPH(Cs, id, id + 1000000, "Нет"));
        }

        [Fact]
        public void ResourcesOfOperationAreAddedAndListedAlsoOverChain()
        {
            long proc1 = NewId(), proc2 = NewId(), operation1 = NewId(), operation2 = NewId();
            // The name is stored trimmed of its spaces.
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, proc1, operation1, " Станок ", "ч", 1.5, 2.5, 1));
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, proc2, operation2, "Станок", "ч", 1, 2, 0));
            Assert.Equal(0, Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(Cs, proc2, operation2, "Оператор", "чел", 1, 1, 0));

            // '@'-joined: name, unit, then the two amounts in reverse order of the call (2.5
            // before 1.5) to four places, a positive id, and the last flag.
            string[] row = Cl_OBJECT_OPERATION.StringListRESOURCE_OPERATION(Cs, operation1.ToString()).Split('@');
            Assert.Equal(new[] { "Станок", "ч", string.Format("{0:f4}", 2.5), string.Format("{0:f4}", 1.5) }, row.Take(4));
            Assert.True(long.Parse(row[4]) > 0);
            Assert.Equal("1", row[5]);

            // Over a '='-joined chain, each distinct name@unit appears once, sorted by name and
            // '$'-joined; Станок of both processes merges.
            Assert.Equal("Оператор@чел$Станок@ч",
                Cl_OBJECT_OPERATION.StringListRESOURCE_OPERATION_FOR_CHAIN(Cs, proc1 + "=" + proc2));
            Assert.Equal("Станок@ч", Cl_OBJECT_OPERATION.StringListRESOURCE_OPERATION_FOR_CHAIN(Cs, proc1.ToString()));
        }

        [Fact]
        public void PayOfRoleComesAsMinEqualsMax()
        {
            long post = NewPost("Инженер");
            Db.Scalar("UPDATE T_POST SET PAY_FROM_POSITION = @min, PAY_FROM_POSITION_UP = @max WHERE ID_POST = @id",
                "@min", 25000.0, "@max", 40000.5, "@id", post);

            // Both amounts come with two decimals as min=max; a post that does not exist gives
            // "0".
            Assert.Equal("25000.00=40000.50", Cl_REPORT_AUX_DOP.GET_PAY_ROLE(Cs, post));
            Assert.Equal("0", Cl_REPORT_AUX_DOP.GET_PAY_ROLE(Cs, post + 1000000));
        }

        [Fact]
        public void ApmkJournalIsCleared()
        {
            // A successful write returns a positive value.
            Assert.True(MelvaLix.Cl_CommonFunction.Write_Event_Journal(Cs, 1, "Вход в систему", 5, "127.0.0.1", "9") > 0);
            Assert.NotEqual(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM APMK_JOURNAL")));

            // The whole journal is emptied, as the COUNT(*) over all rows checks.
            new Cl_Clear_APMK_JOURNAL(Cs).Clear_APMK_JOURNAL();
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM APMK_JOURNAL")));
        }

        [Fact]
        public void RefusalOfDatabaseReachesCallerAsItsOwnError()
        {
            long id = NewId();
            Cl_OBJECT_OPERATION.INSERT_OBJECT(Cs, id, "Корпус", 77);
            // A second object with the same id makes the call throw an ApplicationException whose
            // message starts with the method's name.
            var ex = Assert.Throws<ApplicationException>(() => Cl_OBJECT_OPERATION.INSERT_OBJECT(Cs, id, "Другой", 77));
            // Mono's SqlException.Message gives the database's message twice, one a line
            Assert.StartsWith("INSERT_OBJECT error. Объект с кодом " + id + " уже есть", ex.Message);
            // the object stays as it was
            Assert.Equal("Корпус", (string)XElement.Parse(Cl_OBJECT_OPERATION.READ_STRUCTURE_OBJECT(Cs, id)).Attribute("Name"));
        }
    }
}

/*
 * Takes the connection string from the first argument or else from the ENTERPRISE_CONNECTION
 * environment variable, then calls the database jobs of MelvaLix and GaldaZa in a fixed order and
 * writes each result to the console. Identifiers drawn from Cl_CommonFunc.GetIdentifier are kept
 * in locals and passed on to the later calls: the object is inserted before its subobject, its
 * structure and its resource operation, and the post is inserted before its pay is read. It
 * returns 0 after the last step and 2 when no connection string is given.
 */
using System;
using GaldaZa;

namespace Example
{
    // Runs a few jobs of MelvaLix and GaldaZa against the database whose connection string it is given
    // (the one that ./start-db.sh prints) and prints what they return.
    public static class Program
    {
        public static int Main(string[] args)
        {
            // An empty first argument is not replaced by the variable: it reaches the check below
            // and ends the run with 2.
            string cs = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("ENTERPRISE_CONNECTION");
            if (string.IsNullOrEmpty(cs))
            {
                Console.Error.WriteLine("usage: mono Example.exe \"<connection string>\"   (./start-db.sh prints it)");
                return 2;
            }

            Console.WriteLine("Version of the database: " + Cl_OBMEN_DAY.GetNameVERSION(cs));
            Console.WriteLine("MelvaLix new identifier: " + MelvaLix.ExchangeBD.GetIdentifier(cs));
            long idObject = (long)Cl_CommonFunc.GetIdentifier(cs);
            Console.WriteLine("GaldaZa new identifier: " + idObject);

            Console.WriteLine("Object created: " + Cl_OBJECT_OPERATION.INSERT_OBJECT(cs, idObject, "Станок", 1));
            Cl_OBJECT_OPERATION.INSERT_SUBOBJECT(cs, idObject, idObject, "Шпиндель", 1);
            Console.WriteLine("Its structure: " + Cl_OBJECT_OPERATION.READ_STRUCTURE_OBJECT(cs, idObject));
            foreach (Cl_RowNameId row in Cl_OBJECT_OPERATION.ReadRollObject(cs, 1))
                Console.WriteLine("  object of type 1: " + row.propIdObj + " " + row.propNameObj);

            long idProc = (long)Cl_CommonFunc.GetIdentifier(cs);
            Cl_OBJECT_OPERATION.INSERT_RESOURCE_OPERATION(cs, idProc, idObject, "Время наладки", "мин", 5, 15, 1);
            Console.WriteLine("Resources of the operation: " + Cl_OBJECT_OPERATION.StringListRESOURCE_OPERATION(cs, idObject.ToString()));
            Console.WriteLine("Resources over the chain: " + Cl_OBJECT_OPERATION.StringListRESOURCE_OPERATION_FOR_CHAIN(cs, idProc.ToString()));

            long idPost = (long)Cl_CommonFunc.GetIdentifier(cs);
            WriteBD.INSERT_POST(cs, new CL_POST { propID_POST = idPost, propNAME_POST = "Технолог", propDATE_CREATE = DateTime.Today, propNUMBER_VACANCY = 1 });
            Console.WriteLine("Pay of the new post (min=max): " + Cl_REPORT_AUX_DOP.GET_PAY_ROLE(cs, idPost));
            Console.WriteLine("Model time 93665 s: " + Cl_MODEL_AUXILIARY.TransformTime("93665"));
            return 0;
        }
    }
}

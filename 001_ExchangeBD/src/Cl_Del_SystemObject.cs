/*
 * Removes one system object from the stored XML plan and deletes its parameter values. DelObject
 * reads plan 1 as SQL XML and finds the element whose id attribute equals the given id. For each
 * paramOb descendant, it maps the type attribute to a numeric code and calls
 * ExchangeBD.DeleteParam. It then detaches the element and writes the reduced plan back through
 * ClWritePlanSystemObj.UpdatePlan. Every exception is caught and shown in a message box together
 * with the step counter, so callers get no exception.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Xml;
using System.Data;


namespace MelvaLix
{
    public class Cl_Del_SystemObject
    {
        string connectionString;
        string ID_Object;
        string DirWork = "";


        public Cl_Del_SystemObject(string connectionString, string pID_Object)
        {
            this.connectionString = connectionString;
            this.ID_Object = pID_Object;
        }

        public void DelObject()
        {
            // Step marker, updated as the method advances; the message box prints the last value
            // so a failure can be placed, e.g. "Err DelSystemObject - 3 ..." for a failed lookup.
            int i = 0;
            try
            {
                i = 1; //загружаем  

                XDocument xdoc = null;
                SqlConnection myConn = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_PLAN_SYSTEM_OBJ", myConn);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parKOD_PLAN_SYSTEM_OBJ", SqlDbType.Int, 4));
                myCommand.Parameters["@parKOD_PLAN_SYSTEM_OBJ"].Value = 1;

                myConn.Open();
                // SingleRow yields at most one row. If no row comes back, xdoc stays null and the
                // XPath call below throws while i is still 3.
                SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);

                i = 2;
                while (myReader.Read())
                {
                    SqlXml xmlPlanSystemObj = myReader.GetSqlXml(0);
                    XmlReader reader1 = xmlPlanSystemObj.CreateReader();
                    xdoc = XDocument.Load(reader1);
                }
                i = 3;
                myReader.Close();
                myConn.Close();

                string strTypeParam = "";
                int KodType = 0;
                string valueType = "";
                UInt64 uInt_value_id = 0;
                string pName = "";
                string pXPath = string.Format("//*[@id=\"{0}\"]", ID_Object);
                XElement el = xdoc.XPathSelectElement(pXPath);
                // Descendants walks every nested level, so paramOb elements inside nested children
                // are deleted too.
                foreach (XElement element in el.Descendants())
                {
                    i = 4;
                    pName = element.Name.ToString();
                    // Read for every descendant, not only paramOb, so any descendant without a
                    // type attribute throws and is reported as step 4.
                    strTypeParam = element.Attribute("type").Value;

                    if (pName == "paramOb")
                    {
                        valueType = element.Attribute("id").Value;
                        // Convert.ToUInt64 throws on a non-numeric or negative id.
                        uInt_value_id = Convert.ToUInt64(valueType);


                        i = 5;
                        // Example: type "datetime" gives KodType 7, which goes to DeleteParam with
                        // the parsed id.
                        switch (strTypeParam)
                        {
                            case "int": KodType = 1; break;
                            case "float": KodType = 2; break;
                            case "string": KodType = 3; break;
                            case "bit": KodType = 4; break;
                            case "text": KodType = 5; break;
                            case "bin": KodType = 6; break;
                            case "datetime": KodType = 7; break;
                            case "method": KodType = 8; break;
                            case "intList": KodType = 9; break;
                            case "strList": KodType = 10; break;
                            case "floatList": KodType = 11; break;
                            // An unknown type leaves the method at once. Parameters deleted so far
                            // stay deleted, while the element stays in the plan and nothing is
                            // written back.
                            default: return;
                        }

                        ExchangeBD.DeleteParam(connectionString, KodType, uInt_value_id);
                    }
                }

                i = 6; //удаляем в структуре найденные объекты
                // Detaching the element removes its whole subtree, so the XML string built next no
                // longer contains the object.
                el.Remove();

                i = 7; //формируем XML-строку
                {
                    string PlanSystemObj = xdoc.ToString();
                    i = 8; //пишем в базу данных
                    {

                        ClWritePlanSystemObj WritePlSysObj = new ClWritePlanSystemObj(connectionString);
                        i = 9;
                        // The plan row was just read, so the update procedure is used rather than
                        // the insert.
                        WritePlSysObj.UpdatePlan(PlanSystemObj);
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Err DelSystemObject - " + Convert.ToString(i) + "  " + ex.Message);
            }

        }



    }
}

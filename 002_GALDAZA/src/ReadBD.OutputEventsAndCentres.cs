/*
 * Runs two SQL Server stored procedures and flattens their results into delimited strings.
 * StringListOutputEventDop passes an event name and joins each row's two columns with "$" and
 * separates rows with "#". StringListCenter passes a run id, loads the one XML value returned and
 * joins each center's three attributes with "#" and separates records with "$", so the two methods
 * use the delimiters in opposite roles. Both turn a SqlException into an ApplicationException
 * whose message carries the step counter i.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Linq;
using System.Data;
using System.Data.SqlClient;


namespace GaldaZa
{
    public partial class ReadBD
    {
        /// <summary>
        /// Returns "" when the procedure yields no rows; for example, rows (A,B) and (NULL,C) give
        /// "A$B#-$C".
        /// </summary>
        public static String StringListOutputEventDop(String pConnectionString, String pNameEvent)
        {

            // The step counter is reported in the error message and is already 1 before any
            // database work starts.
            int i = 0;
            String Str = "";
            
            try
            {
                i = 1;

                //Команда для вывода выходов из события
                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_LIST_OUTPUT_EVENT_FOR_CHECKLIST_dop", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                //Добавление параметров
                myCommand.Parameters.Add(new SqlParameter("@parNAME_EVENT", SqlDbType.VarChar, 150));
                // The parameter is declared as VarChar of 150, and the event name is passed as
                // given.
                myCommand.Parameters["@parNAME_EVENT"].Value = pNameEvent;

                // The using block disposes the connection when the block ends, even if reading
                // throws; myConn and myConnection are the same object.
                using (SqlConnection myConn = myConnection)
                {
                    //Открытие соединения
                    myConnection.Open();

                     SqlDataReader myReaderX;
                    //Выполнения запроса
                    myReaderX = myCommand.ExecuteReader();

                    // Вывод результата
                    while (myReaderX.Read())
                    {
                        // Both fields are reset for every row, so a value from one row never
                        // carries over into the next.
                        string NoteProcess = "";
                        string NoteEvent = "";
                        // 0 id  выхода
                        if (myReaderX.IsDBNull(0))
                        {
                            // NULL becomes "-", so each record always has exactly two fields
                            // around its "$".
                            NoteProcess = "-";
                        }
                        else
                        {
                            NoteProcess = myReaderX.GetString(0);
                        }
                        // 1 Тег
                        if (myReaderX.IsDBNull(1))
                        {
                            NoteEvent = "-";
                        }
                        else
                        {
                            NoteEvent = myReaderX.GetString(1);
                        }
                        // The "#" is added only before the second and later records, so the result
                        // has no leading or trailing "#".
                        if (Str != "")
                        {
                            Str = Str + "#";
                        }
                        Str = Str + NoteProcess + "$" + NoteEvent;
                    }
                    myReaderX.Close();

                }
                return Str;
            }
            catch (SqlException p)
            {
                // Only SqlException is wrapped here, and any other exception passes up unchanged.
                string str1 = "valtavanSP_GET_LIST_INPUT_EVENT_FOR_CHECKLIST: " + Convert.ToString(i) + " error.>>" + p.Message;
                throw new System.ApplicationException(str1);
            }
        }

        public static String StringListCenter(String pConnectionString, String pID_RUN)
        {
            // The step counter is 1 before opening the connection, 2 after the query returns and 5
            // after the rows are read, and the error message reports how far the method got.
            int i = 0;
            String Str = "";
            XElement CapPlan = null;
            try
            {
                i = 1; // Команда для вывода центров затрат на прогон
                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_CENTER_RUN", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add(new SqlParameter("@parID_RUN", System.Data.SqlDbType.VarChar, 15));
                myCommand.Parameters["@parID_RUN"].Value = pID_RUN;

                using (SqlConnection myConn = myConnection)
                {
                    //Открытие соединения
                    myConnection.Open(); 
                    SqlDataReader myReaderX;
                    
                    //Выполнения запроса
                    myReaderX = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    i = 2;
                    // SingleRow asks for at most one row; if more arrive, the loop keeps the XML
                    // from the last row it read.
                    while (myReaderX.Read())
                    {
                        // Column 0 is read as SqlXml and parsed through an XmlReader into an
                        // XElement tree.
                        System.Data.SqlTypes.SqlXml xmlR = myReaderX.GetSqlXml(0);
                        XmlReader treeXML = xmlR.CreateReader();
                        CapPlan = XElement.Load(treeXML);
                    }
                    i = 5;
                    myReaderX.Close();
                }

                // Descendants finds center elements at any depth, in document order.
                var centerXml =
                    from elemC in CapPlan.Descendants("center")
                    select elemC;

                foreach (var workCenter in centerXml)
                {
                    // Each center needs the idRole, NameRole and NumberRes attributes, because
                    // Attribute returns null when one is absent.
                    string IdWorkCenter = workCenter.Attribute("idRole").Value;
                    string NameCenter = workCenter.Attribute("NameRole").Value;

                    string NumberWorker = workCenter.Attribute("NumberRes").Value;
                    // For example, centers (7, Lathe, 3) and (9, Mill, 1) build
                    // "7#Lathe#3$9#Mill#1$".
                    Str = Str + IdWorkCenter + "#" + NameCenter + "#" + NumberWorker + "$";
                }
                // Removes the trailing "$", giving "7#Lathe#3$9#Mill#1"; with no centers, the
                // result stays "".
                Str = Str.TrimEnd('$');
                
                return Str;
            }
            catch (SqlException p)
            {
                string str1 = "valtavanSP_GET_PLAN_CENTER_RUN: " + Convert.ToString(i) + " error.>>" + p.Message;
                throw new System.ApplicationException(str1);
            }

        }
    }
}

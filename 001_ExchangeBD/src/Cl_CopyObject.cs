/*
 * Copies object parameters from a source object tree to a matching destination tree.
 * FormListObject loads each tree as XML through the same stored procedure and flattens both into
 * numbered lists. It then pairs elements by position and queues a copy for each pair whose type
 * and idCl match, whose source id is in the marked-node list, and whose type is not "obj".
 * CopyParamFromSourceDestin runs the queued copies one at a time through
 * ExchangeBD.Copy_ParamObject. Any failure is shown in a message box rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Forms; // Для MessageBox

namespace MelvaLix
{ 
    /// <summary>
    /// Класс обработки класса объектов
    /// </summary>
    public class Cl_CopyObject
    { 
        /// <summary>
        /// Set once by the constructor; FormListObject uses it for both queries and passes it on to
        /// the static copy method.
        /// </summary>
        private string connectionString;

        public Cl_CopyObject(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Функция копирования параметров объекта источника в объект назначения
        /// </summary>

        public static int CopyParamFromSourceDestin(List<Cl_El_ListCopyParam> ListCopyParam,
            string connectionString)
        {
            string type = "";
            ulong idObSource = 0;
            ulong idObDestination = 0;

            // Copies run in list order, each as its own ExchangeBD.Copy_ParamObject call; an empty
            // list does nothing, and the method returns 0 in every case.
            foreach (Cl_El_ListCopyParam item in ListCopyParam)
            {
                type = item.propTypeOb; // Тип обекта
                idObSource = item.propIdObSource; // Код объекта источника
                idObDestination = item.propIdObDestination; // Код объекта назначения

                ExchangeBD.Copy_ParamObject(connectionString, type, idObSource, idObDestination);
            }
            return 0;
        }
 
        /// <summary>
        /// Функция формирования списка объектов
        /// </summary>
        public void FormListObject(string SOURCE_ID_OBJECT, string DESTINATION_ID_OBJECT,
            List<ulong> listMarkNode)
        {
            // n holds a stage marker that is updated as the method proceeds, so the catch block
            // can report roughly where the failure happened.
            int n = 0;
            int numObj, NumObj;
            string type, id;
            ulong ulId_elemObj = 0;
            string type1;
            ulong ulId1 = 0;
            string idStr;
            ulong idCl, idCl1;
            int err = 0;
            XElement xmlRez = null; ;
            XElement xmlRez1 = null; ;


            // Any exception from the queries, XML parsing, id conversion or copying ends the
            // method here and is only shown to the user, not rethrown.
            try
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    SqlCommand com = new SqlCommand("valtavanSP_Get_OBJECT_BY_ID", con) { CommandType = CommandType.StoredProcedure };
                    com.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10)).Value = SOURCE_ID_OBJECT;

                    con.Open();
                    // SingleRow asks for at most one row, so the loop loads at most one XML
                    // document into xmlRez.
                    SqlDataReader rdr = com.ExecuteReader(CommandBehavior.SingleRow);
                    n = 4;
                    while (rdr.Read())
                    {
                        SqlXml xml = rdr.GetSqlXml(0);
                        XmlReader rd = xml.CreateReader();

                        xmlRez = XElement.Load(rd);
                    }
                    n = 5;
                    rdr.Close();
                }

                List<Cl_El_ForCompare> List = new List<Cl_El_ForCompare>();
                numObj = -1;
                // Descendants walks the tree in document order and leaves out the root element, so
                // numbering starts at 0 with its first child. A missing attribute or a non-numeric
                // id throws, and the catch handles it.
                foreach (XElement x in xmlRez.Descendants())
                {
                    numObj++;
                    id = x.Attribute("id").Value;
                    type = x.Attribute("type").Value;
                    idStr = x.Attribute("idCl").Value;
                    n = 9;
                    Cl_El_ForCompare elem = new Cl_El_ForCompare();
                    elem.propNum = numObj;
                    elem.propTypeOb = type;
                    elem.propIdOb = Convert.ToUInt64(id);
                    elem.propIdCl = Convert.ToUInt64(idStr);
                    n = 10;
                    List.Add(elem);
                }
                n = 16;
                // Список объектов назначения

                using (SqlConnection con1 = new SqlConnection(connectionString))
                {
                    // The destination tree goes through the same procedure and the same parsing,
                    // so index i in List1 means the same position as index i in List.
                    SqlCommand com1 = new SqlCommand("valtavanSP_Get_OBJECT_BY_ID", con1) { CommandType = CommandType.StoredProcedure };
                    com1.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10)).Value = DESTINATION_ID_OBJECT;
                    con1.Open();
                    SqlDataReader rdr1 = com1.ExecuteReader(CommandBehavior.SingleRow);
                    n = 4;
                    while (rdr1.Read())
                    {
                        SqlXml xml = rdr1.GetSqlXml(0);
                        XmlReader rd = xml.CreateReader();
                        xmlRez1 = XElement.Load(rd);
                    }
                    n = 5;
                    rdr1.Close();
                }

                List<Cl_El_ForCompare> List1 = new List<Cl_El_ForCompare>();
                numObj = -1;
                foreach (XElement x in xmlRez1.Descendants())
                {
                    numObj++;
                    id = x.Attribute("id").Value;
                    type = x.Attribute("type").Value;
                    idStr = x.Attribute("idCl").Value;
                    n = 9;
                    Cl_El_ForCompare elem = new Cl_El_ForCompare();
                    elem.propNum = numObj;
                    elem.propTypeOb = type;
                    elem.propIdOb = Convert.ToUInt64(id);
                    elem.propIdCl = Convert.ToUInt64(idStr);
                    n = 10;
                    List1.Add(elem);
                }
                n = 16;
                // список получен
                // п. Определить сколько элементов схемы
                int cntobj = List.Count();
                int cntobj1 = List1.Count();
                // Pairing is only by position, so trees with different element counts get err = 1:
                // nothing is copied and no message is shown.
                if (cntobj != cntobj1)
                { err = 1; }

                List<Cl_El_ListCopyParam> ListCopyParam = new List<Cl_El_ListCopyParam>();
                if (err == 0)
                {
                    for (int i = 0; i < cntobj; i++)
                    {
                        Cl_El_ForCompare item = List[i];
                        Cl_El_ForCompare item1 = List1[i];
                        numObj = item.propNum;
                        ulId_elemObj = item.propIdOb;
                        type = item.propTypeOb;
                        idCl = item.propIdCl;

                        NumObj = item1.propNum;
                        ulId1 = item1.propIdOb;
                        type1 = item1.propTypeOb;
                        idCl1 = item1.propIdCl;

                        // Only whether the count is above zero matters, so a node listed more than
                        // once is still copied only once.
                        List<ulong> markNode = listMarkNode.FindAll(p => p == ulId_elemObj);
                        int lenMarkNode = markNode.Count();

                        // Example: source ids 5, 7, 9 and destination ids 15, 17, 19, with
                        // listMarkNode = {7}. At i = 1, if both types are "par" and the idCl
                        // values are equal, one entry is queued with source 7 and destination 17.
                        // Elements of type "obj" are never queued.
                        if (numObj == NumObj & type == type1 & idCl == idCl1 &
                        lenMarkNode > 0 & type != "obj")
                        {
                            Cl_El_ListCopyParam elem = new Cl_El_ListCopyParam();
                            elem.propTypeOb = type;
                            elem.propIdObSource = ulId_elemObj;
                            elem.propIdObDestination = ulId1;
                            ListCopyParam.Add(elem);
                        }
                    }
                }

                int LenList = ListCopyParam.Count;

                // The copy runs only when at least one pair was queued; its return value is
                // ignored.
                if (LenList > 0)
                {
                    CopyParamFromSourceDestin(ListCopyParam, connectionString);
                }
            }
            catch (Exception ee)
            {
                // The message shows the last stage marker reached, followed by the exception text.
                MessageBox.Show("Err FormGridView - " + Convert.ToString(n) + "  " + ee.Message);
            }
        }
    }
}

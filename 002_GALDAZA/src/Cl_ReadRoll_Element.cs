/*
 * Builds slash-separated paths to every element with a given name in a graph that a stored
 * procedure returns as one XML value. The XML is loaded into an XElement, and every vroot
 * descendant whose Name matches is found. For each match, the names of its ancestors up to the
 * first one with id 0 are joined root-first in front of the match's own name. Each path goes into
 * the result list with id 0.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GaldaZa
    {
    public class Cl_ReadRoll_Element
        {
        // Строка связи с базой данных
        private readonly string connectionString;

        #region *** CONSTRUCTOR ***
        public Cl_ReadRoll_Element(string ConnectionString)
            {
            connectionString = ConnectionString;
            }//Cl_ReadRoll_Element


        #endregion
        //*************************************************************
        // ПРОЦЕДУРА ЧТЕНИЯ СТРУКТУРЫ ЭЛЕМЕНТОВ КОНКРЕТНОГО ГРАДИЕНТА
        //*************************************************************
        public List<Cl_RowNameId> ReadRollPathElement(string pNameElement)
            {
            int iF = 0;

            string tR = "";
            string l_s = "";
            XElement xRoll = null;

            iF = 1;

            // 2.2.1  формируем выходной список
            List<Cl_RowNameId> listNameId = new List<Cl_RowNameId>();

            try
                {
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_GRAPH_INPUT", myConnection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parKOD_GRAPH", SqlDbType.BigInt, 8));
                // The graph code is fixed at 1, whatever name is asked for.
                cmd.Parameters["@parKOD_GRAPH"].Value = (Int64)1;


                using (myConnection)
                    {

                    myConnection.Open();
                    SqlDataReader myReader;
                    myReader = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    iF = 2;
                    while (myReader.Read())
                        {
                        System.Data.SqlTypes.SqlXml xml;
                        xml = myReader.GetSqlXml(0);
                        System.Xml.XmlReader xmlread = xml.CreateReader();
                        // With several rows, each load replaces the previous one, so only the last
                        // XML read is searched.
                        xRoll = XElement.Load(xmlread);

                        } //while (myReader.Read())
                    iF = 5;

                    myReader.Close();
                    // ************ СЕРИЯ ЗАКРЫВАЕМ.

                    }// Исключения выхода

                // 2.1 Массив для пути узла != вершина
                #region 2.1 // 
                List<string> listNamePath = new List<string>();
                // Descendants excludes xRoll itself, so the root element is never matched, and
                // duplicate names each yield their own path.
                var results = from myRow in xRoll.Descendants("vroot")
                              where (string)myRow.Attribute("Name") == pNameElement
                              select myRow;

                    //2.2
                    if (results.Count() > 0)
                    {
                    //2.3
                    foreach (XElement child in results)
                        {
                        string tIdNode = child.Attribute("id").Value;
                        long iIdNode = Convert.ToInt64(tIdNode);

                        //2.5 
                        if (iIdNode > 0)
                            {
                            l_s = child.Attribute("Name").Value;
                            }


                        #region 2.6 var results_2 = from elP in myRow.Ancestors() select elP;
                        //2.6
                        var results_2 = from elP in child.Ancestors()
                                        select elP;

                        // 2.6.1 Собираем список segments ов
                        foreach (XElement parent_2 in results_2)
                            {
                            string tIdNode_1 = parent_2.Attribute("id").Value;
                            long iIdNode_1 = Convert.ToInt64(tIdNode_1);
                            // 2.6.2 Выходим, если получили вершину дерева
                            if (iIdNode_1 == 0)
                                {
                                break;
                                }

                            // 2.6.3 Собираем branch в указанном порядке
                            string tR_1 = parent_2.Attribute("Name").Value;
                            listNamePath.Add(tR_1);
                            }//foreach (XElement parent_2 in results_2)
                        // Reversing turns nearest-first order into root-first order. For example,
                        // root (id 0) > Dept (id 5) > Group (id 9) > match X (id 12) collects
                        // Group and Dept, reverses them to Dept and Group, and yields
                        // Dept/Group/X.
                        listNamePath.Reverse();

                        // Собираем строку path
                        foreach (string ss_in in listNamePath)
                            {
                            tR = tR + ss_in + "/";
                            }
                        tR = tR + l_s;
                        // listNamePath, tR and l_s are reset for each match so that names do not
                        // carry over into the next path.
                        listNamePath.Clear();
                        listNameId.Add(new Cl_RowNameId() { propNameObj = tR, propIdObj = 0 });

                        tR = "";
                        l_s = "";
                        #endregion//var results_2 = from elP in myRow.Ancestors() select elP;
                        }//foreach (XElement child in results)
                    }//if (results.Count() > 0)
                //2.5
                listNamePath.Clear();
                listNamePath = null;
                #endregion

            } //try
            catch (System.Data.SqlClient.SqlException eS)
                {
                // Only SqlException is caught, and the list is returned as filled so far, which is
                // empty when the database step failed. A missing row leaves xRoll null, and the
                // query above then throws an exception that this catch does not handle.
                tR = "Error" + Convert.ToString(iF);
                }
            return listNameId;
            }//ReadRollPathElement



        }//Cl_ReadRoll_Element
    }//NORRADEX

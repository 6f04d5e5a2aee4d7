/*
 * Lists the posts directly under one unit of the organization structure. The structure comes from
 * a stored procedure as one XML value for organization 1. The code finds the vroot element whose
 * id attribute equals the given unit id, and each direct vroot child typed post becomes a name/id
 * pair. A SqlException is not thrown but returned as one extra pair carrying a negative step
 * number.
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
    public class Cl_ReadRoll_Role
        {
        // Строка связи с базой данных
        private readonly string connectionString;

        #region *** CONSTRUCTOR ***
        public Cl_ReadRoll_Role(string ConnectionString)
            {
            connectionString = ConnectionString;
            }//Cl_ReadRoll_Role
        #endregion

        //*************************************************************
        // ПРОЦЕДУРА ЧТЕНИЯ СТРУКТУРЫ РОЛЕЙ КОНКРЕТНОГО ПОЛЬЗОВАТЕЛЯ
        //*************************************************************
        public List<Cl_RowNameId> ReadRollSelectedRole(string pID_UNIT)
            {
            int iF = 0;
            Int64 iIdRec = 0;

            XElement xRollOrg = null;

            // 1.1.2 Формируем List<Cl_RowNameId>
            List<Cl_RowNameId> listNameIdRole = new List<Cl_RowNameId>();

            iF = 1;
            try
                {
                // Читаем структуру организации
                SqlConnection myConnection1 = new SqlConnection(connectionString);
                SqlCommand cmd1 = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection1);
                cmd1.CommandType = CommandType.StoredProcedure;
                cmd1.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                // The organization id is fixed at 1, and pID_UNIT only filters the loaded XML.
                cmd1.Parameters["@parID_ORG"].Value = (Int64)1;

                using (myConnection1)
                    {
                    myConnection1.Open();
                    SqlDataReader myReader1;
                    myReader1 = cmd1.ExecuteReader(CommandBehavior.SingleRow);
                    iF = 2;
                    while (myReader1.Read())
                        {
                        System.Data.SqlTypes.SqlXml xml1;
                        ;
                        xml1 = myReader1.GetSqlXml(0);
                        System.Xml.XmlReader xmlread1 = xml1.CreateReader();

                        // With no row returned, xRollOrg stays null, and the query below throws an
                        // exception that the SqlException catch does not handle.
                        xRollOrg = XElement.Load(xmlread1);

                        } //while (myReader.Read())
                    iF = 3;
                    myReader1.Close();
                    }

                // 1.1 Читаем список должностей подразделения
                iF = 4;
                iF = 5;
                // Ids are compared as strings, so 5 and 05 do not match; if several elements share
                // the id, the posts under each of them are added.
                var results_org = from myRow_org in xRollOrg.Descendants("vroot")
                                  where (string)myRow_org.Attribute("id") == pID_UNIT
                                  select myRow_org;
                    //1.1.1
                    if (results_org.Count() > 0)
                    {
                    //1.1.2
                    foreach (XElement child_org in results_org)
                        {
                        //1.1.3
                        var results_role = from myr_org in child_org.Elements("vroot")
                                           where (string)myr_org.Attribute("type") == "post"
                                           select myr_org;

                        foreach (XElement child_role in results_role)
                            {
                            string tIdNode = child_role.Attribute("Name").Value;

                            string tIdNode_1 = child_role.Attribute("id").Value;
                            // A post without a numeric id makes this conversion throw, and because
                            // only SqlException is caught, that error propagates.
                            long iIdNode_1 = Convert.ToInt64(tIdNode_1);
                            listNameIdRole.Add(new Cl_RowNameId() { propNameObj = tIdNode, propIdObj = iIdNode_1 });
                            }
                        }
                    }
                    //2.2.1  формируем выходной список

                    iF = 6;
                }
            catch (System.Data.SqlClient.SqlException eS)
                {
                // Negating the step marks the failure: an error while opening or executing gives
                // -1, and one while reading the row gives -2.
                iIdRec = iF * -1;
                listNameIdRole.Add(new Cl_RowNameId() { propNameObj = "Error ReadRollSelectedRole", propIdObj = iIdRec });
                }
            return listNameIdRole;
            }// ReadRollSelectedRole

        }//Cl_ReadRoll_Role
    }//NORRADEX

/*
 * Reads the rows a stored procedure returns for one post id into a list of Cl_RowNameId_M name/id
 * pairs, using a static method that keeps no state between calls. Database errors are rethrown as
 * an ApplicationException whose text holds the step number and the original message.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace GaldaZa
    {
    public class Cl_Read_List_From_BD
        {
        //*************************************************************
        //  БП Роля 
        //*************************************************************
        public static List<Cl_RowNameId_M> ReadRollBP(string pConnectionString, string pID_POST)
            {
            int iF = 0;
            string tR = null;

            try
                {
                iF = 1;
                // A non-numeric post id throws a FormatException here, outside the SqlException
                // handling.
                Int64 iIdRec = Convert.ToInt64(pID_POST);

                // Формируем List<Cl_RowNameId>
                List<Cl_RowNameId_M> listNameIdUnit = new List<Cl_RowNameId_M>();

                SqlConnection myConnection = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Read_Roll_BP", myConnection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parFK_ID_POST", SqlDbType.BigInt, 8));
                cmd.Parameters["@parFK_ID_POST"].Value = iIdRec;

                using (myConnection)
                    {
                    myConnection.Open();
                    SqlDataReader myReader;
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                        {
                        // Each row gives its string column 0 as the name and its bigint column 1
                        // as the id, and a NULL in either column makes the getter throw.
                        listNameIdUnit.Add
                            (new Cl_RowNameId_M()
                            {
                            propNameObj = myReader.GetString(0),
                            propIdObj = myReader.GetInt64(1)
                            }
                            );
                        } //while (myReader.Read())
                    myReader.Close();
                    }
                return listNameIdUnit;
                }
            catch (System.Data.SqlClient.SqlException eS)
                {
                tR = Convert.ToString(iF);
                // Объявляем новое исключение
                throw new ApplicationException("ReadRollBP: " + tR + " error.>>" + eS.Message);
                }
            }// ReadRollBP
        }
    }

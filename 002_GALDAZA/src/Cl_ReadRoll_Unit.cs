/*
 * Reads the units tied to one user id through a stored procedure and returns them as name/id
 * pairs, one per result row in reader order. Database errors are rethrown as an
 * ApplicationException that carries only the step number and the message.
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
    public class Cl_ReadRoll_Unit
        {
        // Строка связи с базой данных
        private readonly string connectionString;

        #region *** CONSTRUCTOR ***
        public Cl_ReadRoll_Unit(string ConnectionString)
            {
            connectionString = ConnectionString;
            }//Cl_ReadRoll_Unit
        #endregion

        public List<Cl_RowNameId> ReadRollSelectedUnit(string pID_USER)
            {
            int iF = 0;
            string tR = null;

            try
                {
                iF = 1;
                // A non-numeric id throws a FormatException here, which the SqlException catch
                // does not handle.
                Int64 iIdRec = Convert.ToInt64(pID_USER);

                // Формируем List<Cl_RowNameId>
                List<Cl_RowNameId> listNameIdUnit = new List<Cl_RowNameId>();

                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_READ_ROLL_SELECTED_UNIT", myConnection);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_USER"].Value = iIdRec;

                using (myConnection)
                    {
                    myConnection.Open();
                    SqlDataReader myReader;
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                        {
                        // Column 0 must be a non-null string and column 1 a non-null bigint,
                        // because a NULL in either makes its getter throw.
                        listNameIdUnit.Add
                            (new Cl_RowNameId()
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
                throw new ApplicationException("ReadRollSelectedUnit: " + tR + " error.>>" + eS.Message);
                }
            }// ReadRollSelectedUnit

        }//Cl_ReadRoll_Unit
    }//NORRADEX

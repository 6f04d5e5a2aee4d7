/*
 * Reads lookup rows for one parameter id from three stored procedures and returns them as Cl_RowHB
 * pairs of strings. ReadRollHBStr takes two string columns. ReadRollHBInt takes two bigint columns
 * and turns them into text. ReadRoll_HT takes a bigint id and a string. Each call opens a fresh
 * connection inside using and passes the id as BigInt. It wraps SqlException in
 * ApplicationException together with the step counter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

namespace MelvaLix
{
    public class Cl_Roll_HB
    {
        /// <summary>
        /// Only the text is kept; every read opens and disposes its own connection.
        /// </summary>
        private string connectionString;

        public Cl_Roll_HB(string ConnectionString)
        {
            this.connectionString = ConnectionString;
        }

        public List<Cl_RowHB> ReadRollHBStr(UInt64 pId_Param)
        {
            int i = 0;
            string ValuesId = "";
            string ValuesStr = "";

            try
            {
                i = 1;
                // Filled row by row; an empty result returns an empty list, never null.
                List<Cl_RowHB> lstRollHbStr = new List<Cl_RowHB>();

                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_ReadParam_HBStr", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_PARAM"].Value = pId_Param;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        // GetString needs both columns to be non-null strings. A DBNull or a wrong
                        // type throws an exception that is not a SqlException, so it passes out
                        // unwrapped.
                        ValuesId = myReader.GetString(0);
                        ValuesStr = myReader.GetString(1);

                        Cl_RowHB clRow = new Cl_RowHB();
                        clRow.propVALUE_1 = ValuesId;
                        clRow.propVALUE_2 = ValuesStr;
                        lstRollHbStr.Add(clRow);
                    }
                    // The reader is closed before using disposes the connection; if Read throws,
                    // only the connection disposal happens.
                    myReader.Close();
                }

                return lstRollHbStr;
            }
            catch (SqlException e11)
            {
                // Example message: "ReadRollHBStr: 1 error.>>" followed by the SQL text; i is 1
                // for any database failure.
                string err = Convert.ToString(i);
                throw new System.ApplicationException("ReadRollHBStr: " + err + " error.>>" + e11.Message);
            }
        }

        /// <summary>
        /// Same flow as ReadRollHBStr, but both columns are bigint values that are converted to
        /// strings so the same row type can hold them.
        /// </summary>
        public List<Cl_RowHB> ReadRollHBInt(UInt64 pId_Param)
        {
            int i = 0;
            string ValuesId = "";
            string ValuesStr = "";

            try
            {
                i = 1;
                List<Cl_RowHB> lstRollHbStr = new List<Cl_RowHB>();

                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_ReadParam_HBInt", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_PARAM"].Value = pId_Param;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        // The Int64 values are cast unchecked to UInt64 before formatting: 12
                        // becomes "12", while -5 becomes "18446744073709551611".
                        UInt64 pValuesId = (UInt64)myReader.GetInt64(0);
                        UInt64 pValuesInt = (UInt64)myReader.GetInt64(1);

                        ValuesId = Convert.ToString(pValuesId);
                        ValuesStr = Convert.ToString(pValuesInt);

                        Cl_RowHB clRow = new Cl_RowHB();
                        clRow.propVALUE_1 = ValuesId;
                        clRow.propVALUE_2 = ValuesStr;
                        lstRollHbStr.Add(clRow);
                    }
                    myReader.Close();
                }

                return lstRollHbStr;
            }
            catch (SqlException e11)
            {
                string err = Convert.ToString(i);
                // The prefix is the same one ReadRollHBStr uses, so the message text alone does
                // not show which of the two methods failed.
                throw new System.ApplicationException("ReadRollHBStr: " + err + " error.>>" + e11.Message);
            }
        }

        /// <summary>
        /// Mixed form: column 0 is a bigint id turned into text, and column 1 is read directly as a
        /// string.
        /// </summary>
        public List<Cl_RowHB> ReadRoll_HT(UInt64 pId_Param)
        {
            int i = 0;
            string ValuesId = "";
            string ValuesStr = "";

            try
            {
                i = 1;
                List<Cl_RowHB> lstRollHbStr = new List<Cl_RowHB>();

                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_ReadParam_HT", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_PARAM"].Value = pId_Param;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader();

                    while (myReader.Read())
                    {
                        // The same unchecked cast applies, so negative ids appear as large
                        // unsigned numbers.
                        UInt64 pValuesId = (UInt64)myReader.GetInt64(0);

                        ValuesId = Convert.ToString(pValuesId);
                        ValuesStr = myReader.GetString(1);

                        Cl_RowHB clRow = new Cl_RowHB();
                        clRow.propVALUE_1 = ValuesId;
                        clRow.propVALUE_2 = ValuesStr;
                        lstRollHbStr.Add(clRow);
                    }
                    myReader.Close();
                }

                return lstRollHbStr;
            }
            catch (SqlException e11)
            {
                string err = Convert.ToString(i);
                // As in the other readers, only SqlException is rewrapped; cast or null errors
                // from the reader pass through unchanged.
                throw new System.ApplicationException("ReadRoll_HT: " + err + " error.>>" + e11.Message);
            }
        }



    }
}

/*
 * Reads lists of rows tied to a process id from stored procedures, using the connection string
 * fixed at construction. Each method opens its own connection inside a using block, passes the id
 * as @parFK_ID_BP, copies every reader row into a new object and returns the list, which is empty
 * when no rows come back. Three methods fill name/id pairs, one of them taking the id as text. Two
 * fill a name, an id and two integer codes. A SqlException is rethrown as an ApplicationException
 * prefixed with a method label.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace GaldaZa
{
    public class Cl_RollBO
    {
        /// <summary>
        /// Set once in the constructor and used by every method; the class keeps no other state.
        /// </summary>
        private string connectionString;

        public Cl_RollBO(string ConnectionString)
        {
            this.connectionString = ConnectionString;
        }

        /// <summary>
        /// Column 0 must be a non-NULL string and column 1 a non-NULL bigint. A NULL in either
        /// column makes the typed getter throw an exception that the SqlException handler does not
        /// catch.
        /// </summary>
        public List<Cl_RowNameId> ReadRollBO(Int64 pId_BP)
        {
            int intError = 0;
            try
            {
                intError = 1;
                List<Cl_RowNameId> list = new List<Cl_RowNameId>();
                SqlConnection conn = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Read_Roll_BO", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                cmd.Parameters["@parFK_ID_BP"].Value = pId_BP;
                // The using disposes the connection even when the reader throws, so the connection
                // is released on error as well.
                using (conn)
                {
                    //соединяемся, выбираем данные
                    conn.Open();
                    SqlDataReader Reader;
                    Reader = cmd.ExecuteReader();
                    while (Reader.Read())
                    {
                        string stNodeBO = Reader.GetString(0);
                        Int64 Id = Reader.GetInt64(1);
                        Cl_RowNameId lstRow = new Cl_RowNameId();
                        lstRow.propNameObj = stNodeBO;
                        lstRow.propIdObj = Id;
                        list.Add(lstRow);
                    }
                    Reader.Close();
                }
                return list;
            }
            catch (SqlException ExecPr)
            {
                // intError is already 1 before any SQL call runs, so the message always shows step
                // 1.
                string strError = Convert.ToString(intError);
                throw new ApplicationException("ReadRollBO: " + strError + " error.>>" + ExecPr.Message);
            }
        }

        /// <summary>
        /// Same reading as ReadRollBO but against the subprocess procedure; rows have the same
        /// two-column shape.
        /// </summary>
        public List<Cl_RowNameId> ReadRollBO_SUBPROCESS(Int64 pId_BP)
        {
            int intError = 0;
            try
            {
                intError = 1;
                List<Cl_RowNameId> list = new List<Cl_RowNameId>();
                SqlConnection conn = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Read_Roll_BO_SUBPROCESS", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                cmd.Parameters["@parFK_ID_BP"].Value = pId_BP;
                using (conn)
                {
                    //соединяемся, выбираем данные
                    conn.Open();
                    SqlDataReader Reader;
                    Reader = cmd.ExecuteReader();
                    while (Reader.Read())
                    {
                        string stNodeBO = Reader.GetString(0);
                        Int64 Id = Reader.GetInt64(1);
                        Cl_RowNameId lstRow = new Cl_RowNameId();
                        lstRow.propNameObj = stNodeBO;
                        lstRow.propIdObj = Id;
                        list.Add(lstRow);
                    }
                    Reader.Close();
                }
                return list;
            }
            catch (SqlException ExecPr)
            {
                string strError = Convert.ToString(intError);
                throw new ApplicationException("ReadRollBO_SUBPROCESS: " + strError + " error.>>" + ExecPr.Message);
            }
        }

        /// <summary>
        /// Reads four columns per row: a name, an id, and two int codes stored as KOD_TYPE_BO and
        /// SYGN_Y. Columns 2 and 3 must be non-NULL int values, because GetInt32 does not convert
        /// bigint or smallint columns and throws instead.
        /// </summary>
        public List<Cl_Name_Id_Kod_Sygn> ReadRollBO_ADD(Int64 pId_BP)
        {
            int intError = 0;
            try
            {
                intError = 1;
                List<Cl_Name_Id_Kod_Sygn> list = new List<Cl_Name_Id_Kod_Sygn>();
                SqlConnection conn = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Read_Roll_BO_FULL", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                cmd.Parameters["@parFK_ID_BP"].Value = pId_BP;
                using (conn)
                {
                    //соединяемся, выбираем данные
                    conn.Open();
                    SqlDataReader Reader;
                    Reader = cmd.ExecuteReader();
                    while (Reader.Read())
                    {
                        string stNodeBO = Reader.GetString(0);
                        Int64 Id = Reader.GetInt64(1);
                        int nTypeBO = Reader.GetInt32(2);
                        int nSygnY = Reader.GetInt32(3);
                        Cl_Name_Id_Kod_Sygn lstRowFull = new Cl_Name_Id_Kod_Sygn();
                        lstRowFull.propNAME_BO = stNodeBO;
                        lstRowFull.propID_BO = Id;
                        lstRowFull.propKOD_TYPE_BO = nTypeBO;
                        lstRowFull.propSYGN_Y = nSygnY;
                        list.Add(lstRowFull);
                    }
                    Reader.Close();
                }
                return list;
            }
            catch (SqlException ExecPr)
            {
                string strError = Convert.ToString(intError);
                throw new ApplicationException("ReadRollBO_ADD: " + strError + " error.>>" + ExecPr.Message);
            }
            //возвращает id и тип БО
        }

        /// <summary>
        /// A four-column read like ReadRollBO_ADD, taken from the subprocess procedure. Its error
        /// message carries the label ReadRollBO_ADD, so the text alone does not tell the two
        /// methods apart.
        /// </summary>
        public List<Cl_Name_Id_Kod_Sygn> ReadRollBO_ADD_SUBPROCESS(Int64 pId_BP)
        {
            int intError = 0;
            try
            {
                intError = 1;
                List<Cl_Name_Id_Kod_Sygn> list = new List<Cl_Name_Id_Kod_Sygn>();
                SqlConnection conn = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Read_Roll_BO_FULLSUBPROCESS", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                cmd.Parameters["@parFK_ID_BP"].Value = pId_BP;
                using (conn)
                {
                    //соединяемся, выбираем данные
                    conn.Open();
                    SqlDataReader Reader;
                    Reader = cmd.ExecuteReader();
                    while (Reader.Read())
                    {
                        string stNodeBO = Reader.GetString(0);
                        Int64 Id = Reader.GetInt64(1);
                        int nTypeBO = Reader.GetInt32(2);
                        int nSygnY = Reader.GetInt32(3);
                        Cl_Name_Id_Kod_Sygn lstRowFull = new Cl_Name_Id_Kod_Sygn();
                        lstRowFull.propNAME_BO = stNodeBO;
                        lstRowFull.propID_BO = Id;
                        lstRowFull.propKOD_TYPE_BO = nTypeBO;
                        lstRowFull.propSYGN_Y = nSygnY;
                        list.Add(lstRowFull);
                    }
                    Reader.Close();
                }
                return list;
            }
            catch (SqlException ExecPr)
            {
                string strError = Convert.ToString(intError);
                throw new ApplicationException("ReadRollBO_ADD: " + strError + " error.>>" + ExecPr.Message);
            }
            //возвращает id и тип БО
        }

        /// <summary>
        /// Takes the process id as text, and any string TryParse rejects becomes 0, so the query
        /// still runs. For example, "abc", an empty string or null are all sent as 0, while "42" is
        /// sent as 42.
        /// </summary>
        public List<Cl_RowNameId> ReadRollBO_par_str(string sId_BP)
        {
            int intError = 0;
            Int64 lnID_BP = 0;
            try
            {
                intError = 1;
                if (!Int64.TryParse(sId_BP, out lnID_BP))
                {
                    lnID_BP = 0;
                }
                List<Cl_RowNameId> list = new List<Cl_RowNameId>();
                SqlConnection conn = new SqlConnection(connectionString);
                // Uses the same procedure and column layout as ReadRollBO, so the two methods
                // differ only in how the id arrives.
                SqlCommand cmd = new SqlCommand("valtavanSP_Read_Roll_BO", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                cmd.Parameters["@parFK_ID_BP"].Value = lnID_BP;

                using (conn)
                {
                    //соединяемся, выбираем данные
                    conn.Open();
                    SqlDataReader Reader;
                    Reader = cmd.ExecuteReader();

                    while (Reader.Read())
                    {
                        string stNodeBO = Reader.GetString(0);
                        Int64 Id = Reader.GetInt64(1);
                        Cl_RowNameId lstRow = new Cl_RowNameId();
                        lstRow.propNameObj = stNodeBO;
                        lstRow.propIdObj = Id;
                        list.Add(lstRow);
                    }
                    Reader.Close();
                }

                return list;
            }
            catch (SqlException ExecPr)
            {
                string strError = Convert.ToString(intError);
                // The label is ReadRollBO, the same as the long-id version, so the message does
                // not show which of the two failed.
                throw new ApplicationException("ReadRollBO: " + strError + " error.>>" + ExecPr.Message);
            }
        }
    }

}

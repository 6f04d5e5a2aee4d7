/*
 * Reads lists of business processes and related objects from stored procedures. An instance keeps
 * the connection string for its methods, while ReadRollBPForCombobox is static and takes the
 * string as an argument. Each method opens a connection in a using block, maps every reader row to
 * a new list item by column position and returns the list. A SqlException is rethrown as an
 * ApplicationException with a method label and step 1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;


namespace GaldaZa
{
    public class Cl_RollBP
    {
        private string connectionString;

        public Cl_RollBP(string ConnectionString)
        {
            this.connectionString = ConnectionString;
        }

        /// <summary>
        /// The post id arrives as text and is converted with Convert.ToInt64. Null becomes 0 and
        /// "17" is sent as 17, while non-numeric text raises a FormatException that the
        /// SqlException handler does not catch.
        /// </summary>
        public List<Cl_RowNameId> ReadRollBP(string pID_POST)
            //вернет select distinct название процесса, id процесса,в котором 
            //данная должность имеется на ролевой части
        {
            int intError = 0;
            try
            {
                intError = 1;
                Int64 lID_POST = Convert.ToInt64(pID_POST);

                List<Cl_RowNameId> list = new List<Cl_RowNameId>();
                SqlConnection conn = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Read_Roll_BP", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parFK_ID_POST", SqlDbType.BigInt, 8));
                cmd.Parameters["@parFK_ID_POST"].Value = lID_POST;
                using (conn)
                {
                    //соединяемся, выбираем данные
                    conn.Open();
                    SqlDataReader Reader;
                    Reader = cmd.ExecuteReader();
                    while (Reader.Read())
                    {
                        Cl_RowNameId lstRow = new Cl_RowNameId();
                        lstRow.propNameObj = Reader.GetString(0);
                        lstRow.propIdObj = Reader.GetInt64(1);
                        list.Add(lstRow);
                    }
                    Reader.Close();
                }
                return list;
            }
            catch (SqlException ExecPr)
            {
                string strError = Convert.ToString(intError);
                throw new ApplicationException("ReadRollBP: " + strError + " error.>>" + ExecPr.Message);
            }
        }

        public static List<Cl_RowNameId> ReadRollBPForCombobox(string pConnectionString)
            //вернет название процесса, id процесса
        {
            int intError = 0;
            try
            {
                intError = 1;
                List<Cl_RowNameId> list = new List<Cl_RowNameId>();
                SqlConnection conn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Read_Roll_BP", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                using (conn)
                {
                    //соединяемся, выбираем данные
                    conn.Open();
                    SqlDataReader Reader;
                    Reader = cmd.ExecuteReader();
                    while (Reader.Read())
                    {
                        Cl_RowNameId lstRow = new Cl_RowNameId();
                        lstRow.propNameObj = Reader.GetString(0);
                        lstRow.propIdObj = Reader.GetInt64(1);
                        list.Add(lstRow);
                    }
                    Reader.Close();
                }
                return list;
            }
            catch (SqlException ExecPr)
            {
                string strError = Convert.ToString(intError);
                throw new ApplicationException("ReadRollBP: " + strError + " error.>>" + ExecPr.Message);
            }
        }

        /// <summary>
        /// Columns are read by position: 0 is the process name, 1 the start event name, 2 the
        /// finish event name and 3 the process id. A NULL in any string column makes GetString
        /// throw.
        /// </summary>
        public List<Cl_ListBusinessProc> ReadRollBusinessProc()
        //вернет inner join список бизнес процессов с начальным и конечным состоянием
        //но если нет начального или конечного состояния - бизнес процесс тоже пропадает
        {
            int intError = 0;
            try
            {
                intError = 1;
                List<Cl_ListBusinessProc> list = new List<Cl_ListBusinessProc>();
                SqlConnection conn = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_PROC_WITH_EVENT", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                using (conn)
                {
                    //соединяемся, выбираем данные
                    conn.Open();
                    SqlDataReader Reader;
                    Reader = cmd.ExecuteReader();
                    while (Reader.Read())
                    {
                        Cl_ListBusinessProc lstRow = new Cl_ListBusinessProc();

                        lstRow.propNAME_PROC = Reader.GetString(0);
                        lstRow.propNAME_START_EVENT = Reader.GetString(1);
                        lstRow.propNAME_FIN_EVENT = Reader.GetString(2);
                        lstRow.propID_BP = Reader.GetInt64(3);
                        list.Add(lstRow);
                    }
                    Reader.Close();
                }
                return list;
            }
            catch (SqlException ExecPr)
            {
                string strError = Convert.ToString(intError);
                // The error label is ReadRollBP, shared with the two methods above, so the message
                // does not identify which one failed.
                throw new ApplicationException("ReadRollBP: " + strError + " error.>>" + ExecPr.Message);
            }
        }


        /// <summary>
        /// Parses the process id like ReadRollBO_par_str, so unparsable text queries with id 0.
        /// Returns a name, an id and an int code for each row; column 2 must be a non-NULL int.
        /// </summary>
        public List<Cl_RowNameIdKod> ReadRollBO_TYPE_4_5(string sId_BP)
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
                List<Cl_RowNameIdKod> list = new List<Cl_RowNameIdKod>();
                SqlConnection conn = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Read_Roll_BO_TYPE_4_5", conn);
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
                        int Kod = Reader.GetInt32(2);
                        Cl_RowNameIdKod lstRow = new Cl_RowNameIdKod();
                        lstRow.propNameObj = stNodeBO;
                        lstRow.propIdObj = Id;
                        lstRow.propKodObj = Kod;
                        list.Add(lstRow);
                    }
                    Reader.Close();
                }

                return list;
            }
            catch (SqlException ExecPr)
            {
                string strError = Convert.ToString(intError);
                throw new ApplicationException("ReadRollBO_TYPE_4_5: " + strError + " error.>>" + ExecPr.Message);
            }
        }
    }
}

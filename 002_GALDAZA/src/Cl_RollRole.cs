/*
 * Reads the list of posts through valtavanSP_GET_LIST_POST and returns each one as a name/id pair,
 * using the connection string given at construction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace GaldaZa
{
    public class Cl_RollRole
    {
        private string connectionString;

        public Cl_RollRole(string ConnectionString)
        {
            this.connectionString = ConnectionString;
        }

        /// <summary>
        /// Sends no parameters. Each row becomes one list item, with column 0 as the name and
        /// column 1 as the bigint id, and an empty result gives an empty list. A SqlException is
        /// rethrown as an ApplicationException labelled ReadRollRole with step 1, while a NULL in
        /// either column throws from the typed getter instead.
        /// </summary>
        public List<Cl_RowNameId> ReadRollRole()
        {
            int intError = 0;
            try
            {
                intError = 1;
                List<Cl_RowNameId> list = new List<Cl_RowNameId>();
                SqlConnection conn = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_POST", conn);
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
                throw new ApplicationException("ReadRollRole: " + strError + " error.>>" + ExecPr.Message);
            }
        }
    }
}

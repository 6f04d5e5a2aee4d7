/*
 * Empties the APMK_JOURNAL table in the database named by the connection string given at
 * construction. Clear_APMK_JOURNAL issues TRUNCATE TABLE, which removes every row at once,
 * rethrows any SqlException as an ApplicationException and closes the connection on every path.
 */
#region using
using System;
using System.Data.SqlClient;
#endregion

namespace MelvaLix
{
    public class Cl_Clear_APMK_JOURNAL
    {
        string connectionString;
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="connectionString"></param>
        public Cl_Clear_APMK_JOURNAL(string connectionString)
        {
            this.connectionString = connectionString;
        }
        /// <summary>
        /// очистка таблицы "APMK_JOURNAL"
        /// </summary>
        public void Clear_APMK_JOURNAL()
        {
            // A new connection is built on every call, so the object itself holds only the
            // connection string.
            SqlConnection myConnection = new SqlConnection(connectionString);
            string saveStaff = "TRUNCATE TABLE APMK_JOURNAL ";
            SqlCommand myCommand = new SqlCommand(saveStaff, myConnection);
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException myException)
            {
                throw new ApplicationException("Cl_Clear_APMK_JOURNAL error." + myException.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }
    }
}

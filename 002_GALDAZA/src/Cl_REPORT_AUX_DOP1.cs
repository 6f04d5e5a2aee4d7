/*
 * Two static methods each run one stored procedure, passing a run identifier and a finish event
 * id, and return the integer that the procedure writes to an output parameter. Each call opens its
 * own connection, executes, closes the connection in finally, and only then reads the output, so
 * the methods share no state and can be called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;

namespace GaldaZa
{
    /// <summary>
    /// Функции получения времени событий моделируемой цепи
    /// </summary>
    public class Cl_REPORT_AUX_DOP1
    {
        public static int GET_MIN_TIME_EVENT_FINISH_FOR_CHAIN(
            string par_connectionString,
            string ID_RUN,
            long par_ID_EVENT_FINISH)
        {
            // The initial 0 is never returned: either the output is read below, or an exception
            // leaves the method.
            int ret_MIN_TIME_FOR_EVENT_FINISH = 0;
            SqlConnection Conn = new SqlConnection(par_connectionString);
            SqlCommand cmd = new SqlCommand("GSP_GET_MIN_TIME_EVENT_FINISH_FOR_CHAIN", Conn);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;

            cmd.Parameters.Add(new SqlParameter("@parID_EVENT_FINISH", SqlDbType.BigInt));
            cmd.Parameters["@parID_EVENT_FINISH"].Value = par_ID_EVENT_FINISH;

            // This int parameter is output only. SQL Server fills its Value when ExecuteNonQuery
            // returns, so the value is still there after Close.
            cmd.Parameters.Add(new SqlParameter("@parRETURN_MIN_TIME_FOR_EVENT_FINISH",
           SqlDbType.Int,
           0,
           ParameterDirection.Output,
           false,
           0, 0,
           "RETURN_MIN_TIME_FOR_EVENT_FINISH",
           DataRowVersion.Default,
           null));

            try
            {
                Conn.Open();
                // ExecuteNonQuery is enough because the result comes back through the output
                // parameter, not a result set.
                cmd.ExecuteNonQuery();
            }
            catch (SqlException exc)
            {
                // Only SqlException is wrapped, keeping the server message. Other exceptions
                // propagate unchanged.
                throw new ApplicationException("valtavanSP_GET_COUNT_START_EVENT error. " + exc.Message);
            }
            finally
            {
                Conn.Close();
            }

            // If the procedure leaves the output NULL, Value is DBNull and this cast throws
            // InvalidCastException.
            ret_MIN_TIME_FOR_EVENT_FINISH = (int)cmd.Parameters["@parRETURN_MIN_TIME_FOR_EVENT_FINISH"].Value;
            //----------------------
            return ret_MIN_TIME_FOR_EVENT_FINISH;
        }
        /// <summary>
        /// Возвращет время входа самого первого токена
        /// </summary>
        /// <param name="par_connectionString"></param>
        /// <param name="ID_RUN"></param>
        /// <param name="par_ID_EVENT_FINISH"></param>
        /// <returns></returns>
        public static int GET_TIME_VXOD_FIRST_TOKEN(
            string par_connectionString,
            string ID_RUN,
            long par_ID_EVENT_FINISH)
        {
            int ret_TIME_FIRST_TOKEN = 0;
            SqlConnection Conn = new SqlConnection(par_connectionString);
            // This uses the same call pattern as the method above. Only the procedure name and the
            // output parameter name differ.
            SqlCommand cmd = new SqlCommand("GSP_GET_TIME_VXOD_FIRST_TOKEN", Conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;

            cmd.Parameters.Add(new SqlParameter("@parID_EVENT_FINISH", SqlDbType.BigInt));
            cmd.Parameters["@parID_EVENT_FINISH"].Value = par_ID_EVENT_FINISH;

            cmd.Parameters.Add(
                new SqlParameter("@parRETURN_TIME_FIRST_TOKEN",
           SqlDbType.Int, 0, ParameterDirection.Output,
           false, 0, 0, "RETURN_TIME_FIRST_TOKEN",
           DataRowVersion.Default, null));

            try
            {
                Conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException exc)
            {
                throw new ApplicationException("GSP_GET_TIME_VXOD_FIRST_TOKEN error. " + exc.Message);
            }
            finally
            {
                Conn.Close();
            }
            // The value is read after finally has closed the connection. A NULL output makes this
            // cast throw.
            ret_TIME_FIRST_TOKEN = (int)cmd.Parameters["@parRETURN_TIME_FIRST_TOKEN"].Value;
            //----------------------
            return ret_TIME_FIRST_TOKEN;
        }

    }// public class Cl_REPORT_AUX_DOP1
}

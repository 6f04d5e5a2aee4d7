/*
 * Keeps links between an application id and an FP id through two stored procedures: one inserts a
 * link from both ids, and the other deletes by the application id alone. Each method opens its own
 * connection, runs its procedure and closes the connection in finally. A SqlException is rethrown
 * as an ApplicationException with the method name in the message.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;

namespace MelvaLix
{
    public class Cl_RELATE_APP_FP
    {

        /// <summary>
        /// Both ids arrive as UInt64 and are sent as BigInt parameters.
        /// </summary>
        public static void Insert_APP_FP(string ConnectionString, UInt64 pID_APP, UInt64 pID_FP)
        {
            SqlConnection VcConnection = new SqlConnection(ConnectionString);

            SqlCommand cmd = new SqlCommand("valtavanSP_Insert_APP_FP", VcConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            //-----------------------------------------
            cmd.Parameters.Add(new SqlParameter("@parID_APP", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_APP"].Value = pID_APP;
            //-----------------------------------------
            cmd.Parameters.Add(new SqlParameter("@parID_FP", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_FP"].Value = pID_FP;
            //-----------------------------------------
            try
            {
                VcConnection.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new System.ApplicationException(
                  "Insert_APP_FP error." + e.Message);
            }
            finally
            {
                // Runs whether the command succeeded or not, so the connection is released even
                // when the wrapped exception is thrown.
                VcConnection.Close();
            }
            //----------------------------------------- 
        } // END  public static void Insert_APP_FP()

        /// <summary>
        /// Takes only the application id, so which links get removed is decided by the procedure,
        /// not by this code.
        /// </summary>
        public static void Delete_APP_FP(string ConnectionString, UInt64 pID_APP)
        {
            SqlConnection VcConnection = new SqlConnection(ConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_Delete_APP_FP", VcConnection);
            cmd.CommandType = CommandType.StoredProcedure;
            //------------------
            cmd.Parameters.Add(new SqlParameter("@parID_APP", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_APP"].Value = pID_APP;
            //------------------
            try
            {
                VcConnection.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new System.ApplicationException(
                  "Delete_APP_FP error." + e.Message);
            }
            finally
            {
                VcConnection.Close();
            }
        } // END   public static void Delete_APP_FP()

    } // public class Cl_RELATE_APP_FP

} // namespace MelvaLix

/*
 * Maintains user-to-database links through two static calls, each running one stored procedure.
 * Insert_USER_BD sends a user id and a database id. Delete_USER_BD sends only a database id, and
 * the procedure decides which links go. Each call opens its own connection and closes it in
 * finally. Only SqlException is rewrapped as ApplicationException with the SQL message.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

namespace MelvaLix
{
    public class Cl_RELATE_USER_BD
    {
        public static void Insert_USER_BD(
                   string ConnectionString,
                   long pID_USER,
                   long pID_BD
            )
        //----------------------------------
        {
            SqlConnection DataConnection = new SqlConnection(ConnectionString);

            SqlCommand myCommand = new SqlCommand("valtavanSP_Insert_USER_BD", DataConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // BigInt with size 8 matches the 64-bit long ids passed in.
            myCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_USER"].Value = pID_USER;

            myCommand.Parameters.Add(new SqlParameter("@parID_BD", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BD"].Value = pID_BD;

            try
            {
                DataConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                // Rewrapping keeps only the SQL message text; the original exception is not
                // attached as inner exception.
                throw new System.ApplicationException("Insert_USER_BD error." + e.Message);
            }
            finally
            {
                // Close also runs when Open failed; calling Close on an unopened SqlConnection
                // does not throw.
                DataConnection.Close();
            }
        }
        //----------------------------------
        public static void Delete_USER_BD(
                       string ConnectionString,
                       long pID_BD)
        //---------------------------------
        {
            SqlConnection DataConnection = new SqlConnection(ConnectionString);

            // Unlike the insert, no user id is sent, so callers can only target a database as a
            // whole.
            SqlCommand myCommand = new SqlCommand("valtavanSP_Delete_USER_BD", DataConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_BD", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BD"].Value = pID_BD;

            try
            {
                DataConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new System.ApplicationException("Delete_USER_BD error." + e.Message);
            }
            finally
            {
                DataConnection.Close();
            }
        }
    }
}

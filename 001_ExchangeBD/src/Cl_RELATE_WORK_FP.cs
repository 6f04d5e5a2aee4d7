/*
 * Two static helpers keep a link between a work id and a second id up to date. The insert adds one
 * pair, and the delete clears the links held for a work id. Each opens its own connection, runs
 * one stored procedure, and closes the connection in finally. SQL errors reach the caller as
 * ApplicationException carrying only the original message.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace MelvaLix
{
    public class Cl_RELATE_WORK_FP
    {
        // Добавление группы графиков-предисловий в базу обработки
        public static void Insert_WORK_FP(string ConnectionString, ulong pID_WORK, ulong pID_FP)
        {
            SqlConnection sqlCon = new SqlConnection(ConnectionString);
            SqlCommand sqlCom = new SqlCommand("valtavanSP_Insert_WORK_FP", sqlCon);
            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входные параметры
            sqlCom.Parameters.Add(new SqlParameter("@parID_WORK", SqlDbType.BigInt, 8));
            sqlCom.Parameters["@parID_WORK"].Value = pID_WORK;

            sqlCom.Parameters.Add(new SqlParameter("@parID_FP", SqlDbType.BigInt, 8));
            sqlCom.Parameters["@parID_FP"].Value = pID_FP;

            try
            {
                sqlCon.Open();
                // No result or row count is read, so the caller gets no sign of how many rows the
                // procedure changed.
                sqlCom.ExecuteNonQuery();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("Insert_WORK_FP error."+eException.Message);
            }
            finally
            {
                // Runs whether the procedure succeeded or failed, so the connection is closed
                // before the wrapped exception reaches the caller.
                sqlCon.Close();
            }
        }

        // Удаление группы графиков-предисловий в базе обработки
        public static void  Delete_WORK_FP(string ConnectionString, ulong pID_WORK)
        {
            // Only the work id is sent, so which linked rows are removed for that id is decided
            // entirely inside the procedure.
            SqlConnection sqlCon = new SqlConnection(ConnectionString);
            SqlCommand sqlCom = new SqlCommand("valtavanSP_Delete_WORK_FP", sqlCon);
            sqlCom.CommandType = CommandType.StoredProcedure;
            // Входные параметры
            sqlCom.Parameters.Add(new SqlParameter("@parID_WORK", SqlDbType.BigInt, 8));
            sqlCom.Parameters["@parID_WORK"].Value = pID_WORK;
            try
            {
                sqlCon.Open();
                sqlCom.ExecuteNonQuery();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("Delete_WORK_FP error."+eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }


    }
}

/*
 * Writes the one XML plan of system objects to the database, using one stored procedure to insert
 * it and another to update it. Each call opens its own connection from the stored connection
 * string. It passes plan code 1 and the full plan text, then closes the connection in finally.
 * Only SqlException is rewrapped, as an ApplicationException carrying the SQL message; other
 * exceptions pass through unchanged.
 */
using System;
using System.Data.SqlClient;
using System.Data;


namespace MelvaLix
{
    public class ClWritePlanSystemObj
    {
        /// <summary>
        /// Kept only as text: no connection lives between calls, so the methods can be called in
        /// any order.
        /// </summary>
        private string connectionString;

        public ClWritePlanSystemObj(string connectionString)
        {
            this.connectionString = connectionString;
        }

        // добавляем таблицу  
        public void InsertPlan(string PlanSystemObj)
        {
            SqlConnection DataConnection = new System.Data.SqlClient.SqlConnection(connectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_ADD_PLAN_SYSTEM_OBJ", DataConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parKOD_PLAN_SYSTEM_OBJ", SqlDbType.Int, 4));
            // Code 1 must match the code Cl_Del_SystemObject.DelObject uses to read the plan, or
            // the write lands on a different plan row.
            myCommand.Parameters["@parKOD_PLAN_SYSTEM_OBJ"].Value = 1; //один план системных объектов

            myCommand.Parameters.Add(new SqlParameter("@parPLAN_SYSTEM_OBJ", SqlDbType.NVarChar, 300000000)); //NTEXT
            // The whole plan is sent as one string; DelObject passes the output of
            // XDocument.ToString here.
            myCommand.Parameters["@parPLAN_SYSTEM_OBJ"].Value = PlanSystemObj;

            try
            {
                DataConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new System.ApplicationException("InsertPlanSystemObj error." + e.Message);
            }
            finally
            {
                // Runs on success and on failure, so the connection is released even when Open or
                // ExecuteNonQuery throws.
                DataConnection.Close();
            }
        }

        /// <summary>
        /// Same steps as InsertPlan but with the update procedure and its own error prefix;
        /// DelObject calls this to store the plan after removing an object.
        /// </summary>
        public void UpdatePlan(string PlanSystemObj)
        {
            SqlConnection DataConnection = new System.Data.SqlClient.SqlConnection(connectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_Update_PLAN_SYSTEM_OBJ", DataConnection);
            myCommand.CommandType = CommandType.StoredProcedure;


            myCommand.Parameters.Add(new SqlParameter("@parKOD_PLAN_SYSTEM_OBJ", SqlDbType.Int, 4));
            myCommand.Parameters["@parKOD_PLAN_SYSTEM_OBJ"].Value = 1; //один план системных объектов

            myCommand.Parameters.Add(new SqlParameter("@parPLAN_SYSTEM_OBJ", SqlDbType.NVarChar, 300000000)); //NTEXT
            myCommand.Parameters["@parPLAN_SYSTEM_OBJ"].Value = PlanSystemObj;

            try
            {
                DataConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new System.ApplicationException("UpdatePlanSystemObj error." + e.Message);
            }
            finally
            {
                DataConnection.Close();
            }
        }


    }
}

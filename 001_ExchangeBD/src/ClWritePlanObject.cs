/*
 * Writes a plan text to the database through two stored procedures, one that adds and one that
 * updates. The connection string is fixed at construction. Each call opens its own connection,
 * runs its procedure and closes the connection in finally, so a failed call leaves no connection
 * open.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Data;


namespace MelvaLix
{
    public class ClWritePlanObject
    {
        /// <summary>
        /// Set once by the constructor and used by both methods.
        /// </summary>
        private string connectionString;

        // supported class constructor
        public ClWritePlanObject(string connectionString)
        {
            this.connectionString = connectionString;
        } // END  ConstructorClass

        //----------------------
        // INSERT
        //----------------------
        public void InsertPlan(string PlanClass)
        {
            SqlConnection VcConnection = new SqlConnection(connectionString);

            SqlCommand cmd = new SqlCommand("valtavanSP_ADD_PLAN_OBJECT", VcConnection);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add(new SqlParameter("@parKOD_PLAN_OBJECT", SqlDbType.Int, 4));
            // The plan code is always passed as 1; only the text differs between calls.
            cmd.Parameters["@parKOD_PLAN_OBJECT"].Value = 1;

            // SqlClient cuts a string longer than Size when it sends it, so the very large size
            // lets long plan text pass whole.
            cmd.Parameters.Add(new SqlParameter("@parPLAN_OBJECT", SqlDbType.NVarChar, 300000000));
            cmd.Parameters["@parPLAN_OBJECT"].Value = PlanClass;

            try
            {
                VcConnection.Open();
                cmd.ExecuteNonQuery();
            }

            catch (SqlException e)
            {
                // Only SqlException is wrapped; exceptions of other kinds pass through unchanged.
                throw new System.ApplicationException(
                  "InsertPlanObject error." + e.Message);
            }
            finally
            {
                VcConnection.Close();
            }
            // END  INSERT
        } // END  public void InsertPlan()

        //----------------------
        // UPDATE
        //----------------------
        public void UpdatePlan(string PlanClass)
        {
            SqlConnection VcConnection = new SqlConnection(connectionString);

            SqlCommand cmd = new SqlCommand("valtavanSP_Update_PLAN_OBJECT", VcConnection);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add(new SqlParameter("@parKOD_PLAN_OBJECT", SqlDbType.Int, 4));
            // The same fixed code 1 as in InsertPlan, so both procedures address the same plan
            // code.
            cmd.Parameters["@parKOD_PLAN_OBJECT"].Value = 1;

            cmd.Parameters.Add(new SqlParameter("@parPLAN_OBJECT", SqlDbType.NVarChar, 300000000));
            cmd.Parameters["@parPLAN_OBJECT"].Value = PlanClass;

            try
            {
                VcConnection.Open();
                cmd.ExecuteNonQuery();
            }

            catch (SqlException e)
            {
                throw new System.ApplicationException(
                  "UpdatePlanObject error." + e.Message);
            }
            finally
            {
                VcConnection.Close();
            }
            // END  UPDATE
        } // END  public void UpdatePlan()

    } //  class ClWritePlanObject

} // namespace MelvaLix

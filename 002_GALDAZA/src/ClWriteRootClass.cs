/*
 * Sends data to SQL Server through stored procedures, with one static method per procedure and no
 * shared state. Each method opens its own SqlConnection from the given string, binds typed
 * parameters, runs ExecuteNonQuery and closes the connection, so the methods can be called in any
 * order. A SqlException is rethrown as an ApplicationException carrying a fixed prefix plus the
 * original message text, while other exceptions pass through unchanged. Only WriteNameClass
 * returns a value, and only InsertRelateClass sends many rows at once.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace GaldaZa
{
    public class ClWriteRootClass
    {
        public static int WriteNameClass(string rConnectionString, Int64 ID_CLASS, string NameClass)
        {
            int resultCod = 0;
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WRITE_ROOT_NAME_CLASS", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            SqlParameter parID_ROOT = new SqlParameter("@parID_OWN", SqlDbType.BigInt, 8);
            parID_ROOT.Value = ID_CLASS;
            myCommand.Parameters.Add(parID_ROOT);

            // With a declared size of 200, SqlClient sends at most 200 characters of NameClass, so
            // a longer name reaches the procedure cut short.
            SqlParameter parNAME_CLASS = new SqlParameter("@parNAME_CLASS", SqlDbType.VarChar, 200);
            parNAME_CLASS.Value = NameClass;
            myCommand.Parameters.Add(parNAME_CLASS);

            // This parameter is declared as Output so the server can fill it, and its value
            // becomes readable only after ExecuteNonQuery completes.
            SqlParameter parERROR_COD = new SqlParameter("@parERROR_COD", SqlDbType.Int, 0,
                         ParameterDirection.Output, false, 0, 0,
                         "ERROR_COD", DataRowVersion.Default, null);
            myCommand.Parameters.Add(parERROR_COD);
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("WRITE_PARAM_INT error. " + e.Message);
            }
            finally
            {
                // Close runs on success and failure alike, so the connection is released even
                // while the wrapped exception propagates.
                myConnection.Close();
            }
            // Output values remain on the parameter object after the connection closes, so reading
            // the value here, after finally, still works. The cast requires the procedure to have
            // set an integer.
            resultCod = (int)myCommand.Parameters["@parERROR_COD"].Value;
            return resultCod;
        }
        /// <summary>
        /// Stores PlanClass against ID_CLASS through valtavanSP_WRITE_PLAN_ORG. It returns nothing,
        /// so a caller learns of failure only through the ApplicationException.
        /// </summary>
        public static void WritePlanOrg(string rConnectionString, Int64 ID_CLASS, string PlanClass)
        {
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WRITE_PLAN_ORG", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            SqlParameter parID_ROOT = new SqlParameter("@parID_ROOT", SqlDbType.BigInt, 8);
            parID_ROOT.Value = ID_CLASS;
            myCommand.Parameters.Add(parID_ROOT);
            // SqlClient cuts input strings only when they are longer than Size, so this large size
            // lets the whole text through. The same size is used for every text parameter in this
            // class.
            SqlParameter parPLAN_CLASS = new SqlParameter("@parPLAN_CLASS", SqlDbType.NVarChar, 300000000);
            parPLAN_CLASS.Value = PlanClass;
            myCommand.Parameters.Add(parPLAN_CLASS);
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("InsertPlanOrg error." + e.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }
        public static void WritePlanProcess(string rConnectionString, Int64 ID_CLASS, string PlanProcess)
        {
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WRITE_PLAN_PROCESS", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            SqlParameter parKOD_PLAN_PROCESS = new SqlParameter("@parKOD_PLAN_PROCESS", SqlDbType.BigInt, 8);
            parKOD_PLAN_PROCESS.Value = ID_CLASS;
            myCommand.Parameters.Add(parKOD_PLAN_PROCESS);
            SqlParameter parPLAN_PROCESS = new SqlParameter("@parPLAN_PROCESS", SqlDbType.NVarChar, 300000000);
            parPLAN_PROCESS.Value = PlanProcess;
            myCommand.Parameters.Add(parPLAN_PROCESS);
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("WritePlanProcess error." + e.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }
        /// <summary>
        /// Differs from WritePlanProcess only in its procedure,
        /// valtavanSP_WRITE_PLAN_PROCESS_MODEL, and its two parameter names.
        /// </summary>
        public static void WritePlanProcessModel(string rConnectionString, Int64 ID_CLASS, string PlanProcess)
        {
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WRITE_PLAN_PROCESS_MODEL", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            SqlParameter parKOD_PLAN_PROCESS_MODEL = new SqlParameter("@parKOD_PLAN_PROCESS_MODEL", SqlDbType.BigInt, 8);
            parKOD_PLAN_PROCESS_MODEL.Value = ID_CLASS;
            myCommand.Parameters.Add(parKOD_PLAN_PROCESS_MODEL);
            SqlParameter parPLAN_PROCESS_MODEL = new SqlParameter("@parPLAN_PROCESS_MODEL", SqlDbType.NVarChar, 300000000);
            parPLAN_PROCESS_MODEL.Value = PlanProcess;
            myCommand.Parameters.Add(parPLAN_PROCESS_MODEL);
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("WritePlanProcess error." + e.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }
        public static void WritePlanGraphModel(string rConnectionString, Int64 ID_CLASS, string PlanGraph)
        {
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WRITE_PLAN_GRAPH", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            SqlParameter parKOD_GRAPH_MODEL = new SqlParameter("@parKOD_GRAPH_MODEL", SqlDbType.BigInt, 8);
            parKOD_GRAPH_MODEL.Value = ID_CLASS;
            myCommand.Parameters.Add(parKOD_GRAPH_MODEL);
            SqlParameter parGRAPH_MODEL = new SqlParameter("@parGRAPH_MODEL", SqlDbType.NVarChar, 300000000);
            parGRAPH_MODEL.Value = PlanGraph;
            myCommand.Parameters.Add(parGRAPH_MODEL);
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("WritePlanProcess error." + e.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }
        /// <summary>
        /// Writes GRAPH_INPUT under KOD_GRAPH via valtavanSP_WRITE_GRAPH_INPUT, with the same open,
        /// execute and close sequence as the other write methods.
        /// </summary>
        public static void WriteGraphInput(string rConnectionString, Int64 KOD_GRAPH, string GRAPH_INPUT)
        {
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WRITE_GRAPH_INPUT", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            SqlParameter parKOD_GRAPH = new SqlParameter("@parKOD_GRAPH", SqlDbType.BigInt, 8);
            parKOD_GRAPH.Value = KOD_GRAPH;
            myCommand.Parameters.Add(parKOD_GRAPH);
            SqlParameter parGRAPH_INPUT = new SqlParameter("@parGRAPH_INPUT", SqlDbType.NVarChar, 300000000);
            parGRAPH_INPUT.Value = GRAPH_INPUT;
            myCommand.Parameters.Add(parGRAPH_INPUT);
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("WritePlanProcess error." + e.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }

        public static void WritePlanPartlyProcess(string rConnectionString, Int64 ID_USER, string PlanProcess)
        {
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WRITE_PLAN_PARTLY_PROCESS", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            SqlParameter parID_USER = new SqlParameter("@parID_USER", SqlDbType.BigInt, 8);
            parID_USER.Value = ID_USER;
            myCommand.Parameters.Add(parID_USER);
            SqlParameter parPLAN_PROCESS = new SqlParameter("@parPLAN_PROCESS", SqlDbType.NVarChar, 300000000);
            parPLAN_PROCESS.Value = PlanProcess;
            myCommand.Parameters.Add(parPLAN_PROCESS);
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("WritePlanProcess error." + e.Message);
            }
            finally
            {
                myConnection.Close();
            }
        }
        /// <summary>
        /// Sends each (propId, propId_Father) pair in ListRelate to InsertTo_TRELATE_CLASS_ID in a
        /// single call as a table-valued parameter, instead of making one call per row.
        /// </summary>
        public static void InsertRelateClass(string rConnectionString, List<Cl_RowRollRelate> ListRelate)
        {
            // The try also covers building the table, but only SqlException is caught, so a null
            // ListRelate surfaces as an unwrapped exception.
            try
            {
                DataTable table = new DataTable("tRelate");

                // Columns are matched to the server table type by position, so ID must stay first
                // and ID_F second. For example, a row with propId 5 and propId_Father 2 is sent as
                // (5, 2).
                table.Columns.Add("ID", typeof(Int64));
                table.Columns.Add("ID_F", typeof(Int64));

                Int64 id;
                Int64 id_f;
                foreach (Cl_RowRollRelate r in ListRelate)
                {
                    id = r.propId;
                    id_f = r.propId_Father;

                    // Rows.Add takes values in column order. A duplicate pair is added twice,
                    // because the DataTable has no key.
                    table.Rows.Add(id, id_f);
                }
                SqlConnection myConnection = new SqlConnection(rConnectionString);
                SqlCommand myCommand = new SqlCommand("InsertTo_TRELATE_CLASS_ID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // SqlDbType.Structured makes SqlClient send the DataTable rows as a table-valued
                // parameter.
                SqlParameter parTempTable = new SqlParameter("@parTempTableRelate", SqlDbType.Structured, -1);
                parTempTable.Value = table;
                myCommand.Parameters.Add(parTempTable);

                // The using block disposes, and so closes, the connection even when
                // ExecuteNonQuery throws, in place of the finally used by the other methods.
                using (myConnection)
                {
                    myConnection.Open();
                    myCommand.ExecuteNonQuery();
                }
            }
            catch (SqlException e)
            {
                throw new ApplicationException("InserRelateClass error." + e.Message);
            }
        }

    }

}

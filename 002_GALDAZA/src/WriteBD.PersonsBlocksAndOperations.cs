/*
 * Runs one stored procedure per method against the database named by the connection string, as
 * static members of the partial class WriteBD. Each method builds a new SqlConnection and
 * SqlCommand, copies fields of a CL_PERSON, CL_ORDER, clOPERATION or clPROCEDURE object, or plain
 * ids, into named parameters, and executes without reading any rows. Methods that declare
 * @parRETURN_COD read that output value after the connection is closed and return it. Any
 * SqlException is rethrown as an ApplicationException tagged with a method name. The methods share
 * no state, and nothing in them makes one call depend on another.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;


namespace GaldaZa
{
    public partial class WriteBD
    {
        public static int INSERT_PERSON(string pConnectionString, CL_PERSON pCL_PERSON )
        {
            // Overwritten only after ExecuteNonQuery succeeds. On any exception the method throws,
            // so this 0 is never returned by itself.
            int lcReturn = 0;

            // A fresh connection per call, so concurrent calls never share one. It stays closed
            // until Open inside the try. A malformed connection string fails here, outside the
            // try, and is not wrapped.
            SqlConnection objSqlConnection = new SqlConnection(pConnectionString);
            // CommandType.StoredProcedure makes the text a procedure name, not an SQL batch.
            // Parameters are then matched by name, so the order of the Add calls below does not
            // matter.
            SqlCommand objSqlCommand = new SqlCommand("valtavanSP_INSERT_PERSON", objSqlConnection);
            objSqlCommand.CommandType = CommandType.StoredProcedure;

            // The key comes from the caller's object, not from this method. For fixed-size types
            // such as BigInt, Int and Date, SqlClient ignores the size argument.
            objSqlCommand.Parameters.Add(new SqlParameter("@parID_PERSON", SqlDbType.BigInt, 8));
            // A null property value means the parameter is sent as "use default". That is not the
            // same as DBNull.Value, which sends an explicit SQL NULL.
            objSqlCommand.Parameters["@parID_PERSON"].Value = pCL_PERSON.propID_PERSON;

            // For VarChar parameters the size caps what is sent. A 120-character string set here
            // reaches the procedure as its first 100 characters, with no error.
            objSqlCommand.Parameters.Add(new SqlParameter("@parCLOCK_NUMBER", SqlDbType.VarChar, 100));
            objSqlCommand.Parameters["@parCLOCK_NUMBER"].Value = pCL_PERSON.propCLOCK_NUMBER;

            objSqlCommand.Parameters.Add(new SqlParameter("@parFAMILY", SqlDbType.VarChar, 50));
            objSqlCommand.Parameters["@parFAMILY"].Value = pCL_PERSON.propFAMILY;

            objSqlCommand.Parameters.Add(new SqlParameter("@parNAME_PERSON", SqlDbType.VarChar, 50));
            objSqlCommand.Parameters["@parNAME_PERSON"].Value = pCL_PERSON.propNAME_PERSON;

            objSqlCommand.Parameters.Add(new SqlParameter("@parPATRONYMIC", SqlDbType.VarChar, 50));
            objSqlCommand.Parameters["@parPATRONYMIC"].Value = pCL_PERSON.propPATRONYMIC;

            // Only 2 characters go through, so "ABC" is sent as "AB". The same cap applies to
            // @parINIT_PATRON below.
            objSqlCommand.Parameters.Add(new SqlParameter("@parINIT_NAME", SqlDbType.VarChar, 2));
            objSqlCommand.Parameters["@parINIT_NAME"].Value = pCL_PERSON.propINIT_NAME;

            objSqlCommand.Parameters.Add(new SqlParameter("@parINIT_PATRON", SqlDbType.VarChar, 2));
            objSqlCommand.Parameters["@parINIT_PATRON"].Value = pCL_PERSON.propINIT_PATRON;

            // A SQL date keeps no time of day. A value carrying a time reaches the procedure as
            // its date part only.
            objSqlCommand.Parameters.Add(new SqlParameter("@parDATE_BIRTH", SqlDbType.Date, 3));
            objSqlCommand.Parameters["@parDATE_BIRTH"].Value = pCL_PERSON.propDATE_BIRTH;

            objSqlCommand.Parameters.Add(new SqlParameter("@parTEL", SqlDbType.VarChar, 20));
            objSqlCommand.Parameters["@parTEL"].Value = pCL_PERSON.propTEL;

            objSqlCommand.Parameters.Add(new SqlParameter("@parEMAIL", SqlDbType.VarChar, 100));
            objSqlCommand.Parameters["@parEMAIL"].Value = pCL_PERSON.propEMAIL;

            objSqlCommand.Parameters.Add(new SqlParameter("@parDOC_NAME", SqlDbType.VarChar, 50));
            objSqlCommand.Parameters["@parDOC_NAME"].Value = pCL_PERSON.propDOC_NAME;

            objSqlCommand.Parameters.Add(new SqlParameter("@parDOC_SERIES", SqlDbType.VarChar, 50));
            objSqlCommand.Parameters["@parDOC_SERIES"].Value = pCL_PERSON.propDOC_SERIES;

            // This is the widest person field at 300 characters. @parEDUC_ORG below allows 500.
            objSqlCommand.Parameters.Add(new SqlParameter("@parDOC_GIVE_ORG", SqlDbType.VarChar, 300));
            objSqlCommand.Parameters["@parDOC_GIVE_ORG"].Value = pCL_PERSON.propDOC_GIVE_ORG;

            objSqlCommand.Parameters.Add(new SqlParameter("@parDOC_GIVE_DATE", SqlDbType.Date, 3));
            objSqlCommand.Parameters["@parDOC_GIVE_DATE"].Value = pCL_PERSON.propDOC_GIVE_DATE;

            objSqlCommand.Parameters.Add(new SqlParameter("@parEDUC", SqlDbType.VarChar, 200));
            objSqlCommand.Parameters["@parEDUC"].Value = pCL_PERSON.propEDUC;

            objSqlCommand.Parameters.Add(new SqlParameter("@parEDUC_ORG", SqlDbType.VarChar, 500));
            objSqlCommand.Parameters["@parEDUC_ORG"].Value = pCL_PERSON.propEDUC_ORG;

            // Sent as text of at most 4 characters, so a longer value such as "20245" becomes
            // "2024".
            objSqlCommand.Parameters.Add(new SqlParameter("@parEDUC_GOD_FINISH", SqlDbType.VarChar, 4));
            objSqlCommand.Parameters["@parEDUC_GOD_FINISH"].Value = pCL_PERSON.propEDUC_GOD_FINISH;

            // The creation timestamp is taken from the object, not stamped here. A DateTime before
            // 1753 is outside the SQL datetime range and fails during execution with a
            // non-SqlException error that the catch below does not wrap.
            objSqlCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            objSqlCommand.Parameters["@parDATE_CREATE"].Value = pCL_PERSON.propDATE_CREATE;

            // An Output parameter with no initial value. The procedure must assign it. The
            // "RETURN_COD" source column only matters for DataAdapter mapping and plays no part in
            // ExecuteNonQuery.
            objSqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            
      

            try
            {
                // Open and execute share one try, so a failed connect and a failed procedure both
                // produce the same wrapped exception.
                objSqlConnection.Open();
                objSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                // Only the SqlException message text is kept. The original exception is not
                // attached as InnerException, so its error number and stack are lost to callers.
                throw new ApplicationException("INSERT_PERSON error. " + e.Message);

            }
            finally
            {
                // Runs on success and on failure. Closing a connection that never opened is
                // harmless, so a failed Open still reaches the throw above.
                objSqlConnection.Close();
            }

            // Output values are filled in when ExecuteNonQuery completes, so reading after Close
            // is valid. If the procedure leaves the value unset it holds DBNull, and this cast
            // throws InvalidCastException.
            lcReturn = (int)(objSqlCommand.Parameters["@parRETURN_COD"].Value);
            return lcReturn;
        }


        public static int INSERT_ORDER(string pConnectionString, CL_ORDER pCL_ORDER)
        {
            int lcReturn = 0;

            SqlConnection objSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand objSqlCommand = new SqlCommand("valtavanSP_INSERT_ORDER", objSqlConnection);
            objSqlCommand.CommandType = CommandType.StoredProcedure;

            objSqlCommand.Parameters.Add(new SqlParameter("@parID_ORDER", SqlDbType.BigInt, 8));
            objSqlCommand.Parameters["@parID_ORDER"].Value = pCL_ORDER.propID_ORDER;

            // Number and name each allow 500 characters. The full name below allows 1500, and
            // longer strings are cut to those sizes when sent.
            objSqlCommand.Parameters.Add(new SqlParameter("@parNUMBER_ORDER", SqlDbType.VarChar, 500));
            objSqlCommand.Parameters["@parNUMBER_ORDER"].Value = pCL_ORDER.propNUMBER_ORDER;

            objSqlCommand.Parameters.Add(new SqlParameter("@parNAME_ORDER", SqlDbType.VarChar, 500));
            objSqlCommand.Parameters["@parNAME_ORDER"].Value = pCL_ORDER.propNAME_ORDER;

            objSqlCommand.Parameters.Add(new SqlParameter("@parFULL_NAME_ORDER", SqlDbType.VarChar, 1500));
            objSqlCommand.Parameters["@parFULL_NAME_ORDER"].Value = pCL_ORDER.propFULL_NAME_ORDER;

            // Date-only parameter. Any time of day in propDATE_ORDER is not stored in it.
            objSqlCommand.Parameters.Add(new SqlParameter("@parDATE_ORDER", SqlDbType.Date, 3));
            objSqlCommand.Parameters["@parDATE_ORDER"].Value = pCL_ORDER.propDATE_ORDER;

            objSqlCommand.Parameters.Add(new SqlParameter("@parDESCRIPT_ORDER", SqlDbType.VarChar, 500));
            objSqlCommand.Parameters["@parDESCRIPT_ORDER"].Value = pCL_ORDER.propDESCRIPT_ORDER;



            // Taken from the caller's object like the other DATE_CREATE parameters in this class.
            // It is subject to the same SQL datetime lower bound.
            objSqlCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            objSqlCommand.Parameters["@parDATE_CREATE"].Value = pCL_ORDER.propDATE_CREATE;

            // Must be set by valtavanSP_INSERT_ORDER, or the cast when reading it back fails on
            // DBNull.
            objSqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));


            try
            {
                objSqlConnection.Open();
                objSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                // The message is prefixed with the method name so callers can tell which write
                // failed.
                throw new ApplicationException("INSERT_ORDER error. " + e.Message);

            }
            finally
            {
                objSqlConnection.Close();
            }

            // Read after the finally block, since output parameters stay available on the command
            // after the connection closes.
            lcReturn = (int)(objSqlCommand.Parameters["@parRETURN_COD"].Value);
            return lcReturn;
        }


        public static int INSERT_BO(string pConnectionString, clOPERATION P_clOPERATION)
        {
            int lcReturn = 0;

            SqlConnection objSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand objSqlCommand = new SqlCommand("valtavanSP_INSERT_BO", objSqlConnection);
            objSqlCommand.CommandType = CommandType.StoredProcedure;

            objSqlCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            objSqlCommand.Parameters["@parID_BO"].Value = P_clOPERATION.propID_BO;

            // The parent key. DELETE_BO and INSERT_BO_TO_OPERATION_RECEIV send an id under this
            // same parameter name.
            objSqlCommand.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            objSqlCommand.Parameters["@parFK_ID_BP"].Value = P_clOPERATION.propFK_ID_BP;

            objSqlCommand.Parameters.Add(new SqlParameter("@parNAME_BO", SqlDbType.VarChar, 500));
            objSqlCommand.Parameters["@parNAME_BO"].Value = P_clOPERATION.propNAME_BO;

            // Int parameters carry full 32-bit values, and the size 4 is ignored. Zero or negative
            // codes and positions go through unchanged.
            objSqlCommand.Parameters.Add(new SqlParameter("@parKOD_TYPE_BO", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parKOD_TYPE_BO"].Value = P_clOPERATION.propKOD_TYPE_BO;

            objSqlCommand.Parameters.Add(new SqlParameter("@parPOS_LEFT", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parPOS_LEFT"].Value = P_clOPERATION.propPOS_LEFT;

            objSqlCommand.Parameters.Add(new SqlParameter("@parPOS_TOP", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parPOS_TOP"].Value = P_clOPERATION.propPOS_TOP;

            objSqlCommand.Parameters.Add(new SqlParameter("@parSYGN_Y", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parSYGN_Y"].Value = P_clOPERATION.propSYGN_Y;

            objSqlCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            objSqlCommand.Parameters["@parDATE_CREATE"].Value = P_clOPERATION.propDATE_CREATE;

            // Read back after execution, so the procedure must assign it on every path it can
            // take.
            objSqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));


            try
            {
                // The connection stays open only for this single ExecuteNonQuery.
                objSqlConnection.Open();
                objSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                // The wrapper carries only the message text of the SqlException.
                throw new ApplicationException("INSERT_BO error. " + e.Message);

            }
            finally
            {
                objSqlConnection.Close();
            }

            // Unboxed straight to int. A non-int value from the procedure would fail here rather
            // than inside the try.
            lcReturn = (int)(objSqlCommand.Parameters["@parRETURN_COD"].Value);
            return lcReturn;
        }

        public static int UPDATA_OPERATION(string pConnectionString, clOPERATION P_clOPERATION)
        {
            int lcReturn = 0;

            SqlConnection objSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand objSqlCommand = new SqlCommand("valtavanSP_UPDATA_OPERATION", objSqlConnection);
            objSqlCommand.CommandType = CommandType.StoredProcedure;

            // Sent as an ordinary input. Nothing here checks that the id already exists, so an
            // unknown id is left to the procedure to handle.
            objSqlCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            objSqlCommand.Parameters["@parID_BO"].Value = P_clOPERATION.propID_BO;

            objSqlCommand.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            objSqlCommand.Parameters["@parFK_ID_BP"].Value = P_clOPERATION.propFK_ID_BP;

            objSqlCommand.Parameters.Add(new SqlParameter("@parNAME_BO", SqlDbType.VarChar, 500));
            objSqlCommand.Parameters["@parNAME_BO"].Value = P_clOPERATION.propNAME_BO;

            objSqlCommand.Parameters.Add(new SqlParameter("@parKOD_TYPE_BO", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parKOD_TYPE_BO"].Value = P_clOPERATION.propKOD_TYPE_BO;

            objSqlCommand.Parameters.Add(new SqlParameter("@parPOS_LEFT", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parPOS_LEFT"].Value = P_clOPERATION.propPOS_LEFT;

            objSqlCommand.Parameters.Add(new SqlParameter("@parPOS_TOP", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parPOS_TOP"].Value = P_clOPERATION.propPOS_TOP;

            objSqlCommand.Parameters.Add(new SqlParameter("@parSYGN_Y", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parSYGN_Y"].Value = P_clOPERATION.propSYGN_Y;

            // Passed through unchanged, so an update sends the object's existing creation time
            // rather than the current time.
            objSqlCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            objSqlCommand.Parameters["@parDATE_CREATE"].Value = P_clOPERATION.propDATE_CREATE;

            objSqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));


            try
            {
                objSqlConnection.Open();
                objSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                // Wraps procedure or connection failures for this update.
                throw new ApplicationException("UPDATA_OPERATION error. " + e.Message);

            }
            finally
            {
                objSqlConnection.Close();
            }

            // Cast from the output value. It throws InvalidCastException if the procedure returned
            // no value.
            lcReturn = (int)(objSqlCommand.Parameters["@parRETURN_COD"].Value);
            return lcReturn;
        }

        /// <summary>
        /// Runs valtavanSP_TRUNCATE_TOPERATION_RECEIVE with no parameters and returns nothing.
        /// Success is signalled only by the absence of an exception.
        /// </summary>
        public static void TRUNCATE_TOPERATION_RECEIVE(string pConnectionString)
        {

            // Uses the same per-call connection pattern as the methods above, under lc-prefixed
            // local names.
            SqlConnection lcSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand lcSqlCommand = new SqlCommand("valtavanSP_TRUNCATE_TOPERATION_RECEIVE", lcSqlConnection);
            lcSqlCommand.CommandType = CommandType.StoredProcedure;

            try
            {
                lcSqlConnection.Open();
                lcSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                // The only failure signal from this method.
                throw new ApplicationException("TRUNCATE_TOPERATION_RECEIVE error. " + e.Message);

            }
            finally
            {
                lcSqlConnection.Close();
            }

        }

        /// <summary>
        /// Sends a BO id and a parent id to valtavanSP_INSERT_BO_TO_TOPERATION_RECEIVE. No output
        /// parameter is declared and lcReturn is never reassigned, so a call that does not throw
        /// returns 0.
        /// </summary>
        public static int INSERT_BO_TO_OPERATION_RECEIV(string pConnectionString, long pID_BO,long pID_BP)
        {
            int lcReturn = 0;

            SqlConnection lcSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand lcSqlCommand = new SqlCommand("valtavanSP_INSERT_BO_TO_TOPERATION_RECEIVE", lcSqlConnection);
            lcSqlCommand.CommandType = CommandType.StoredProcedure;


            // The two ids are copied as given. Zero or negative values are not rejected here.
            lcSqlCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            lcSqlCommand.Parameters["@parID_BO"].Value = pID_BO;

            lcSqlCommand.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            lcSqlCommand.Parameters["@parFK_ID_BP"].Value = pID_BP;

            try
            {
                lcSqlConnection.Open();
                lcSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                // The tag text in this message differs from the method name, so search for it as
                // written when matching logs.
                throw new ApplicationException("INSERT_BO_TO_OPARATION_RECEIV error. " + e.Message);

            }
            finally
            {
                lcSqlConnection.Close();
            }


            // Always 0 at this point, since the procedure gives back nothing that is read.
            return lcReturn;
        }

        /// <summary>
        /// Sends a user id and a unit id to valtavanSP_INSERT_SELECT_UNIT. There is no output
        /// parameter, so a call that does not throw returns 0.
        /// </summary>
        public static int INSERT_USER_UNIT_TO_TSELECT_UNIT(string pConnectionString, long pID_USER, long pID_UNIT)
        {
            int lcReturn = 0;

            SqlConnection lcSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand lcSqlCommand = new SqlCommand("valtavanSP_INSERT_SELECT_UNIT", lcSqlConnection);
            lcSqlCommand.CommandType = CommandType.StoredProcedure;


            lcSqlCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            lcSqlCommand.Parameters["@parID_USER"].Value = pID_USER;

            lcSqlCommand.Parameters.Add(new SqlParameter("@parID_UNIT", SqlDbType.BigInt, 8));
            lcSqlCommand.Parameters["@parID_UNIT"].Value = pID_UNIT;

            try
            {
                // A duplicate user and unit pair is handled by the procedure. Only a raised SQL
                // error becomes an exception here.
                lcSqlConnection.Open();
                lcSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("INSERT_USER_UNIT_TO_TSELECT_UNIT error. " + e.Message);

            }
            finally
            {
                lcSqlConnection.Close();
            }


            // Not tied to any database result.
            return lcReturn;
        }
        public static int INSERT_USER_PROC_TO_TSELECT_PROC(string pConnectionString, long pID_USER, long pID_PROC)
        {
            int lcReturn = 0;

            SqlConnection lcSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand lcSqlCommand = new SqlCommand("valtavanSP_INSERT_BP_FOR_POST", lcSqlConnection);
            lcSqlCommand.CommandType = CommandType.StoredProcedure;


            lcSqlCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            lcSqlCommand.Parameters["@parID_USER"].Value = pID_USER;

            lcSqlCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            lcSqlCommand.Parameters["@parID_PROC"].Value = pID_PROC;

            // Unlike the two id-pair inserts above, this one declares the output parameter, so its
            // result comes from the database.
            lcSqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                lcSqlConnection.Open();
                lcSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("INSERT_USER_PROC_TO_TSELECT_PROC error. " + e.Message);

            }
            finally
            {
                lcSqlConnection.Close();
            }

            // Throws InvalidCastException if the procedure left the output unset.
            lcReturn = (int)(lcSqlCommand.Parameters["@parRETURN_COD"].Value);
            return lcReturn;
        }

        /// <summary>
        /// Runs valtavanSP_CLEAR_BP_FOR_POST for one user id and returns nothing. Any error raised
        /// by the procedure surfaces as ApplicationException.
        /// </summary>
        public static void CLEAR_BP_FOR_POST(string pConnectionString, long pID_USER)
        {

            SqlConnection lcSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand lcSqlCommand = new SqlCommand("valtavanSP_CLEAR_BP_FOR_POST", lcSqlConnection);
            lcSqlCommand.CommandType = CommandType.StoredProcedure;

            // The single key for the call. What it clears is decided entirely by the procedure.
            lcSqlCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            lcSqlCommand.Parameters["@parID_USER"].Value = pID_USER;


            try
            {
                lcSqlConnection.Open();
                lcSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("CLEAR_BP_FOR_POST error. " + e.Message);

            }
            finally
            {
                lcSqlConnection.Close();
            }

        }

        public static void DELETE_BO(string pConnectionString, long pID_PROC)
        {

            SqlConnection lcSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand lcSqlCommand = new SqlCommand("valtavanSP_DELETE_BO", lcSqlConnection);
            lcSqlCommand.CommandType = CommandType.StoredProcedure;


          

            lcSqlCommand.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            // A value matching no rows is not an error here. ExecuteNonQuery's affected-row count
            // is discarded.
            lcSqlCommand.Parameters["@parFK_ID_BP"].Value = pID_PROC;



            try
            {
                lcSqlConnection.Open();
                lcSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("DELETE_BO error. " + e.Message);

            }
            finally
            {
                lcSqlConnection.Close();
            }

        }

        public static void DELETE_GRAPH_ELEMENT(string pConnectionString, long pID_ELEMENT)
        {

            SqlConnection lcSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand lcSqlCommand = new SqlCommand("valtavanSP_DELETE_GRAPH_ELEMENT", lcSqlConnection);
            lcSqlCommand.CommandType = CommandType.StoredProcedure;


            lcSqlCommand.Parameters.Add(new SqlParameter("@parID_ELEM", SqlDbType.BigInt, 8));
            lcSqlCommand.Parameters["@parID_ELEM"].Value = pID_ELEMENT;



            try
            {
                lcSqlConnection.Open();
                // Errors only appear as exceptions. A missing element does not raise one unless
                // the procedure raises it.
                lcSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("DELETE_GRAPH_ELEMENT error. " + e.Message);

            }
            finally
            {
                lcSqlConnection.Close();
            }

        }

        public static void DELETE_OPERATION_WHITH_ATTR(string pConnectionString, long pID_BO)
        {

            SqlConnection lcSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand lcSqlCommand = new SqlCommand("valtavanSP_DELETE_ATTR_OPERATION", lcSqlConnection);
            lcSqlCommand.CommandType = CommandType.StoredProcedure;


            // The id is sent as given, and the procedure decides which rows it reaches.
            lcSqlCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            lcSqlCommand.Parameters["@parID_BO"].Value = pID_BO;


            try
            {
                lcSqlConnection.Open();
                lcSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("DELETE_OPERATION_WHITH_ATTR error. " + e.Message);

            }
            finally
            {
                lcSqlConnection.Close();
            }

            

        }


        /// <summary>
        /// Runs valtavanSP_DELETE_ATTR_OPERATION for one BO id. It carries the same exception tag
        /// as DELETE_OPERATION_WHITH_ATTR, so logs do not tell the two apart.
        /// </summary>
        public static void DELETE_ATTR_OPERATION(string pConnectionString, long pID_BO)
        {

            SqlConnection lcSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand lcSqlCommand = new SqlCommand("valtavanSP_DELETE_ATTR_OPERATION", lcSqlConnection);
            lcSqlCommand.CommandType = CommandType.StoredProcedure;


            lcSqlCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            lcSqlCommand.Parameters["@parID_BO"].Value = pID_BO;


            try
            {
                // As in every method here, the connection is open only for this one execution.
                lcSqlConnection.Open();
                lcSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("DELETE_OPERATION_WHITH_ATTR error. " + e.Message);

            }
            finally
            {
                lcSqlConnection.Close();
            }



        }

        public static int UPDATA_BO(string pConnectionString, clOPERATION P_clOPERATION)
        {
            int lcReturn = 0;

            SqlConnection objSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand objSqlCommand = new SqlCommand("valtavanSP_UPDATA_BO", objSqlConnection);
            objSqlCommand.CommandType = CommandType.StoredProcedure;

            // The id and parent key are both sent, and the procedure chooses how they select the
            // row.
            objSqlCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            objSqlCommand.Parameters["@parID_BO"].Value = P_clOPERATION.propID_BO;

            objSqlCommand.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            objSqlCommand.Parameters["@parFK_ID_BP"].Value = P_clOPERATION.propFK_ID_BP;

            objSqlCommand.Parameters.Add(new SqlParameter("@parNAME_BO", SqlDbType.VarChar, 500));
            objSqlCommand.Parameters["@parNAME_BO"].Value = P_clOPERATION.propNAME_BO;

            objSqlCommand.Parameters.Add(new SqlParameter("@parKOD_TYPE_BO", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parKOD_TYPE_BO"].Value = P_clOPERATION.propKOD_TYPE_BO;

            objSqlCommand.Parameters.Add(new SqlParameter("@parPOS_LEFT", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parPOS_LEFT"].Value = P_clOPERATION.propPOS_LEFT;

            objSqlCommand.Parameters.Add(new SqlParameter("@parPOS_TOP", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parPOS_TOP"].Value = P_clOPERATION.propPOS_TOP;

            // Passed from the object as is. It is not refreshed to the current time.
            objSqlCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            objSqlCommand.Parameters["@parDATE_CREATE"].Value = P_clOPERATION.propDATE_CREATE;

            // An uninitialised output, filled in only by the procedure.
            objSqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                objSqlConnection.Open();
                objSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                // This message uses the INSERT_BO tag, so an error from this method reads like one
                // from INSERT_BO.
                throw new ApplicationException("INSERT_BO error. " + e.Message);

            }
            finally
            {
                objSqlConnection.Close();
            }

            // Throws InvalidCastException on DBNull if the procedure skipped assigning it.
            lcReturn = (int)(objSqlCommand.Parameters["@parRETURN_COD"].Value);
            return lcReturn;
        }

        public static int UPDATE_SIZE_FONT(string pConnectionString, int pFontSize)
        {
            int lcReturn = 0;

            SqlConnection objSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand objSqlCommand = new SqlCommand("valtavanSP_UPDATE_SIZE_FONT", objSqlConnection);
            objSqlCommand.CommandType = CommandType.StoredProcedure;

            // The size is not range-checked. 0, negative or very large values reach the procedure
            // unchanged.
            objSqlCommand.Parameters.Add(new SqlParameter("@parFONT_SIZE", SqlDbType.Int,4));
            objSqlCommand.Parameters["@parFONT_SIZE"].Value = pFontSize;

            objSqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                objSqlConnection.Open();
                objSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                throw new ApplicationException("INSERT_BO error. " + e.Message);

            }
            finally
            {
                objSqlConnection.Close();
            }

            // Read after Close, like the other return codes.
            lcReturn = (int)(objSqlCommand.Parameters["@parRETURN_COD"].Value);
            return lcReturn;
        }

        public static int INSERT_BP(string pConnectionString, clPROCEDURE P_clPROCEDURE)
        {
            int lcReturn = 0;

            SqlConnection objSqlConnection = new SqlConnection(pConnectionString);
            SqlCommand objSqlCommand = new SqlCommand("valtavanSP_INSERT_BP", objSqlConnection);
            objSqlCommand.CommandType = CommandType.StoredProcedure;

            objSqlCommand.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
            objSqlCommand.Parameters["@parID_BP"].Value = P_clPROCEDURE.propID_BP;

            objSqlCommand.Parameters.Add(new SqlParameter("@parNAME_BP", SqlDbType.VarChar, 500));
            objSqlCommand.Parameters["@parNAME_BP"].Value = P_clPROCEDURE.propNAME_BP;

            // The full name is capped at 1000 characters and the description below at 1500. Longer
            // text is cut to those lengths when sent.
            objSqlCommand.Parameters.Add(new SqlParameter("@parFULL_NAME_BP", SqlDbType.VarChar, 1000));
            objSqlCommand.Parameters["@parFULL_NAME_BP"].Value = P_clPROCEDURE.propFULL_NAME_BP;

            objSqlCommand.Parameters.Add(new SqlParameter("@parPRIORITY", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parPRIORITY"].Value = P_clPROCEDURE.propPRIORITY;

            objSqlCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            objSqlCommand.Parameters["@parDATE_CREATE"].Value = P_clPROCEDURE.propDATE_CREATE;

            // Declared after DATE_CREATE, unlike the other inserts. With named stored-procedure
            // parameters, declaration order has no effect.
            objSqlCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", SqlDbType.VarChar, 1500));
            objSqlCommand.Parameters["@parDESCRIPTION"].Value = P_clPROCEDURE.propDESCRIPTION;

            // A BigInt key supplied by the caller's object. It is not checked against existing
            // rows here.
            objSqlCommand.Parameters.Add(new SqlParameter("@parFK_ID_POST", SqlDbType.BigInt, 8));
            objSqlCommand.Parameters["@parFK_ID_POST"].Value = P_clPROCEDURE.propFK_ID_POST;

            objSqlCommand.Parameters.Add(new SqlParameter("@parTYPE_BP", SqlDbType.Int, 4));
            objSqlCommand.Parameters["@parTYPE_BP"].Value = P_clPROCEDURE.propTYPE_BP;

            // The procedure must assign it, or reading it below fails.
            objSqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                objSqlConnection.Open();
                objSqlCommand.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                // This method also uses the INSERT_BO tag in its exception message.
                throw new ApplicationException("INSERT_BO error. " + e.Message);

            }
            finally
            {
                objSqlConnection.Close();
            }

            // The integer returned to the caller is exactly what valtavanSP_INSERT_BP wrote to its
            // output parameter.
            lcReturn = (int)(objSqlCommand.Parameters["@parRETURN_COD"].Value);
            return lcReturn;
        }

    }
}

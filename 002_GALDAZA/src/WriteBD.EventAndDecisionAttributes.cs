/*
 * Sends the attributes of graph objects to SQL Server stored procedures, with one static method
 * per object kind, and adds a vertex to the XML graph document stored in the database. Each of the
 * eight update methods opens its own connection and copies the properties of the given attribute
 * object into typed stored-procedure parameters. It then runs the procedure and returns the
 * integer the procedure leaves in its @parRETURN_COD output parameter. The methods share no state,
 * so every call stands alone and needs only a connection string. ADD_NODE_TO_GRAPH reads the graph
 * document stored under key 1 and inserts a new child element under the element with the chosen
 * id. It then writes the whole document back through ClWriteRootClass.WriteGraphInput and returns
 * 0 or a number marking how far it got.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml;
using System.Security.Principal;
using System.Xml.Linq;
using System.Linq;

namespace GaldaZa
{
    public partial class WriteBD
    {

        //valtavanSP_UPDATE_TATTRIB_EVENT_MIDDLE---------------------------------------------------------------------------------------------------------
        public static Int32 UPDATE_TATTRIB_EVENT_MIDDLE(string pConnectionString, CL_ATTR_EVENT_MIDDLE P_CL_ATTR_EVENT_MIDDLE)
        {

            // Writes one object's attributes through valtavanSP_UPDATE_TATTRIB_EVENT_MIDDLE. It
            // returns whatever status the procedure stores in @parRETURN_COD, so the meaning of
            // each code is defined in the procedure, not here. On every path that returns
            // normally, the initial 0 is overwritten.
            Int32 iProcReturn = 0;

            SqlConnection cnn;

            // Each call builds its own connection from the string it is given. SqlClient pools
            // physical connections by connection string, so this repeated open and close per call
            // does not reconnect to the server each time.
            cnn = new SqlConnection(pConnectionString);
            // With CommandType.StoredProcedure, SqlClient sends the name as a procedure call and
            // binds parameters by name. The @par names must therefore match the procedure's
            // parameter names exactly, while their order in the collection does not matter.
            SqlCommand drCommand = new SqlCommand("valtavanSP_UPDATE_TATTRIB_EVENT_MIDDLE", cnn);
            drCommand.CommandType = System.Data.CommandType.StoredProcedure;
            // Every input gets an explicit SqlDbType and is then assigned the matching property.
            // If a property holds C# null rather than DBNull.Value, SqlClient does not send that
            // parameter, and the procedure either uses its default or fails with a
            // missing-parameter error.
            drCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            drCommand.Parameters["@parID_BO"].Value = P_CL_ATTR_EVENT_MIDDLE.propID_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            drCommand.Parameters["@parNAME_BO"].Value = P_CL_ATTR_EVENT_MIDDLE.propNAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            drCommand.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_EVENT_MIDDLE.propSHORT_NAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            drCommand.Parameters["@parKOD_BO"].Value = P_CL_ATTR_EVENT_MIDDLE.propKOD_BO;

            // The delay values travel as SQL time, so the properties must convert to TimeSpan. SQL
            // time only covers durations under one day, so a delay of 24 hours or more does not
            // fit.
            drCommand.Parameters.Add(new SqlParameter("@parDELAY_MAX", System.Data.SqlDbType.Time, 5));
            drCommand.Parameters["@parDELAY_MAX"].Value = P_CL_ATTR_EVENT_MIDDLE.propDELAY_MAX;

            drCommand.Parameters.Add(new SqlParameter("@parDELAY_MIN", System.Data.SqlDbType.Time, 5));
            drCommand.Parameters["@parDELAY_MIN"].Value = P_CL_ATTR_EVENT_MIDDLE.propDELAY_MIN;

            // The long constructor declares the output parameter with direction Output, precision
            // and scale 0, source column RETURN_COD (used only by data adapters), the default row
            // version and a null starting value. SqlClient fills in its value only after execution
            // completes.
            drCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            // Only Open and the execution are guarded. Building the parameters above involves no
            // server access.
            try
            {
                cnn.Open();
                drCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                // A SqlException from Open or from the procedure is rethrown as an
                // ApplicationException carrying a fixed prefix plus the original message text. The
                // SqlException is not attached as InnerException, so its error number is not
                // visible to the caller. Other exception types pass through unchanged.
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + ex.Message);
            }
            finally
            {
                // Close runs on success and failure alike and returns the connection to the pool.
                // Closing a connection that never opened does nothing, so a failed Open is also
                // covered.
                cnn.Close();
            }

            // Output values stay on the command's parameter after the connection closes, which is
            // why the read can follow Close. If the procedure never sets @parRETURN_COD, Value is
            // DBNull.Value and this unboxing cast throws InvalidCastException.
            iProcReturn = (Int32)drCommand.Parameters["@parRETURN_COD"].Value;

            return iProcReturn;
        }

        //valtavanSP_UPDATE_TATTRIB_EVENT_OUT_TIME---------------------------------------------------------------------------------------------------------
        public static Int32 UPDATE_TATTRIB_EVENT_OUT_TIME(string pConnectionString, CL_ATTR_EVENT_OUT_TIME P_CL_ATTR_EVENT_OUT_TIME)
        {

            // Follows the same steps as UPDATE_TATTRIB_EVENT_MIDDLE. Between the code and the
            // delay pair it sends four more inputs to valtavanSP_UPDATE_TATTRIB_EVENT_OUT_TIME:
            // operation number, description, delay type and a term.
            Int32 iProcReturn = 0;

            SqlConnection cnn;

            cnn = new SqlConnection(pConnectionString);
            SqlCommand drCommand = new SqlCommand("valtavanSP_UPDATE_TATTRIB_EVENT_OUT_TIME", cnn);
            drCommand.CommandType = System.Data.CommandType.StoredProcedure;
            drCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            drCommand.Parameters["@parID_BO"].Value = P_CL_ATTR_EVENT_OUT_TIME.propID_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            drCommand.Parameters["@parNAME_BO"].Value = P_CL_ATTR_EVENT_OUT_TIME.propNAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            drCommand.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_EVENT_OUT_TIME.propSHORT_NAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            drCommand.Parameters["@parKOD_BO"].Value = P_CL_ATTR_EVENT_OUT_TIME.propKOD_BO;

            // For fixed-length types such as Int, BigInt and DateTime the size argument has no
            // effect; the SqlDbType alone sets the format sent to the server.
            drCommand.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            drCommand.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_EVENT_OUT_TIME.propNUMBER_OPERATION;

            drCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            drCommand.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_EVENT_OUT_TIME.propDESCRIPTION;

            drCommand.Parameters.Add(new SqlParameter("@parTYPE_DELAY", System.Data.SqlDbType.Int, 4));
            drCommand.Parameters["@parTYPE_DELAY"].Value = P_CL_ATTR_EVENT_OUT_TIME.propTYPE_DELAY;

            // @parTERM is SQL datetime, whose range starts much later than DateTime.MinValue. An
            // unset DateTime property therefore fails with a SqlDateTime overflow before the
            // procedure runs.
            drCommand.Parameters.Add(new SqlParameter("@parTERM", System.Data.SqlDbType.DateTime, 8));
            drCommand.Parameters["@parTERM"].Value = P_CL_ATTR_EVENT_OUT_TIME.propTERM;

            drCommand.Parameters.Add(new SqlParameter("@parDELAY_MAX", System.Data.SqlDbType.Time, 5));
            drCommand.Parameters["@parDELAY_MAX"].Value = P_CL_ATTR_EVENT_OUT_TIME.propDELAY_MAX;

            drCommand.Parameters.Add(new SqlParameter("@parDELAY_MIN", System.Data.SqlDbType.Time, 5));
            drCommand.Parameters["@parDELAY_MIN"].Value = P_CL_ATTR_EVENT_OUT_TIME.propDELAY_MIN;

            drCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                cnn.Open();

                drCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                // The failure is wrapped exactly as in UPDATE_TATTRIB_EVENT_MIDDLE, with the same
                // prefix.
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + ex.Message);
            }
            finally
            {
                cnn.Close();
            }

            // The same DBNull rule applies here: the cast needs the procedure to have assigned the
            // output.
            iProcReturn = (Int32)drCommand.Parameters["@parRETURN_COD"].Value;


            return iProcReturn;
        }

        //valtavanSP_UPDATE_TATTRIB_ZERO_BLOCK---------------------------------------------------------------------------------------------------------
        public static Int32 UPDATE_TATTRIB_ZERO_BLOCK(string pConnectionString, CL_ATTRIB_ZERO_BLOCK P_CL_ATTRIB_ZERO_BLOCK)
        {

            // The shortest update: only id, name and code go to
            // valtavanSP_UPDATE_TATTRIB_ZERO_BLOCK, with no short name and no delays. Opening,
            // wrapping and reading the output work as in the other methods.
            Int32 iProcReturn = 0;

            SqlConnection cnn;

            cnn = new SqlConnection(pConnectionString);
            SqlCommand drCommand = new SqlCommand("valtavanSP_UPDATE_TATTRIB_ZERO_BLOCK", cnn);
            drCommand.CommandType = System.Data.CommandType.StoredProcedure;
            drCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            drCommand.Parameters["@parID_BO"].Value = P_CL_ATTRIB_ZERO_BLOCK.propID_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            drCommand.Parameters["@parNAME_BO"].Value = P_CL_ATTRIB_ZERO_BLOCK.propNAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            drCommand.Parameters["@parKOD_BO"].Value = P_CL_ATTRIB_ZERO_BLOCK.propKOD_BO;

            drCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                cnn.Open();
                drCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + ex.Message);
            }
            finally
            {
                cnn.Close();
            }

            iProcReturn = (Int32)drCommand.Parameters["@parRETURN_COD"].Value;

            return iProcReturn;
        }


        //valtavanSP_UPDATE_TATTRIB_EVENT_OUTPUT---------------------------------------------------------------------------------------------------------
        public static Int32 UPDATE_TATTRIB_EVENT_OUTPUT(string pConnectionString, CL_ATTR_EVENT_OUTPUT CL_ATTR_EVENT_OUTPUT)
        {

            // Sends the fields of UPDATE_TATTRIB_EVENT_MIDDLE plus operation number and
            // description. The parameter has the same name as its type. When a member is accessed
            // through that name, C# resolves it to the parameter if the member is an instance
            // member, so each prop value here is read from the object passed in.
            Int32 iProcReturn = 0;

            SqlConnection cnn;

            cnn = new SqlConnection(pConnectionString);
            SqlCommand drCommand = new SqlCommand("valtavanSP_UPDATE_TATTRIB_EVENT_OUTPUT", cnn);
            drCommand.CommandType = System.Data.CommandType.StoredProcedure;
            drCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            drCommand.Parameters["@parID_BO"].Value = CL_ATTR_EVENT_OUTPUT.propID_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            drCommand.Parameters["@parNAME_BO"].Value = CL_ATTR_EVENT_OUTPUT.propNAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            drCommand.Parameters["@parSHORT_NAME_BO"].Value = CL_ATTR_EVENT_OUTPUT.propSHORT_NAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            drCommand.Parameters["@parKOD_BO"].Value = CL_ATTR_EVENT_OUTPUT.propKOD_BO;

            drCommand.Parameters.Add(new SqlParameter("@parDELAY_MAX", System.Data.SqlDbType.Time, 5));
            drCommand.Parameters["@parDELAY_MAX"].Value = CL_ATTR_EVENT_OUTPUT.propDELAY_MAX;

            drCommand.Parameters.Add(new SqlParameter("@parDELAY_MIN", System.Data.SqlDbType.Time, 5));
            drCommand.Parameters["@parDELAY_MIN"].Value = CL_ATTR_EVENT_OUTPUT.propDELAY_MIN;

            drCommand.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            drCommand.Parameters["@parNUMBER_OPERATION"].Value = CL_ATTR_EVENT_OUTPUT.propNUMBER_OPERATION;

            drCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            drCommand.Parameters["@parDESCRIPTION"].Value = CL_ATTR_EVENT_OUTPUT.propDESCRIPTION;


            drCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                cnn.Open();
                drCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + ex.Message);
            }
            finally
            {
                cnn.Close();
            }

            iProcReturn = (Int32)drCommand.Parameters["@parRETURN_COD"].Value;

            return iProcReturn;
        }


        //valtavanSP_UPDATE_TATTRIB_EVENT_TIME---------------------------------------------------------------------------------------------------------
        public static Int32 UPDATE_TATTRIB_EVENT_TIME(string pConnectionString, CL_ATTR_EVENT_TIME CL_ATTR_EVENT_TIME)
        {

            // Sends the id, names, code, operation number and description to
            // valtavanSP_UPDATE_TATTRIB_EVENT_TIME, with no delay pair. The same shared
            // parameter-and-type name applies as in UPDATE_TATTRIB_EVENT_OUTPUT.
            Int32 iProcReturn = 0;

            SqlConnection cnn;

            cnn = new SqlConnection(pConnectionString);
            SqlCommand drCommand = new SqlCommand("valtavanSP_UPDATE_TATTRIB_EVENT_TIME", cnn);
            drCommand.CommandType = System.Data.CommandType.StoredProcedure;
            drCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            drCommand.Parameters["@parID_BO"].Value = CL_ATTR_EVENT_TIME.propID_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            drCommand.Parameters["@parNAME_BO"].Value = CL_ATTR_EVENT_TIME.propNAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            drCommand.Parameters["@parSHORT_NAME_BO"].Value = CL_ATTR_EVENT_TIME.propSHORT_NAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            drCommand.Parameters["@parKOD_BO"].Value = CL_ATTR_EVENT_TIME.propKOD_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            drCommand.Parameters["@parNUMBER_OPERATION"].Value = CL_ATTR_EVENT_TIME.propNUMBER_OPERATION;

            drCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            drCommand.Parameters["@parDESCRIPTION"].Value = CL_ATTR_EVENT_TIME.propDESCRIPTION;


            drCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                cnn.Open();
                drCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + ex.Message);
            }
            finally
            {
                cnn.Close();
            }

            iProcReturn = (Int32)drCommand.Parameters["@parRETURN_COD"].Value;

            return iProcReturn;
        }

        //valtavanSP_UPDATE_TATTRIB_IF---------------------------------------------------------------------------------------------------------
        public static Int32 UPDATE_TATTRIB_IF(string pConnectionString, CL_ATTR_IF P_CL_ATTR_IF)
        {

            // Adds MIN_TIME and MAX_TIME as SQL time and PROBABILITY_YES as int to the common
            // fields. Nothing here checks that the minimum is not above the maximum or that the
            // probability falls in a given range; the object's values are sent as they are.
            Int32 iProcReturn = 0;

            SqlConnection cnn;

            cnn = new SqlConnection(pConnectionString);
            SqlCommand drCommand = new SqlCommand("valtavanSP_UPDATE_TATTRIB_IF", cnn);
            drCommand.CommandType = System.Data.CommandType.StoredProcedure;
            drCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            drCommand.Parameters["@parID_BO"].Value = P_CL_ATTR_IF.propID_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            drCommand.Parameters["@parNAME_BO"].Value = P_CL_ATTR_IF.propNAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            drCommand.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_IF.propSHORT_NAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            drCommand.Parameters["@parKOD_BO"].Value = P_CL_ATTR_IF.propKOD_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            drCommand.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_IF.propNUMBER_OPERATION;

            drCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            drCommand.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_IF.propDESCRIPTION;

            drCommand.Parameters.Add(new SqlParameter("@parMIN_TIME", System.Data.SqlDbType.Time, 5));
            drCommand.Parameters["@parMIN_TIME"].Value = P_CL_ATTR_IF.propMIN_TIME;

            drCommand.Parameters.Add(new SqlParameter("@parMAX_TIME", System.Data.SqlDbType.Time, 5));
            drCommand.Parameters["@parMAX_TIME"].Value = P_CL_ATTR_IF.propMAX_TIME;

            drCommand.Parameters.Add(new SqlParameter("@parPROBABILITY_YES", System.Data.SqlDbType.Int, 4));
            drCommand.Parameters["@parPROBABILITY_YES"].Value = P_CL_ATTR_IF.propPROBABILITY_YES;

            drCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                cnn.Open();
                drCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + ex.Message);
            }
            finally
            {
                cnn.Close();
            }

            iProcReturn = (Int32)drCommand.Parameters["@parRETURN_COD"].Value;

            return iProcReturn;
        }



        //valtavanSP_UPDATE_TATTRIB_LOOP---------------------------------------------------------------------------------------------------------
        public static Int32 UPDATE_TATTRIB_LOOP(string pConnectionString, CL_ATTR_LOOP P_CL_ATTR_LOOP)
        {

            // Besides the common fields, sends a name/value pair: NAME_PARAM as varchar(300) and
            // VALUE_PARAM as int. The error prefix here names the procedure this method calls.
            Int32 iProcReturn = 0;

            SqlConnection cnn;

            cnn = new SqlConnection(pConnectionString);
            SqlCommand drCommand = new SqlCommand("valtavanSP_UPDATE_TATTRIB_LOOP", cnn);
            drCommand.CommandType = System.Data.CommandType.StoredProcedure;
            drCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            drCommand.Parameters["@parID_BO"].Value = P_CL_ATTR_LOOP.propID_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            drCommand.Parameters["@parNAME_BO"].Value = P_CL_ATTR_LOOP.propNAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            drCommand.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_LOOP.propSHORT_NAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            drCommand.Parameters["@parKOD_BO"].Value = P_CL_ATTR_LOOP.propKOD_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            drCommand.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_LOOP.propNUMBER_OPERATION;

            drCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            drCommand.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_LOOP.propDESCRIPTION;

            drCommand.Parameters.Add(new SqlParameter("@parNAME_PARAM", System.Data.SqlDbType.VarChar, 300));
            drCommand.Parameters["@parNAME_PARAM"].Value = P_CL_ATTR_LOOP.propNAME_PARAM;

            drCommand.Parameters.Add(new SqlParameter("@parVALUE_PARAM", System.Data.SqlDbType.Int, 4));
            drCommand.Parameters["@parVALUE_PARAM"].Value = P_CL_ATTR_LOOP.propVALUE_PARAM;

            drCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                cnn.Open();
                drCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("valtavanSP_UPDATE_TATTRIB_LOOP error. " + ex.Message);
            }
            finally
            {
                cnn.Close();
            }

            iProcReturn = (Int32)drCommand.Parameters["@parRETURN_COD"].Value;

            return iProcReturn;
        }


        //valtavanSP_UPDATE_TATTRIB_IF_QUEUE---------------------------------------------------------------------------------------------------------
        public static Int32 UPDATE_TATTRIB_IF_QUEUE(string pConnectionString, Cl_ATTR_IF_QUEUE P_Cl_ATTR_IF_QUEUE)
        {

            // Adds a role id as bigint and a pair of queue bounds. MAX is added before MIN, which
            // makes no difference because parameters are matched by name.
            Int32 iProcReturn = 0;

            SqlConnection cnn;

            cnn = new SqlConnection(pConnectionString);
            SqlCommand drCommand = new SqlCommand("valtavanSP_UPDATE_TATTRIB_IF_QUEUE", cnn);
            drCommand.CommandType = System.Data.CommandType.StoredProcedure;
            drCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            drCommand.Parameters["@parID_BO"].Value = P_Cl_ATTR_IF_QUEUE.propID_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            drCommand.Parameters["@parNAME_BO"].Value = P_Cl_ATTR_IF_QUEUE.propNAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            drCommand.Parameters["@parSHORT_NAME_BO"].Value = P_Cl_ATTR_IF_QUEUE.propSHORT_NAME_BO;

            drCommand.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            drCommand.Parameters["@parKOD_BO"].Value = P_Cl_ATTR_IF_QUEUE.propKOD_BO;

            drCommand.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            drCommand.Parameters["@parNUMBER_OPERATION"].Value = P_Cl_ATTR_IF_QUEUE.propNUMBER_OPERATION;

            drCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            drCommand.Parameters["@parDESCRIPTION"].Value = P_Cl_ATTR_IF_QUEUE.propDESCRIPTION;

            drCommand.Parameters.Add(new SqlParameter("@parID_ROLE", System.Data.SqlDbType.BigInt, 8));
            drCommand.Parameters["@parID_ROLE"].Value = P_Cl_ATTR_IF_QUEUE.propID_ROLE;

            drCommand.Parameters.Add(new SqlParameter("@parMAX_VALUE_QUEUE", System.Data.SqlDbType.Int, 4));
            drCommand.Parameters["@parMAX_VALUE_QUEUE"].Value = P_Cl_ATTR_IF_QUEUE.propMAX_VALUE_QUEUE;

            drCommand.Parameters.Add(new SqlParameter("@parMIN_VALUE_QUEUE", System.Data.SqlDbType.Int, 4));
            drCommand.Parameters["@parMIN_VALUE_QUEUE"].Value = P_Cl_ATTR_IF_QUEUE.propMIN_VALUE_QUEUE;


            drCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                cnn.Open();
                drCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                // The wrapping follows the same rule: message text only, no inner exception.
                throw new System.ApplicationException("UPDATE_TATTRIB_IF_QUEUE error. " + ex.Message);
            }
            finally
            {
                cnn.Close();
            }

            iProcReturn = (Int32)drCommand.Parameters["@parRETURN_COD"].Value;

            return iProcReturn;
        }




        //добавление новой вершины графа работ в XML, возврат 0 - успешно, иначе номер места ошибки------
        public static long ADD_NODE_TO_GRAPH(String pConnectionString, String sCompositParam)
        {
            //определяем значения parID_BO, parNAME_GRAPH' NAME_OPERATION, 
            //1) id первой вершины САМОГО верхнего уровня иерархии графа - всегда с числом 1 (всегда первая)
            int loc = 0;
            // The result is 0 when the node was added and written back. Otherwise it is the value
            // of loc when a SqlException, NullReferenceException or InvalidOperationException was
            // caught. Any other exception, such as an XmlException from a malformed stored
            // document, leaves the method.
            long iProcReturn = 0;
            // Stays null if the procedure returns no row. The element lookup further down then
            // dereferences null, and the method returns 5.
            XElement Grphs = null;
            var param = sCompositParam.Split(new[] { '\u0001' });
            String sID_Node = param[0]; //parID_BO
            String sName_Node = param[1]; // parNAME_GRAPH' NAME_OPERATION
            String ID_Selected_Node = param[2]; // Выбранная вершина в дереве 
            // loc marks progress: 1 here, 2 once the reader is open, and 5 after all rows are
            // read. A SqlException from Open, such as a refused connection, therefore returns 1.
            loc = 1;
            //попытка найти исходный документ
            try
            {
                SqlConnection cnn = new SqlConnection(pConnectionString);
                // Asks valtavanSP_GET_GRAPH_INPUT for the document with key 1. The same key 1 is
                // passed to WriteGraphInput below, so the document that is read is the one that
                // gets replaced.
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_GRAPH_INPUT", cnn);
                cmd.CommandType = System.Data.CommandType.StoredProcedure;

                cmd.Parameters.Add(new SqlParameter("@parKOD_GRAPH", SqlDbType.BigInt, 8));
                cmd.Parameters["@parKOD_GRAPH"].Value = 1;

                // The using block disposes the connection when it ends, even on an exception, so
                // the connection is released before the XML is edited.
                using (cnn)
                {
                    cnn.Open();
                    // SingleRow tells SqlClient that one row is expected. The loop still handles
                    // zero rows, leaving Grphs null, and if several rows arrive the last one read
                    // wins.
                    SqlDataReader myReader = cmd.ExecuteReader(CommandBehavior.SingleRow);
                    loc = 2;
                    while (myReader.Read())
                    {
                        // Column 0 must be xml. GetSqlXml returns it as SqlXml, and CreateReader
                        // feeds it to XElement.Load, which yields the root element of the whole
                        // graph.
                        SqlXml playXml = myReader.GetSqlXml(0);
                        XmlReader reader = playXml.CreateReader();
                        Grphs = XElement.Load(reader);
                    }
                    loc = 5;
                    myReader.Close();
                }

                //Формируем новый вершину графа
                var newProc = new XElement("vroot");
                // The new vertex is an empty element named vroot, with a Name and an id attribute
                // taken from the split argument, in that order.
                var AttrName = new XAttribute("Name", sName_Node);
                var AttrID = new XAttribute("id", sID_Node);
                newProc.Add(AttrName);
                // The new id is not checked against ids already in the document. If it duplicates
                // one, a later call that selects that id finds two elements, Single throws
                // InvalidOperationException, and that call returns 5.
                newProc.Add(AttrID);
                //сначала вычленяем вершину выбранного процесса
                var SelectedProc = (from el in Grphs.DescendantsAndSelf()
                                    where (string)el.Attribute("id") == ID_Selected_Node
                                    select el).Single();
                //теперь добавляем к этой вершине добавленнный узел
                SelectedProc.Add(newProc);
                //convert to string
                string sXmlGrph = Grphs.ToString();

                // By this point Single has searched the root and all its descendants for an exact,
                // case-sensitive match on the id attribute; elements without an id give null and
                // never match. No match, or more than one, throws InvalidOperationException and
                // yields 5. The new element was appended as the last child of the match, and
                // ToString serialized the whole tree as indented text.
                long id_node = 1;
                // Stores the edited text under the same key. Because loc is not advanced after
                // reading, any caught exception from this write also yields 5.
                ClWriteRootClass.WriteGraphInput(pConnectionString, id_node, sXmlGrph);

            }
            catch (SqlException)
            {
                // Each catch returns the progress marker instead of rethrowing, so the caller gets
                // only a number and the exception details are dropped.
                iProcReturn = loc;
            }
            catch (NullReferenceException)
            {
                iProcReturn = loc;
            }
            catch (InvalidOperationException)
            {
                // InvalidOperationException comes mainly from Single when zero or several elements
                // carry the selected id.
                iProcReturn = loc;
            }
            // The value is 0 only when every step inside the try completed.
            return iProcReturn;

        }


    }
}

/*
 * Updates attribute records of several kinds of objects in SQL Server, with one stored procedure
 * per object kind. Every method runs the same sequence. It opens a new SqlConnection from the
 * given string and builds a stored-procedure SqlCommand whose input parameters come from a
 * settings object or from plain id and name arguments. It then runs the command with
 * ExecuteNonQuery, closes the connection in a finally block, and returns the integer the procedure
 * writes to its @parRETURN_COD output parameter. Calls share no state, so they can be made in any
 * order. A SqlException is rethrown as ApplicationException carrying the server message.
 */
using System;
using System.Data;
using System.Data.SqlClient;


namespace GaldaZa
{
    public partial class WriteBD
    {
        #region UPDATE_TATTRIB_BO
        /// <summary>
        /// Update D:TAttrib|BO объекта БО 
        /// </summary>
        /// <param name="pConnectionString">строка подключения</param>
        /// <param name="P_CL_ATTR_BO">настроечный класс типа CL_ATTR_BO</param>
        public static Int32 UPDATE_TATTRIB_BO(string pConnectionString, CL_ATTR_BO P_CL_ATTR_BO)
        {

            Int32 RETURN_COD = 0;

            // Each call creates its own connection and command and keeps nothing afterwards. A
            // malformed connection string is rejected by this constructor, which runs before the
            // try block, so that error reaches the caller as it was thrown rather than as
            // ApplicationException.
            SqlConnection SQL_CONNECT_CREATE = new SqlConnection(pConnectionString);
            // The command text is the procedure name, not SQL. With CommandType.StoredProcedure
            // set on the next line, SqlClient calls the procedure and binds parameters by name, so
            // every name added below must match one the procedure declares.
            SqlCommand SQL_COMMAND_CREATE = new SqlCommand("valtavanSP_UPDATE_TATTRIB_BO", SQL_CONNECT_CREATE);
            SQL_COMMAND_CREATE.CommandType = CommandType.StoredProcedure;
            // Each parameter is added with its SQL type and declared length, then filled through
            // the collection's name indexer. The value is converted to the declared type only when
            // the command runs, so a propID_BO that does not fit BigInt fails inside
            // ExecuteNonQuery.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parID_BO"].Value = P_CL_ATTR_BO.propID_BO;
            // The four text parameters are declared here as VarChar of 1000, 300, 10 and 1500 for
            // name, short name, code and description. These lengths are fixed in this code, not
            // read from the procedure.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            SQL_COMMAND_CREATE.Parameters["@parNAME_BO"].Value = P_CL_ATTR_BO.propNAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            SQL_COMMAND_CREATE.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_BO.propSHORT_NAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            SQL_COMMAND_CREATE.Parameters["@parKOD_BO"].Value = P_CL_ATTR_BO.propKOD_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            SQL_COMMAND_CREATE.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_BO.propNUMBER_OPERATION;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            SQL_COMMAND_CREATE.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_BO.propDESCRIPTION;
            // MIN_TIME and MAX_TIME go as SQL time values. Among the methods here, only this one
            // and UPDATE_TATTRIB_BUNKER send time bounds, and neither compares the two values
            // before sending them.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parMIN_TIME", System.Data.SqlDbType.Time, 5));
            SQL_COMMAND_CREATE.Parameters["@parMIN_TIME"].Value = P_CL_ATTR_BO.propMIN_TIME;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parMAX_TIME", System.Data.SqlDbType.Time, 5));
            SQL_COMMAND_CREATE.Parameters["@parMAX_TIME"].Value = P_CL_ATTR_BO.propMAX_TIME;
            // This output parameter carries the procedure's result code back. The arguments set
            // direction Output, not nullable, zero precision and scale, source column RETURN_COD
            // and no starting value. The source column only matters when the parameter is used
            // through a data adapter.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                // Open sits inside the try, so a login or network failure reported as SqlException
                // is wrapped the same way as an error raised inside the procedure.
                SQL_CONNECT_CREATE.Open();
                // ExecuteNonQuery is used because only the output parameter is needed. Its
                // affected-row count is discarded, and any result set the procedure returns is not
                // read.
                SQL_COMMAND_CREATE.ExecuteNonQuery();
            }
            catch (SqlException sql_err)
            {
                // Only SqlException is translated. The new exception keeps the server message text
                // but not the original exception, so its error number is not passed on. Other
                // exception types leave the method unchanged.
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + sql_err.Message);
            }
            finally
            {
                // The finally block closes the connection after success and after failure alike.
                // When pooling is enabled, this hands the connection back to the pool.
                SQL_CONNECT_CREATE.Close();
            }
            // The output value is read after Close, because SqlClient has already stored it in the
            // parameter object when ExecuteNonQuery returned. If the procedure leaves
            // @parRETURN_COD unset, Value is DBNull.Value, and this unboxing cast throws
            // InvalidCastException outside the try block.
            RETURN_COD = (Int32)SQL_COMMAND_CREATE.Parameters["@parRETURN_COD"].Value;
            // The code is returned exactly as the procedure produced it; this method gives no
            // meaning to particular values.
            return RETURN_COD;
        }
        #endregion UPDATE_TATTRIB_BO

        #region UPDATE_TATTRIB_BUNKER
        /// <summary>
        /// Update D:TAttrib|Бункера объекта БО 
        /// </summary>
        /// <param name="pConnectionString">строка подключения</param>
        /// <param name="P_CL_ATTR_BUNKER">настроечный класс типа CL_ATTR_BUNKER</param>
        public static Int32 UPDATE_TATTRIB_BUNKER(string pConnectionString, CL_ATTR_BUNKER P_CL_ATTR_BUNKER)
        {

            Int32 RETURN_COD = 0;

            // This runs the same sequence as UPDATE_TATTRIB_BO against
            // valtavanSP_UPDATE_TATTRIB_BUNKER. Its settings object, CL_ATTR_BUNKER, supplies the
            // same eight fields plus propNUMBER_ORDER_COLLECT.
            SqlConnection SQL_CONNECT_CREATE = new SqlConnection(pConnectionString);
            SqlCommand SQL_COMMAND_CREATE = new SqlCommand("valtavanSP_UPDATE_TATTRIB_BUNKER", SQL_CONNECT_CREATE);
            SQL_COMMAND_CREATE.CommandType = CommandType.StoredProcedure;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            // The id comes from the CL_ATTR_BUNKER instance. A null settings object would fail at
            // this first property read, before any connection is opened.
            SQL_COMMAND_CREATE.Parameters["@parID_BO"].Value = P_CL_ATTR_BUNKER.propID_BO;

            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            SQL_COMMAND_CREATE.Parameters["@parNAME_BO"].Value = P_CL_ATTR_BUNKER.propNAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            SQL_COMMAND_CREATE.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_BUNKER.propSHORT_NAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            SQL_COMMAND_CREATE.Parameters["@parKOD_BO"].Value = P_CL_ATTR_BUNKER.propKOD_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            SQL_COMMAND_CREATE.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_BUNKER.propNUMBER_OPERATION;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            SQL_COMMAND_CREATE.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_BUNKER.propDESCRIPTION;
            // Both time bounds are passed exactly as stored in the settings object. No range or
            // order check happens on this side.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parMIN_TIME", System.Data.SqlDbType.Time, 5));
            SQL_COMMAND_CREATE.Parameters["@parMIN_TIME"].Value = P_CL_ATTR_BUNKER.propMIN_TIME;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parMAX_TIME", System.Data.SqlDbType.Time, 5));
            SQL_COMMAND_CREATE.Parameters["@parMAX_TIME"].Value = P_CL_ATTR_BUNKER.propMAX_TIME;

            
            // This is the one parameter added beyond UPDATE_TATTRIB_BO, a 4-byte Int. It sits just
            // before the output parameter in the collection, but binding by name means its
            // position does not decide which procedure parameter it fills.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNUMBER_ORDER_COLLECT", System.Data.SqlDbType.Int, 4));
            SQL_COMMAND_CREATE.Parameters["@parNUMBER_ORDER_COLLECT"].Value = P_CL_ATTR_BUNKER.propNUMBER_ORDER_COLLECT;

            // This is the same result-code output parameter as in UPDATE_TATTRIB_BO. It is read
            // from the command once the connection is closed.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                SQL_CONNECT_CREATE.Open();
                SQL_COMMAND_CREATE.ExecuteNonQuery();
            }
            catch (SqlException sql_err)
            {
                // The message is the fixed prefix followed by the server text. For example, a
                // server message "X" becomes "valtavanSP_REWRITE_ATTR_PROC error. X", whichever
                // procedure this method called.
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + sql_err.Message);
            }
            finally
            {
                SQL_CONNECT_CREATE.Close();
            }
            // This is read outside the try, so an unset output value throws InvalidCastException
            // here, not ApplicationException.
            RETURN_COD = (Int32)SQL_COMMAND_CREATE.Parameters["@parRETURN_COD"].Value;
            return RETURN_COD;
        }
        #endregion UPDATE_TATTRIB_BUNKER

        #region UPDATE_TATTRIB_BO_FOR_ID_INPUT
        /// <summary>
        /// Update D:TAttrib|BO объекта БО 
        /// </summary>
        /// <param name="pConnectionString">строка подключения</param>
        public static Int32 UPDATE_TATTRIB_BO_FOR_ID_INPUT(string pConnectionString, Int64 pID_BO, Int64 pID_INPUT_OBJECT, string pNAME_INPUT_OBJECT)
        {

            Int32 RETURN_COD = 0;

            // Unlike the settings-object methods, this one takes three plain arguments: the BO id,
            // the id of the linked input object and that object's name. Nothing from a CL_ATTR
            // class is involved.
            SqlConnection SQL_CONNECT_CREATE = new SqlConnection(pConnectionString);
            SqlCommand SQL_COMMAND_CREATE = new SqlCommand("valtavanSP_UPDATE_TATTRIB_BO_FOR_ID_INPUT", SQL_CONNECT_CREATE);
            SQL_COMMAND_CREATE.CommandType = CommandType.StoredProcedure;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parID_BO"].Value = pID_BO;
            // pID_INPUT_OBJECT is sent as @parFK_ID_INPUT_OBJECT. Int64 maps directly to BigInt,
            // so the value needs no conversion.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parFK_ID_INPUT_OBJECT", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parFK_ID_INPUT_OBJECT"].Value = pID_INPUT_OBJECT;
            // The linked object's name is declared as VarChar(500), half the 1000 declared for
            // NAME_BO in the settings-object methods.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNAME_INPUT_OBJECT", System.Data.SqlDbType.VarChar, 500));
            SQL_COMMAND_CREATE.Parameters["@parNAME_INPUT_OBJECT"].Value = pNAME_INPUT_OBJECT;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                SQL_CONNECT_CREATE.Open();
                // The procedure runs once per call. Updating several links means several calls,
                // each opening and closing its own connection, with no transaction spanning them.
                SQL_COMMAND_CREATE.ExecuteNonQuery();
            }
            catch (SqlException sql_err)
            {
                // This prefix names the method rather than the procedure. For example, server text
                // "X" reaches the caller as "UPDATE_TATTRIB_BO_FOR_ID_INPUT error. X".
                throw new System.ApplicationException("UPDATE_TATTRIB_BO_FOR_ID_INPUT error. " + sql_err.Message);
            }
            finally
            {
                SQL_CONNECT_CREATE.Close();
            }
            // The result code comes back as the procedure set it. An unset value makes the cast
            // throw.
            RETURN_COD = (Int32)SQL_COMMAND_CREATE.Parameters["@parRETURN_COD"].Value;
            return RETURN_COD;
        }
        #endregion UPDATE_TATTRIB_BO_FOR_ID_INPUT

        #region UPDATE_TATTRIB_BO_FOR_ID_OUTPUT
        /// <summary>
        /// Update D:TAttrib|BO объекта БО 
        /// </summary>
        /// <param name="pConnectionString">строка подключения</param>
        public static Int32 UPDATE_TATTRIB_BO_FOR_ID_OUTPUT(string pConnectionString, Int64 pID_BO, Int64 pID_OUTPUT_OBJECT, string pNAME_OUTPUT_OBJECT)
        {

            Int32 RETURN_COD = 0;

            // This has the same three-argument shape as UPDATE_TATTRIB_BO_FOR_ID_INPUT. Only the
            // procedure name and the id and name parameter names differ, so comparing these lines
            // shows every difference between the two.
            SqlConnection SQL_CONNECT_CREATE = new SqlConnection(pConnectionString);
            SqlCommand SQL_COMMAND_CREATE = new SqlCommand("valtavanSP_UPDATE_TATTRIB_BO_FOR_ID_OUTPUT", SQL_CONNECT_CREATE);
            SQL_COMMAND_CREATE.CommandType = CommandType.StoredProcedure;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parID_BO"].Value = pID_BO;
            // The output-object id goes as @parFK_ID_OUTPUT_OBJECT, typed BigInt like @parID_BO.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parFK_ID_OUTPUT_OBJECT", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parFK_ID_OUTPUT_OBJECT"].Value = pID_OUTPUT_OBJECT;
            // The name is again declared as VarChar(500), matching the input variant.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNAME_OUTPUT_OBJECT", System.Data.SqlDbType.VarChar, 500));
            SQL_COMMAND_CREATE.Parameters["@parNAME_OUTPUT_OBJECT"].Value = pNAME_OUTPUT_OBJECT;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                SQL_CONNECT_CREATE.Open();
                SQL_COMMAND_CREATE.ExecuteNonQuery();
            }
            catch (SqlException sql_err)
            {
                // The text here is the same as in UPDATE_TATTRIB_BO_FOR_ID_INPUT. The prefix alone
                // does not show whether the input or the output variant threw, so the call site or
                // the server text has to tell them apart.
                throw new System.ApplicationException("UPDATE_TATTRIB_BO_FOR_ID_INPUT error. " + sql_err.Message);
            }
            finally
            {
                SQL_CONNECT_CREATE.Close();
            }
            // The output value is taken from the command after the finally block has closed the
            // connection.
            RETURN_COD = (Int32)SQL_COMMAND_CREATE.Parameters["@parRETURN_COD"].Value;
            return RETURN_COD;
        }
        #endregion UPDATE_TATTRIB_BO_FOR_ID_OUTPUT

        #region UPDATE_TATTRIB_BO_FOR_ID_NORM
        /// <summary>
        /// Update D:TAttrib|BO объекта БО 
        /// </summary>
        /// <param name="pConnectionString">строка подключения</param>
        public static Int32 UPDATE_TATTRIB_BO_FOR_ID_NORM(string pConnectionString, Int64 pID_BO, Int64 pID_NORM_OBJECT, string pNAME_NORM_OBJECT)
        {

            Int32 RETURN_COD = 0;

            // This is the FOR_ID pattern again, for a norm object, calling
            // valtavanSP_UPDATE_TATTRIB_BO_FOR_ID_NORM.
            SqlConnection SQL_CONNECT_CREATE = new SqlConnection(pConnectionString);
            SqlCommand SQL_COMMAND_CREATE = new SqlCommand("valtavanSP_UPDATE_TATTRIB_BO_FOR_ID_NORM", SQL_CONNECT_CREATE);
            SQL_COMMAND_CREATE.CommandType = CommandType.StoredProcedure;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parID_BO"].Value = pID_BO;
            // The norm-object id is sent as @parFK_ID_NORM_OBJECT, following the same
            // FK_ID_..._OBJECT naming as the input and output variants.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parFK_ID_NORM_OBJECT", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parFK_ID_NORM_OBJECT"].Value = pID_NORM_OBJECT;
            // The norm-object name uses the NAME_..._OBJECT naming and the 500 length shared with
            // the other FOR_ID methods.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNAME_NORM_OBJECT", System.Data.SqlDbType.VarChar, 500));
            SQL_COMMAND_CREATE.Parameters["@parNAME_NORM_OBJECT"].Value = pNAME_NORM_OBJECT;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                SQL_CONNECT_CREATE.Open();
                SQL_COMMAND_CREATE.ExecuteNonQuery();
            }
            catch (SqlException sql_err)
            {
                // This carries the same prefix text as the two FOR_ID methods above.
                throw new System.ApplicationException("UPDATE_TATTRIB_BO_FOR_ID_INPUT error. " + sql_err.Message);
            }
            finally
            {
                SQL_CONNECT_CREATE.Close();
            }
            // The integer set by the procedure is returned unchanged.
            RETURN_COD = (Int32)SQL_COMMAND_CREATE.Parameters["@parRETURN_COD"].Value;
            return RETURN_COD;
        }
        #endregion UPDATE_TATTRIB_BO_FOR_ID_NORM

        #region UPDATE_TATTRIB_BO_FOR_ID_INSTRUMENT
        /// <summary>
        /// Update D:TAttrib|BO объекта БО 
        /// </summary>
        /// <param name="pConnectionString">строка подключения</param>
        public static Int32 UPDATE_TATTRIB_BO_FOR_ID_INSTRUMENT(string pConnectionString, Int64 pID_BO, Int64 pID_INSTRUMENT_OBJECT, string pNAME_INSTRUMENT_OBJECT)
        {

            Int32 RETURN_COD = 0;

            SqlConnection SQL_CONNECT_CREATE = new SqlConnection(pConnectionString);
            // This last FOR_ID method passes an instrument object's id and name, in the same order
            // as the other three.
            SqlCommand SQL_COMMAND_CREATE = new SqlCommand("valtavanSP_UPDATE_TATTRIB_BO_FOR_ID_INSTRUMENT", SQL_CONNECT_CREATE);
            SQL_COMMAND_CREATE.CommandType = CommandType.StoredProcedure;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parID_BO"].Value = pID_BO;
            // The parameter names here are @parFK_ID_INSTRUMMENT_OBJECT and, below,
            // @parINSTRUMENT, which do not follow the pattern of the other FOR_ID methods. Because
            // parameters bind by name, each must stay spelled exactly as the procedure declares
            // it.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parFK_ID_INSTRUMMENT_OBJECT", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parFK_ID_INSTRUMMENT_OBJECT"].Value = pID_INSTRUMENT_OBJECT;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parINSTRUMENT", System.Data.SqlDbType.VarChar, 500));
            // pNAME_INSTRUMENT_OBJECT fills @parINSTRUMENT, a VarChar(500) like the other FOR_ID
            // name parameters.
            SQL_COMMAND_CREATE.Parameters["@parINSTRUMENT"].Value = pNAME_INSTRUMENT_OBJECT;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                SQL_CONNECT_CREATE.Open();
                SQL_COMMAND_CREATE.ExecuteNonQuery();
            }
            catch (SqlException sql_err)
            {
                // This is the fourth FOR_ID method using this same prefix text.
                throw new System.ApplicationException("UPDATE_TATTRIB_BO_FOR_ID_INPUT error. " + sql_err.Message);
            }
            finally
            {
                SQL_CONNECT_CREATE.Close();
            }
            // The result code follows the same path as in the other methods and is returned as
            // produced.
            RETURN_COD = (Int32)SQL_COMMAND_CREATE.Parameters["@parRETURN_COD"].Value;
            return RETURN_COD;
        }
        #endregion UPDATE_TATTRIB_BO_FOR_ID_INSTRUMENT

        #region UPDATE_TATTRIB_EVENT_INPUT
        /// <summary>
        /// Update D:TAttrib|Входной параметр объекта "Событие"
        /// </summary>
        /// <param name="pConnectionString">строка подключения</param>
        /// <param name="P_CL_ATTR_EVENT_INPUT">настроечный класс типа CL_ATTR_EVENT_INPUT</param>
        public static Int32 UPDATE_TATTRIB_EVENT_INPUT(string pConnectionString, CL_ATTR_EVENT_INPUT P_CL_ATTR_EVENT_INPUT)
        {

            Int32 RETURN_COD = 0;

            SqlConnection SQL_CONNECT_CREATE = new SqlConnection(pConnectionString);
            // This takes CL_ATTR_EVENT_INPUT and sends six of the eight fields used by
            // UPDATE_TATTRIB_BO: id, name, short name, code, operation number and description. It
            // sends no time bounds.
            SqlCommand SQL_COMMAND_CREATE = new SqlCommand("valtavanSP_UPDATE_TATTRIB_EVENT_INPUT", SQL_CONNECT_CREATE);
            SQL_COMMAND_CREATE.CommandType = CommandType.StoredProcedure;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parID_BO"].Value = P_CL_ATTR_EVENT_INPUT.propID_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            SQL_COMMAND_CREATE.Parameters["@parNAME_BO"].Value = P_CL_ATTR_EVENT_INPUT.propNAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            SQL_COMMAND_CREATE.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_EVENT_INPUT.propSHORT_NAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            SQL_COMMAND_CREATE.Parameters["@parKOD_BO"].Value = P_CL_ATTR_EVENT_INPUT.propKOD_BO;
            // The operation number is declared as a 4-byte Int, the same declaration used in every
            // settings-object method here.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            SQL_COMMAND_CREATE.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_EVENT_INPUT.propNUMBER_OPERATION;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            SQL_COMMAND_CREATE.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_EVENT_INPUT.propDESCRIPTION;
            // This is the same output declaration used throughout. Keeping direction Output is
            // what lets the procedure's value appear on the parameter after execution.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                SQL_CONNECT_CREATE.Open();
                SQL_COMMAND_CREATE.ExecuteNonQuery();
            }
            catch (SqlException sql_err)
            {
                // The prefix text here is the same as in UPDATE_TATTRIB_BO and the bunker method,
                // so identical messages can come from several procedures.
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + sql_err.Message);
            }
            finally
            {
                SQL_CONNECT_CREATE.Close();
            }
            // This returns the procedure's result code for the event input update.
            RETURN_COD = (Int32)SQL_COMMAND_CREATE.Parameters["@parRETURN_COD"].Value;
            return RETURN_COD;
        }
        #endregion UPDATE_TATTRIB_EVENT_INPUT

        #region UPDATE_TATTRIB_SUBPROCESS
        /// <summary>
        /// Update D:TAttrib|subprocess объекта "Subprocess" 
        /// </summary>
        /// <param name="pConnectionString">строка подключения</param>
        /// <param name="P_CL_ATTR_EVENT_INPUT">настроечный класс типа CL_ATTR_EVENT_INPUT</param>
        public static Int32 UPDATE_TATTRIB_SUBPROCESS(string pConnectionString, CL_ATTR_EVENT_INPUT P_CL_ATTR_EVENT_INPUT)
        {

            Int32 RETURN_COD = 0;

            SqlConnection SQL_CONNECT_CREATE = new SqlConnection(pConnectionString);
            // This uses the same CL_ATTR_EVENT_INPUT input and the same six parameters as
            // UPDATE_TATTRIB_EVENT_INPUT; only the procedure called differs. One filled settings
            // object can therefore be passed to either method.
            SqlCommand SQL_COMMAND_CREATE = new SqlCommand("valtavanSP_UPDATE_TATTRIB_SUBPROCESS", SQL_CONNECT_CREATE);
            SQL_COMMAND_CREATE.CommandType = CommandType.StoredProcedure;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            // Every field is read from the object as it stands at call time. Nothing on the object
            // is changed, and the result comes back only as the return value.
            SQL_COMMAND_CREATE.Parameters["@parID_BO"].Value = P_CL_ATTR_EVENT_INPUT.propID_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            SQL_COMMAND_CREATE.Parameters["@parNAME_BO"].Value = P_CL_ATTR_EVENT_INPUT.propNAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            SQL_COMMAND_CREATE.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_EVENT_INPUT.propSHORT_NAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            SQL_COMMAND_CREATE.Parameters["@parKOD_BO"].Value = P_CL_ATTR_EVENT_INPUT.propKOD_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            SQL_COMMAND_CREATE.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_EVENT_INPUT.propNUMBER_OPERATION;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            SQL_COMMAND_CREATE.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_EVENT_INPUT.propDESCRIPTION;
            // The output parameter is declared after all inputs, as in every method in this class.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                SQL_CONNECT_CREATE.Open();
                SQL_COMMAND_CREATE.ExecuteNonQuery();
            }
            catch (SqlException sql_err)
            {
                // The failure is reported with the shared prefix plus the server text.
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + sql_err.Message);
            }
            finally
            {
                SQL_CONNECT_CREATE.Close();
            }
            // The same cast rule applies: an unset output value throws InvalidCastException.
            RETURN_COD = (Int32)SQL_COMMAND_CREATE.Parameters["@parRETURN_COD"].Value;
            return RETURN_COD;
        }
        #endregion UPDATE_TATTRIB_SUBPROCESS

        #region UPDATE_TATTRIB_EVENT_INPUT_SUBPROCESS
        /// <summary>
        /// Update D:TAttrib|subprocess объекта "Subprocess" 
        /// </summary>
        /// <param name="pConnectionString">строка подключения</param>
        /// <param name="P_CL_ATTR_EVENT_INPUT">настроечный класс типа CL_ATTR_EVENT_INPUT</param>
        public static Int32 UPDATE_TATTRIB_EVENT_INPUT_SUBPROCESS(string pConnectionString, CL_ATTR_EVENT_INPUT P_CL_ATTR_EVENT_INPUT)
        {

            Int32 RETURN_COD = 0;

            SqlConnection SQL_CONNECT_CREATE = new SqlConnection(pConnectionString);
            // This is the third method that sends the same six CL_ATTR_EVENT_INPUT fields, this
            // time to valtavanSP_UPDATE_TATTRIB_EVENT_INPUT_SUBPROCESS.
            SqlCommand SQL_COMMAND_CREATE = new SqlCommand("valtavanSP_UPDATE_TATTRIB_EVENT_INPUT_SUBPROCESS", SQL_CONNECT_CREATE);
            SQL_COMMAND_CREATE.CommandType = CommandType.StoredProcedure;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parID_BO"].Value = P_CL_ATTR_EVENT_INPUT.propID_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            SQL_COMMAND_CREATE.Parameters["@parNAME_BO"].Value = P_CL_ATTR_EVENT_INPUT.propNAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            SQL_COMMAND_CREATE.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_EVENT_INPUT.propSHORT_NAME_BO;
            // The code field is declared as VarChar(10), the shortest text parameter in the class.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            SQL_COMMAND_CREATE.Parameters["@parKOD_BO"].Value = P_CL_ATTR_EVENT_INPUT.propKOD_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            SQL_COMMAND_CREATE.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_EVENT_INPUT.propNUMBER_OPERATION;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            SQL_COMMAND_CREATE.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_EVENT_INPUT.propDESCRIPTION;
            // This output parameter is the only way the procedure reports its outcome to this
            // method.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                SQL_CONNECT_CREATE.Open();
                SQL_COMMAND_CREATE.ExecuteNonQuery();
            }
            catch (SqlException sql_err)
            {
                // This prefix is shared with the other event and subprocess methods.
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + sql_err.Message);
            }
            finally
            {
                SQL_CONNECT_CREATE.Close();
            }
            // This returns the integer produced by
            // valtavanSP_UPDATE_TATTRIB_EVENT_INPUT_SUBPROCESS.
            RETURN_COD = (Int32)SQL_COMMAND_CREATE.Parameters["@parRETURN_COD"].Value;
            return RETURN_COD;
        }
        #endregion UPDATE_TATTRIB_EVENT_INPUT_SUBPROCESS

        #region UPDATE_TATTRIB_EVENT_OUT_SUBPROCESS
        /// <summary>
        /// Update D:TAttrib|subprocess объекта "Subprocess" 
        /// </summary>
        /// <param name="pConnectionString">строка подключения</param>
        /// <param name="P_CL_ATTR_EVENT_INPUT">настроечный класс типа CL_ATTR_EVENT_INPUT</param>
        public static Int32 UPDATE_TATTRIB_EVENT_OUT_SUBPROCESS(string pConnectionString, CL_ATTR_EVENT_INPUT P_CL_ATTR_EVENT_INPUT)
        {

            Int32 RETURN_COD = 0;

            SqlConnection SQL_CONNECT_CREATE = new SqlConnection(pConnectionString);
            // This is the fourth and last of the CL_ATTR_EVENT_INPUT methods. Its parameter list
            // matches the other three, but each of the four writes out its own copy of that list.
            SqlCommand SQL_COMMAND_CREATE = new SqlCommand("valtavanSP_UPDATE_TATTRIB_EVENT_OUT_SUBPROCESS", SQL_CONNECT_CREATE);
            SQL_COMMAND_CREATE.CommandType = CommandType.StoredProcedure;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parID_BO"].Value = P_CL_ATTR_EVENT_INPUT.propID_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            SQL_COMMAND_CREATE.Parameters["@parNAME_BO"].Value = P_CL_ATTR_EVENT_INPUT.propNAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            SQL_COMMAND_CREATE.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_EVENT_INPUT.propSHORT_NAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            SQL_COMMAND_CREATE.Parameters["@parKOD_BO"].Value = P_CL_ATTR_EVENT_INPUT.propKOD_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            // propNUMBER_OPERATION is sent as-is, without any check on its range in this code.
            SQL_COMMAND_CREATE.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_EVENT_INPUT.propNUMBER_OPERATION;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            SQL_COMMAND_CREATE.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_EVENT_INPUT.propDESCRIPTION;
            // This is the result-code output parameter, read once execution has finished.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                SQL_CONNECT_CREATE.Open();
                SQL_COMMAND_CREATE.ExecuteNonQuery();
            }
            catch (SqlException sql_err)
            {
                // This is the same prefix as the other CL_ATTR_EVENT_INPUT methods.
                throw new System.ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + sql_err.Message);
            }
            finally
            {
                SQL_CONNECT_CREATE.Close();
            }
            // This is the result of the outgoing-event subprocess update, returned unchanged.
            RETURN_COD = (Int32)SQL_COMMAND_CREATE.Parameters["@parRETURN_COD"].Value;
            return RETURN_COD;
        }
        #endregion UPDATE_TATTRIB_EVENT_OUT_SUBPROCESS

        #region UPDATE_TATTRIB_SYNC
        /// <summary>
        /// Update D:TAttrib|Sync объекта "Sync" 
        /// </summary>
        /// <param name="pConnectionString">строка подключения</param>
        /// <param name="P_CL_ATTR_SYNC">настроечный класс типа CL_ATTR_SYNC</param>
        public static Int32 UPDATE_TATTRIB_SYNC(string pConnectionString, CL_ATTR_SYNC P_CL_ATTR_SYNC)
        {

            Int32 RETURN_COD = 0;

            SqlConnection SQL_CONNECT_CREATE = new SqlConnection(pConnectionString);
            // This takes CL_ATTR_SYNC but fills the same six parameters, with the same types and
            // lengths, as the CL_ATTR_EVENT_INPUT methods.
            SqlCommand SQL_COMMAND_CREATE = new SqlCommand("valtavanSP_UPDATE_TATTRIB_SYNC", SQL_CONNECT_CREATE);
            SQL_COMMAND_CREATE.CommandType = CommandType.StoredProcedure;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            SQL_COMMAND_CREATE.Parameters["@parID_BO"].Value = P_CL_ATTR_SYNC.propID_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNAME_BO", System.Data.SqlDbType.VarChar, 1000));
            SQL_COMMAND_CREATE.Parameters["@parNAME_BO"].Value = P_CL_ATTR_SYNC.propNAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", System.Data.SqlDbType.VarChar, 300));
            SQL_COMMAND_CREATE.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_SYNC.propSHORT_NAME_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parKOD_BO", System.Data.SqlDbType.VarChar, 10));
            SQL_COMMAND_CREATE.Parameters["@parKOD_BO"].Value = P_CL_ATTR_SYNC.propKOD_BO;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", System.Data.SqlDbType.Int, 4));
            // The sync object's operation number goes through the same 4-byte Int parameter.
            SQL_COMMAND_CREATE.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_SYNC.propNUMBER_OPERATION;
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parDESCRIPTION", System.Data.SqlDbType.VarChar, 1500));
            SQL_COMMAND_CREATE.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_SYNC.propDESCRIPTION;
            // This is the output parameter, with the same declaration as the rest of the class.
            SQL_COMMAND_CREATE.Parameters.Add(new SqlParameter("@parRETURN_COD", System.Data.SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                SQL_CONNECT_CREATE.Open();
                SQL_COMMAND_CREATE.ExecuteNonQuery();
            }
            catch (SqlException sql_err)
            {
                // Here the prefix names the procedure actually called. For example, server text
                // "X" becomes "valtavanSP_UPDATE_TATTRIB_SYNC error. X".
                throw new System.ApplicationException("valtavanSP_UPDATE_TATTRIB_SYNC error. " + sql_err.Message);
            }
            finally
            {
                SQL_CONNECT_CREATE.Close();
            }
            // The sync procedure's result code is read after Close and returned.
            RETURN_COD = (Int32)SQL_COMMAND_CREATE.Parameters["@parRETURN_COD"].Value;
            return RETURN_COD;
        }
        #endregion UPDATE_TATTRIB_SYNC
    }
}

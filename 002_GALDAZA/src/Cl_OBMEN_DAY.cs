/*
 * Reads and writes per-object attribute records through stored procedures, validates a text time
 * value, and fetches a version string. Each UPDATE method copies one attribute object into named
 * parameters, runs its procedure, and returns the integer the procedure puts in @parRETURN_COD. It
 * wraps any SqlException in an ApplicationException. Each TAKE method runs a procedure with one id
 * and fills a new object from at most one row. It never throws a SqlException; it encodes the
 * failure stage as a negative propID_BO instead. TimeSpan values travel both ways as Int64 tick
 * counts, and every call opens and closes its own connection.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace GaldaZa
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state and may run in any order;
    /// each one builds its own SqlConnection from the string it is given.
    /// </summary>
    public class Cl_OBMEN_DAY
    {

        /// <summary>
        /// ОБНОВЛЕТЬ ТАБЛИЦУ (Основные) TATTRIB_BO
        /// </summary>        
        public static int UPDATE_TATTRIB_BO_DAY(
           string pConnectionString, CL_ATTR_BO P_CL_ATTR_BO)
        {
            // Sends the main attributes of one object to DAY_UPDATE_TATTRIB_BO and returns the
            // procedure's output code. A database error never comes back as a code here; it
            // surfaces as an ApplicationException.
            int returnCode = 0;

            // The connection is opened only inside the try, and the finally block closes it
            // whether or not the procedure fails.
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("DAY_UPDATE_TATTRIB_BO", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            // With CommandType.StoredProcedure, SqlClient binds parameters by name, so these
            // names, not the order of Add calls, must match the procedure's declaration.
            myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BO"].Value = P_CL_ATTR_BO.propID_BO;

            // SqlClient cuts a string longer than the declared Size (1000 here) to that length
            // before sending. A parameter whose Value is C# null is treated as not supplied rather
            // than as SQL NULL.
            myCommand.Parameters.Add(new SqlParameter("@parNAME_BO", SqlDbType.VarChar, 1000));
            myCommand.Parameters["@parNAME_BO"].Value = P_CL_ATTR_BO.propNAME_BO;

            myCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", SqlDbType.VarChar, 300));
            myCommand.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_BO.propSHORT_NAME_BO;

            myCommand.Parameters.Add(new SqlParameter("@parKOD_BO", SqlDbType.VarChar, 10));
            myCommand.Parameters["@parKOD_BO"].Value = P_CL_ATTR_BO.propKOD_BO;

            myCommand.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", SqlDbType.Int, 4));
            myCommand.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_BO.propNUMBER_OPERATION;

            myCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", SqlDbType.VarChar, 1500));
            myCommand.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_BO.propDESCRIPTION;

            myCommand.Parameters.Add(new SqlParameter("@parMIN_TIME_DAY", SqlDbType.BigInt, 8));
            // Only the tick count of the TimeSpan is stored: 15 minutes is sent as 9,000,000,000,
            // because one tick is 100 ns. The TAKE methods rebuild the span from the same number.
            myCommand.Parameters["@parMIN_TIME_DAY"].Value = P_CL_ATTR_BO.propMIN_TIME.Ticks;

            myCommand.Parameters.Add(new SqlParameter("@parMAX_TIME_DAY", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parMAX_TIME_DAY"].Value = P_CL_ATTR_BO.propMAX_TIME.Ticks;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                // ExecuteNonQuery discards any result rows; the only result this method uses is
                // the output parameter.
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException mysqlError)
            {
                // Only SqlException is wrapped, and only its message text is kept. Other
                // exceptions pass through unchanged, and the finally still closes the connection.
                throw new ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + mysqlError.Message);
            }
            finally
            {
                myConnection.Close();
            }

            // The output value stays in the parameter object after the connection closes, so
            // reading it here is valid. If the procedure leaves it NULL, the value is DBNull and
            // the (int) cast throws InvalidCastException.
            returnCode = (int)myCommand.Parameters["@parRETURN_COD"].Value;

            return returnCode;
        }

        /// <summary>
        /// ОБНОВЛЕТЬ ТАБЛИЦУ (Интервалы между событиями) TATTRIB_IF
        /// </summary>        
        public static int UPDATE_TATTRIB_IF_DAY(
           string pConnectionString, CL_ATTR_IF P_CL_ATTR_IF)
        {
            // Same flow as UPDATE_TATTRIB_BO_DAY against DAY_UPDATE_TATTRIB_IF, with one extra
            // input, PROBABILITY_YES, sent as Int.
            int returnCode = 0;

            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("DAY_UPDATE_TATTRIB_IF", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BO"].Value = P_CL_ATTR_IF.propID_BO;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_BO", SqlDbType.VarChar, 1000));
            myCommand.Parameters["@parNAME_BO"].Value = P_CL_ATTR_IF.propNAME_BO;

            myCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", SqlDbType.VarChar, 300));
            myCommand.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_IF.propSHORT_NAME_BO;

            myCommand.Parameters.Add(new SqlParameter("@parKOD_BO", SqlDbType.VarChar, 10));
            myCommand.Parameters["@parKOD_BO"].Value = P_CL_ATTR_IF.propKOD_BO;

            myCommand.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", SqlDbType.Int, 4));
            myCommand.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_IF.propNUMBER_OPERATION;

            myCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", SqlDbType.VarChar, 1500));
            myCommand.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_IF.propDESCRIPTION;

            myCommand.Parameters.Add(new SqlParameter("@parMIN_TIME_DAY", SqlDbType.BigInt, 8));
            // MIN_TIME and MAX_TIME are sent as raw ticks; no check here that the minimum is below
            // the maximum.
            myCommand.Parameters["@parMIN_TIME_DAY"].Value = P_CL_ATTR_IF.propMIN_TIME.Ticks;

            myCommand.Parameters.Add(new SqlParameter("@parMAX_TIME_DAY", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parMAX_TIME_DAY"].Value = P_CL_ATTR_IF.propMAX_TIME.Ticks;

            myCommand.Parameters.Add(new SqlParameter("@parPROBABILITY_YES", SqlDbType.Int, 4));
            // The probability is passed as given; this method applies no range check to it.
            myCommand.Parameters["@parPROBABILITY_YES"].Value = P_CL_ATTR_IF.propPROBABILITY_YES;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException mysqlError)
            {
                throw new ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + mysqlError.Message);
            }
            finally
            {
                myConnection.Close();
            }

            // Same output-code handling as in UPDATE_TATTRIB_BO_DAY: a NULL output makes the cast
            // throw.
            returnCode = (int)myCommand.Parameters["@parRETURN_COD"].Value;

            return returnCode;
        }

        /// <summary>
        /// ОБНОВЛЕТЬ ТАБЛИЦУ (Сбор заявок) TATTRIB_BUNKER
        /// </summary>        
        public static int UPDATE_TATTRIB_BUNKER_DAY(
           string pConnectionString, CL_ATTR_BUNKER P_CL_ATTR_BUNKER)
        {
            // Same flow as UPDATE_TATTRIB_BO_DAY against DAY_UPDATE_TATTRIB_BUNKER, adding
            // NUMBER_ORDER_COLLECT as an extra Int input.
            int returnCode = 0;

            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("DAY_UPDATE_TATTRIB_BUNKER", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BO"].Value = P_CL_ATTR_BUNKER.propID_BO;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_BO", SqlDbType.VarChar, 1000));
            myCommand.Parameters["@parNAME_BO"].Value = P_CL_ATTR_BUNKER.propNAME_BO;

            myCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", SqlDbType.VarChar, 300));
            myCommand.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_BUNKER.propSHORT_NAME_BO;

            myCommand.Parameters.Add(new SqlParameter("@parKOD_BO", SqlDbType.VarChar, 10));
            myCommand.Parameters["@parKOD_BO"].Value = P_CL_ATTR_BUNKER.propKOD_BO;

            myCommand.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", SqlDbType.Int, 4));
            myCommand.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_BUNKER.propNUMBER_OPERATION;

            myCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", SqlDbType.VarChar, 1500));
            myCommand.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_BUNKER.propDESCRIPTION;

            myCommand.Parameters.Add(new SqlParameter("@parMIN_TIME_DAY", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parMIN_TIME_DAY"].Value = P_CL_ATTR_BUNKER.propMIN_TIME.Ticks;

            myCommand.Parameters.Add(new SqlParameter("@parMAX_TIME_DAY", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parMAX_TIME_DAY"].Value = P_CL_ATTR_BUNKER.propMAX_TIME.Ticks;

            myCommand.Parameters.Add(new SqlParameter("@parNUMBER_ORDER_COLLECT", SqlDbType.Int, 4));
            // Sent as given; on the read side, TAKE_ATTRIB_BUNKER_DAY turns a NULL in this column
            // into 0.
            myCommand.Parameters["@parNUMBER_ORDER_COLLECT"].Value = P_CL_ATTR_BUNKER.propNUMBER_ORDER_COLLECT;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException mysqlError)
            {
                throw new ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + mysqlError.Message);
            }
            finally
            {
                myConnection.Close();
            }

            // Same output-code read as the other UPDATE methods.
            returnCode = (int)myCommand.Parameters["@parRETURN_COD"].Value;

            return returnCode;
        }

        /// <summary>
        /// ОБНОВЛЕТЬ ТАБЛИЦУ (Выходное событие) TATTRIB_EVENT_OUTPUT
        /// </summary>        
        public static int UPDATE_TATTRIB_EVENT_OUTPUT_DAY(
           string pConnectionString, CL_ATTR_EVENT_OUTPUT pATTR_EVENT_OUTPUT)
        {
            // Same flow against DAY_UPDATE_TATTRIB_EVENT_OUTPUT. This object carries DELAY_MIN and
            // DELAY_MAX spans instead of MIN_TIME and MAX_TIME, and they are added before
            // NUMBER_OPERATION; binding is by name, so that order does not matter.
            int returnCode = 0;

            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("DAY_UPDATE_TATTRIB_EVENT_OUTPUT", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BO"].Value = pATTR_EVENT_OUTPUT.propID_BO;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_BO", SqlDbType.VarChar, 1000));
            myCommand.Parameters["@parNAME_BO"].Value = pATTR_EVENT_OUTPUT.propNAME_BO;

            myCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", SqlDbType.VarChar, 300));
            myCommand.Parameters["@parSHORT_NAME_BO"].Value = pATTR_EVENT_OUTPUT.propSHORT_NAME_BO;

            myCommand.Parameters.Add(new SqlParameter("@parKOD_BO", SqlDbType.VarChar, 10));
            myCommand.Parameters["@parKOD_BO"].Value = pATTR_EVENT_OUTPUT.propKOD_BO;

            myCommand.Parameters.Add(new SqlParameter("@parDELAY_MIN_DAY", SqlDbType.BigInt, 8));
            // The delay spans use the same tick encoding as MIN_TIME and MAX_TIME: a 2-second
            // delay is sent as 20,000,000.
            myCommand.Parameters["@parDELAY_MIN_DAY"].Value = pATTR_EVENT_OUTPUT.propDELAY_MIN.Ticks;

            myCommand.Parameters.Add(new SqlParameter("@parDELAY_MAX_DAY", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parDELAY_MAX_DAY"].Value = pATTR_EVENT_OUTPUT.propDELAY_MAX.Ticks;

            myCommand.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", SqlDbType.Int, 4));
            myCommand.Parameters["@parNUMBER_OPERATION"].Value = pATTR_EVENT_OUTPUT.propNUMBER_OPERATION;

            myCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", SqlDbType.VarChar, 1500));
            myCommand.Parameters["@parDESCRIPTION"].Value = pATTR_EVENT_OUTPUT.propDESCRIPTION;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException mysqlError)
            {
                throw new ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + mysqlError.Message);
            }
            finally
            {
                myConnection.Close();
            }

            // Same output-code read as the other UPDATE methods.
            returnCode = (int)myCommand.Parameters["@parRETURN_COD"].Value;

            return returnCode;
        }

        /// <summary>
        /// ОБНОВЛЕТЬ ТАБЛИЦУ (Выходное событий по времени) TATTRIB_EVENT_OUT_TIME
        /// </summary>        
        public static int UPDATE_TATTRIB_EVENT_OUT_TIME_DAY(
           string pConnectionString, CL_ATTR_EVENT_OUT_TIME P_CL_ATTR_EVENT_OUT_TIME)
        {
            // Same flow against DAY_UPDATE_TATTRIB_EVENT_OUT_TIME, adding TYPE_DELAY, a TERM
            // date-time, and the two delay spans in ticks.
            int returnCode = 0;

            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("DAY_UPDATE_TATTRIB_EVENT_OUT_TIME", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BO"].Value = P_CL_ATTR_EVENT_OUT_TIME.propID_BO;

            myCommand.Parameters.Add(new SqlParameter("@parNAME_BO", SqlDbType.VarChar, 1000));
            myCommand.Parameters["@parNAME_BO"].Value = P_CL_ATTR_EVENT_OUT_TIME.propNAME_BO;

            myCommand.Parameters.Add(new SqlParameter("@parSHORT_NAME_BO", SqlDbType.VarChar, 300));
            myCommand.Parameters["@parSHORT_NAME_BO"].Value = P_CL_ATTR_EVENT_OUT_TIME.propSHORT_NAME_BO;

            myCommand.Parameters.Add(new SqlParameter("@parKOD_BO", SqlDbType.VarChar, 10));
            myCommand.Parameters["@parKOD_BO"].Value = P_CL_ATTR_EVENT_OUT_TIME.propKOD_BO;

            myCommand.Parameters.Add(new SqlParameter("@parNUMBER_OPERATION", SqlDbType.Int, 4));
            myCommand.Parameters["@parNUMBER_OPERATION"].Value = P_CL_ATTR_EVENT_OUT_TIME.propNUMBER_OPERATION;

            myCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", SqlDbType.VarChar, 1500));
            myCommand.Parameters["@parDESCRIPTION"].Value = P_CL_ATTR_EVENT_OUT_TIME.propDESCRIPTION;

            myCommand.Parameters.Add(new SqlParameter("@parTYPE_DELAY", SqlDbType.Int, 4));
            myCommand.Parameters["@parTYPE_DELAY"].Value = P_CL_ATTR_EVENT_OUT_TIME.propTYPE_DELAY;

            myCommand.Parameters.Add(new SqlParameter("@parTERM", SqlDbType.DateTime, 8));
            // SqlDbType.DateTime has a narrower range than .NET DateTime. A value below it, such
            // as default(DateTime), raises SqlTypeException rather than SqlException, so the catch
            // below does not wrap it.
            myCommand.Parameters["@parTERM"].Value = P_CL_ATTR_EVENT_OUT_TIME.propTERM;

            myCommand.Parameters.Add(new SqlParameter("@parDELAY_MIN_DAY", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parDELAY_MIN_DAY"].Value = P_CL_ATTR_EVENT_OUT_TIME.propDELAY_MIN.Ticks;

            myCommand.Parameters.Add(new SqlParameter("@parDELAY_MAX_DAY", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parDELAY_MAX_DAY"].Value = P_CL_ATTR_EVENT_OUT_TIME.propDELAY_MAX.Ticks;

            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException mysqlError)
            {
                throw new ApplicationException("valtavanSP_REWRITE_ATTR_PROC error. " + mysqlError.Message);
            }
            finally
            {
                myConnection.Close();
            }

            // Same output-code read as the other UPDATE methods.
            returnCode = (int)myCommand.Parameters["@parRETURN_COD"].Value;

            return returnCode;
        }

        /// <summary>
        /// получить указанный объект  TATTRIB_BO
        /// </summary>
        public static CL_ATTR_BO TAKE_ATTRIB_BO_DAY(string pConnectionString, long pID_BO)
        {
            // iz records how far the call got: 1 once the query is about to run, 2 once a row is
            // being read. On a SqlException it becomes the negative propID_BO, so the caller can
            // tell a failed open or execute (-1) from a failure mid-row (-2).
            int iz = 0;


            // Created before the query so the method returns an object in every SqlException case.
            // If no row matches, the loop never runs and the object keeps its constructor values.
            CL_ATTR_BO OBJ = new CL_ATTR_BO();

            SqlConnection myConnection = new SqlConnection(pConnectionString);

            SqlCommand myCommand = new SqlCommand("DAY_TAKE_ATTRIB_BO", myConnection);


            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BO"].Value = pID_BO;


            try
            {

                iz = 1;

                myConnection.Open();
                // SingleRow asks the provider for one row, so the loop below handles at most the
                // row for pID_BO.
                SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                // Встаем на единственную строку
                while (myReader.Read())
                {


                    // From here on, a SqlException is reported as -2.
                    iz = 2;



                    // Создаем объект
                    OBJ.propID_BO = 0;
                    // Columns 0 to 3 are read with no NULL check. A NULL there throws
                    // SqlNullValueException, which is not a SqlException, so it escapes this
                    // method after the finally runs. On success, propID_BO is set to 0, not to
                    // pID_BO.
                    OBJ.propNAME_BO = myReader.GetString(0);
                    OBJ.propSHORT_NAME_BO = myReader.GetString(1);
                    OBJ.propKOD_BO = myReader.GetString(2);
                    OBJ.propNUMBER_OPERATION = myReader.GetInt32(3);

                    // A NULL description is replaced by a fixed placeholder text, so callers
                    // always receive a non-null string.
                    if (myReader.IsDBNull(4))
                    {
                        OBJ.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        OBJ.propDESCRIPTION = myReader.GetString(4);
                    }

                    // Время подготовит интервал
                    Int64 tttM = 0;
                    Int64 tttBig = 0;
                    // A NULL tick column becomes a zero-length TimeSpan. A stored 9,000,000,000
                    // becomes 00:15:00.
                    if (myReader.IsDBNull(5)) { tttM = (int)0; }
                    else { tttM = myReader.GetInt64(5); }

                    OBJ.propMIN_TIME = new TimeSpan(tttM);


                    if (myReader.IsDBNull(6)) { tttBig = (int)0; }
                    else { tttBig = myReader.GetInt64(6); }
                    OBJ.propMAX_TIME = new TimeSpan(tttBig);

                }

                // The reader is closed before the finally closes the connection.
                myReader.Close();

            }
            catch (SqlException)
            {
                // Example: an unreachable server fails at Open while iz is 1, so propID_BO becomes
                // -1. A SqlException raised during Read or GetString gives -2. The object is
                // returned, not thrown.
                OBJ.propID_BO = ((-1) * iz);

            }
            finally
            {
                // Runs on every path, including the swallowed SqlException, so no connection
                // outlives the call.
                myConnection.Close();
            }


            // Возвращаем объект
            return OBJ;
        }

        /// <summary>
        /// получить указанный объект  TATTRIB_IF
        /// </summary>
        public static CL_ATTR_IF TAKE_ATTRIB_IF_DAY(string pConnectionString, long pID_BO)
        {
            // Same protocol as TAKE_ATTRIB_BO_DAY: 0 after a row is read, -1 or -2 on
            // SqlException. Column 7 is added for PROBABILITY_YES.
            int iz = 0;


            CL_ATTR_IF OBJ = new CL_ATTR_IF();

            SqlConnection myConnection = new SqlConnection(pConnectionString);

            SqlCommand myCommand = new SqlCommand("DAY_TAKE_ATTRIB_IF", myConnection);


            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BO"].Value = pID_BO;


            try
            {

                iz = 1;

                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                // Встаем на единственную строку
                while (myReader.Read())
                {


                    iz = 2;



                    // Создаем объект
                    OBJ.propID_BO = 0;
                    OBJ.propNAME_BO = myReader.GetString(0);
                    OBJ.propSHORT_NAME_BO = myReader.GetString(1);
                    OBJ.propKOD_BO = myReader.GetString(2);
                    OBJ.propNUMBER_OPERATION = myReader.GetInt32(3);

                    if (myReader.IsDBNull(4))
                    {
                        OBJ.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        OBJ.propDESCRIPTION = myReader.GetString(4);
                    }

                    // Время подготовит интервал
                    Int64 tttM = 0;
                    Int64 tttBig = 0;
                    // NULL ticks map to TimeSpan.Zero, the same as in the BO reader.
                    if (myReader.IsDBNull(5)) { tttM = (int)0; }
                    else { tttM = myReader.GetInt64(5); }

                    OBJ.propMIN_TIME = new TimeSpan(tttM);


                    if (myReader.IsDBNull(6)) { tttBig = (int)0; }
                    else { tttBig = myReader.GetInt64(6); }
                    OBJ.propMAX_TIME = new TimeSpan(tttBig);
                    // Read without a NULL check, so a NULL probability throws
                    // SqlNullValueException out of the method.
                    OBJ.propPROBABILITY_YES = myReader.GetInt32(7);
                }

                myReader.Close();

            }
            catch (SqlException)
            {
                // Same stage encoding: -1 before any row, -2 while reading it.
                OBJ.propID_BO = ((-1) * iz);

            }
            finally
            {
                myConnection.Close();
            }


            // Возвращаем объект
            return OBJ;
        }

        /// <summary>
        /// получить указанный объект  TATTRIB_BUNKER
        /// </summary>
        public static CL_ATTR_BUNKER TAKE_ATTRIB_BUNKER_DAY(string pConnectionString, long pID_BO)
        {
            // Same protocol as TAKE_ATTRIB_BO_DAY, with column 7 holding NUMBER_ORDER_COLLECT.
            int iz = 0;


            CL_ATTR_BUNKER OBJ = new CL_ATTR_BUNKER();

            SqlConnection myConnection = new SqlConnection(pConnectionString);

            SqlCommand myCommand = new SqlCommand("DAY_TAKE_ATTRIB_BUNKER", myConnection);


            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BO"].Value = pID_BO;


            try
            {

                iz = 1;

                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                // Встаем на единственную строку
                while (myReader.Read())
                {


                    iz = 2;



                    // Создаем объект
                    OBJ.propID_BO = 0;
                    OBJ.propNAME_BO = myReader.GetString(0);
                    OBJ.propSHORT_NAME_BO = myReader.GetString(1);
                    OBJ.propKOD_BO = myReader.GetString(2);
                    OBJ.propNUMBER_OPERATION = myReader.GetInt32(3);

                    if (myReader.IsDBNull(4))
                    {
                        OBJ.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        OBJ.propDESCRIPTION = myReader.GetString(4);
                    }

                    // Время подготовит интервал
                    Int64 tttM = 0; Int64 tttBig = 0;
                    // Both tick columns fall back to 0, giving TimeSpan.Zero, when NULL.
                    if (myReader.IsDBNull(5)) { tttM = (int)0; }
                    else { tttM = myReader.GetInt64(5); }

                    OBJ.propMIN_TIME = new TimeSpan(tttM);

                    if (myReader.IsDBNull(6)) { tttBig = (int)0; }
                    else { tttBig = myReader.GetInt64(6); }

                    OBJ.propMAX_TIME = new TimeSpan(tttBig);

                    // Номер ордера
                    if (myReader.IsDBNull(7))
                    {
                        // A NULL order number reads as 0, so callers cannot tell it apart from a
                        // stored 0.
                        OBJ.propNUMBER_ORDER_COLLECT = 0;
                    }
                    else
                    {
                        OBJ.propNUMBER_ORDER_COLLECT = myReader.GetInt32(7);
                    }

                }

                myReader.Close();

            }
            catch (SqlException)
            {
                // Same stage encoding: -1 before any row, -2 while reading it.
                OBJ.propID_BO = ((-1) * iz);

            }
            finally
            {
                myConnection.Close();
            }


            // Возвращаем объект
            return OBJ;
        }

        /// <summary>
        /// получить указанный объект  TATTRIB_EVENT_OUTPUT
        /// </summary>
        public static CL_ATTR_EVENT_OUTPUT TAKE_ATTRIB_EVENT_OUTPUT_DAY(
            string pConnectionString, long pID_BO)
        {
            // Same protocol, but the column layout differs from the other readers. The two delay
            // tick columns sit at ordinals 3 and 4, NUMBER_OPERATION at 5, and the description at
            // 6; the ordinals below must follow the procedure's select list.
            int iz = 0;


            CL_ATTR_EVENT_OUTPUT OBJ = new CL_ATTR_EVENT_OUTPUT();

            SqlConnection myConnection = new SqlConnection(pConnectionString);

            SqlCommand myCommand = new SqlCommand("DAY_TAKE_ATTRIB_EVENT_OUTPUT", myConnection);


            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BO"].Value = pID_BO;


            try
            {

                iz = 1;

                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                // Встаем на единственную строку
                while (myReader.Read())
                {


                    iz = 2;



                    // Создаем объект
                    OBJ.propID_BO = 0;
                    // Name, short name, and code are read with no NULL check; only the later
                    // columns have fallbacks.
                    OBJ.propNAME_BO = myReader.GetString(0);
                    OBJ.propSHORT_NAME_BO = myReader.GetString(1);
                    OBJ.propKOD_BO = myReader.GetString(2);

                    // Время подготовит интервал
                    Int64 tttM = 0;
                    Int64 tttBig = 0;
                    // Column 3 is the minimum delay in ticks; NULL gives a zero span.
                    if (myReader.IsDBNull(3)) { tttM = (int)0; }
                    else { tttM = myReader.GetInt64(3); }

                    OBJ.propDELAY_MIN = new TimeSpan(tttM);


                    if (myReader.IsDBNull(4)) { tttBig = (int)0; }
                    else { tttBig = myReader.GetInt64(4); }
                    OBJ.propDELAY_MAX = new TimeSpan(tttBig);

                    // Номер операции
                    if (myReader.IsDBNull(5))
                    {
                        // A NULL operation number reads as 0.
                        OBJ.propNUMBER_OPERATION = 0;
                    }
                    else
                    {
                        OBJ.propNUMBER_OPERATION = myReader.GetInt32(5);
                    }

                    if (myReader.IsDBNull(6))
                    {
                        OBJ.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        OBJ.propDESCRIPTION = myReader.GetString(6);
                    }

                }

                myReader.Close();

            }
            catch (SqlException)
            {
                // Same stage encoding: -1 before any row, -2 while reading it.
                OBJ.propID_BO = ((-1) * iz);

            }
            finally
            {
                myConnection.Close();
            }


            // Возвращаем объект
            return OBJ;
        }

        /// <summary>
        /// получить указанный объект TATTRIB_EVENT_OUT_TIME
        /// </summary>
        public static CL_ATTR_EVENT_OUT_TIME TAKE_ATTR_EVENT_OUT_TIME_DAY(
            string pConnectionString, long pID_BO)
        {
            // Same protocol, but every column is NULL-guarded. Once a row is found, only a type
            // mismatch or a SqlException can interrupt filling the object.
            int iz = 0;


            CL_ATTR_EVENT_OUT_TIME OBJ = new CL_ATTR_EVENT_OUT_TIME();

            SqlConnection myConnection = new SqlConnection(pConnectionString);

            SqlCommand myCommand = new SqlCommand("DAY_TAKE_ATTR_EVENT_OUT_TIME", myConnection);


            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_BO"].Value = pID_BO;


            try
            {

                iz = 1;

                myConnection.Open();
                SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                // Встаем на единственную строку
                while (myReader.Read())
                {

                    iz = 2;

                    // Создаем объект
                    OBJ.propID_BO = 0;

                    // A NULL name or short name becomes a fixed placeholder string instead of
                    // null.
                    if (myReader.IsDBNull(0)) { OBJ.propNAME_BO = "Нет"; }
                    else { OBJ.propNAME_BO = myReader.GetString(0); }

                    if (myReader.IsDBNull(1)) { OBJ.propSHORT_NAME_BO = "Нет"; }
                    else { OBJ.propSHORT_NAME_BO = myReader.GetString(1); }

                    // A NULL code becomes the string "0", and a NULL operation number becomes 0.
                    if (myReader.IsDBNull(2)) { OBJ.propKOD_BO = "0"; }
                    else { OBJ.propKOD_BO = myReader.GetString(2); }

                    if (myReader.IsDBNull(3)) { OBJ.propNUMBER_OPERATION = 0; }
                    else { OBJ.propNUMBER_OPERATION = myReader.GetInt32(3); }

                    if (myReader.IsDBNull(4)) { OBJ.propDESCRIPTION = "Отсутствует"; }
                    else { OBJ.propDESCRIPTION = myReader.GetString(4); }

                    // A NULL delay type reads as 0, the same as a stored 0.
                    if (myReader.IsDBNull(5)) { OBJ.propTYPE_DELAY = 0; }
                    else { OBJ.propTYPE_DELAY = myReader.GetInt32(5); }

                    // A NULL TERM takes the current local time at the moment of reading. If such
                    // an object is later saved with UPDATE_TATTRIB_EVENT_OUT_TIME_DAY, that
                    // reading time is what gets stored.
                    if (myReader.IsDBNull(6)) { OBJ.propTERM = DateTime.Now; }
                    else { OBJ.propTERM = myReader.GetDateTime(6); }

                    // Время подготовит интервал
                    Int64 tttM = 0; Int64 tttBig = 0;
                    // Ticks are at ordinals 7 and 8; NULL gives TimeSpan.Zero.
                    if (myReader.IsDBNull(7)) { tttM = (int)0; }
                    else { tttM = myReader.GetInt64(7); }
                    OBJ.propDELAY_MIN = new TimeSpan(tttM);
                    if (myReader.IsDBNull(8)) { tttBig = (int)0; }
                    else { tttBig = myReader.GetInt64(8); }
                    OBJ.propDELAY_MAX = new TimeSpan(tttBig);
                }

                myReader.Close();

            }
            catch (SqlException)
            {
                // Same stage encoding: -1 before any row, -2 while reading it.
                OBJ.propID_BO = ((-1) * iz);

            }

            finally
            {
                myConnection.Close();
            }


            // Возвращаем объект
            return OBJ;
        }

        /// <summary>
        /// Метод проверки правильности ввода времени
        /// </summary>        
        public static int CheckTimeDay(string strokaTime)
        {
            // Returns 0 when valid, 2 when minutes exceed 59, 3 when seconds exceed 59, and 4 when
            // the text does not match the pattern; 1 is never returned. Examples: "001:12:30:45"
            // gives 0, "001:12:75:00" gives 2, "001:12:30:60" gives 3, "1:12:30:45" gives 4.
            int retCode = 0;

            string poleTEXT = strokaTime;

            // Anchored pattern: exactly three digits, then three two-digit groups, separated by
            // colons. A null strokaTime makes IsMatch throw ArgumentNullException.
            string sss = @"^\d{3}:\d{2}:\d{2}:\d{2}$";


            System.Text.RegularExpressions.Regex rHREF =
                 new System.Text.RegularExpressions.Regex(sss);

            if (rHREF.IsMatch(poleTEXT))
            {
                // The pattern guarantees four parts of digits only, so the indexing and
                // Convert.ToInt32 calls below cannot fail.
                string[] words = poleTEXT.Split(':');

                // The leading three-digit group is not parsed. The hour group is parsed but never
                // compared, so any value from 00 to 99 passes.
                int iHH = Convert.ToInt32(words[1]);
                int iMM = Convert.ToInt32(words[2]);
                int iSS = Convert.ToInt32(words[3]);

                // Minutes are checked before seconds, so "001:00:75:75" returns 2, not 3.
                if (iMM > 59)
                {

                    retCode = 2;
                    return retCode;
                }
                else
                {

                    if (iSS > 59)
                    {

                        retCode = 3;
                        return retCode;
                    }

                }


            }
            else
            {

                retCode = 4;
                return retCode;
            }


            // Reached only when the pattern matched and both range checks passed, so the result is
            // 0.
            return retCode;
        }

        /// <summary>
        /// Получить строку (Текущая версия АСБМ)  (используется DLL)
        /// </summary>        
        public static string GetNameVERSION(string connectionString)
        {
            // Calls DAY_GET_NAME_VERSION and returns the string it writes to its output parameter.
            // A SqlException is rethrown as ApplicationException.
            string retString = "";

            SqlConnection myConnection = new SqlConnection(connectionString);

            SqlCommand myCommand = new SqlCommand("DAY_GET_NAME_VERSION", myConnection);

            myCommand.CommandType = CommandType.StoredProcedure;

            // Output-only VarChar of size 50, so the returned text is at most 50 characters.
            myCommand.Parameters.Add(new SqlParameter("@parNAME_VERSION", SqlDbType.VarChar, 50, ParameterDirection.Output, false, 0, 0, "NAME_VERSION", DataRowVersion.Default, null));

            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException mysqlError)
            {
                throw new ApplicationException("GetNameVERSION error. " + mysqlError.Message);
            }
            finally
            {
                myConnection.Close();
            }

            // Read after the connection closes, as in the UPDATE methods. If the procedure leaves
            // the output NULL, the value is DBNull and the (string) cast throws
            // InvalidCastException.
            retString = (string)myCommand.Parameters["@parNAME_VERSION"].Value;

            return retString;
        }

    }
}

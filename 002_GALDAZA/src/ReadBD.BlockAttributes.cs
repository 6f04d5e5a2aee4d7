/*
 * Reads the attributes of one process block from SQL Server, one stored procedure per block kind,
 * and hands them back either as a typed attribute object or as a hyphen-separated string. Every
 * method follows the same path: build a command for a fixed procedure with the block id as the
 * BigInt parameter @parID_BO, open a fresh connection, read at most one row, map its columns by
 * position with defaults for NULL, then close the connection in finally. No state is shared
 * between methods and none depends on another having been called first, so they can be called in
 * any order. Outcome is reported in-band: object results set propID_BO to 0 when a row was mapped,
 * or to -1 or -2 when a SqlException was caught, and string results become "-1" or "-2" instead.
 */
namespace GaldaZa
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    public partial class ReadBD
    {
        /// <summary>
        /// Fills the object from columns 0 to 4 of the procedure's single row: three text columns,
        /// a nullable int at 3 and a nullable text at 4. The columns are read by position, so the
        /// procedure's select list must keep this order. The object is returned in every outcome,
        /// so a caller cannot tell success from failure except by reading propID_BO.
        /// </summary>
        public static CL_ATTR_EVENT_INPUT TAKE_ATTRIB_EVENT_INPUT(string pConnectionString, long pID_BO)
        {
            // Progress marker turned into the error code in catch: it becomes 1 just inside try
            // and 2 once a row is being mapped. Because it is set to 1 before Open, a caught
            // SqlException sees 1 or 2, never 0.
            int num = 0;
            // If the procedure returns no row, none of its properties are assigned here, so it
            // keeps whatever its constructor leaves, including propID_BO.
            CL_ATTR_EVENT_INPUT cl_attr_event_input = new CL_ATTR_EVENT_INPUT();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_EVENT_INPUT", connection) {
                CommandType = CommandType.StoredProcedure
            };
            // The 8-byte BigInt matches the long id, and the name must match the procedure's
            // declared parameter, or the call fails with a SqlException that is turned into -1.
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                // SingleRow lets the provider stop after the first row, so the while loop below
                // runs zero or one time and acts as an if. Any further rows the procedure returns
                // are not mapped.
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    // Zero marks that a row was found; it is what separates a mapped result from
                    // the negative codes set in catch.
                    cl_attr_event_input.propID_BO = (long) 0;
                    // Columns 0 to 2 are read without an IsDBNull check, so they must be non-NULL.
                    // A NULL here throws SqlNullValueException, which is not a SqlException, so it
                    // passes to the caller after finally closes the connection.
                    cl_attr_event_input.propNAME_BO = (string) reader.GetString(0);
                    cl_attr_event_input.propSHORT_NAME_BO = (string) reader.GetString(1);
                    cl_attr_event_input.propKOD_BO = (string) reader.GetString(2);
                    // A NULL count maps to 0, so 0 in the result can mean either a stored zero or
                    // no value.
                    if (reader.IsDBNull(3))
                    {
                        cl_attr_event_input.propNUMBER_OPERATION = 0;
                    }
                    else
                    {
                        cl_attr_event_input.propNUMBER_OPERATION = (int) reader.GetInt32(3);
                    }
                    if (reader.IsDBNull(4))
                    {
                        // A NULL description is replaced by a fixed placeholder text, so a mapped
                        // row never leaves this property null.
                        cl_attr_event_input.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_event_input.propDESCRIPTION = (string) reader.GetString(4);
                    }
                }
                // Reached only when the reads above raised no exception.
                reader.Close();
            }
            catch (SqlException)
            {
                // Turns the progress marker into a negative code: a SqlException from Open,
                // ExecuteReader or the first Read gives 1 * -1 = -1, and one raised after num
                // became 2 gives -2. Only propID_BO changes; properties already copied from the
                // row stay as they are.
                cl_attr_event_input.propID_BO = ((long) -1) * num;
            }
            finally
            {
                // Runs after success, after a caught SqlException and on any uncaught exception,
                // so the connection opened above is closed on every path.
                connection.Close();
            }
            return cl_attr_event_input;
        }

        /// <summary>
        /// Same column layout and NULL defaults as TAKE_ATTRIB_EVENT_INPUT, but read from its own
        /// procedure. The result is also typed as CL_ATTR_EVENT_INPUT, so callers read it through
        /// the same properties.
        /// </summary>
        public static CL_ATTR_EVENT_INPUT TAKE_ATTRIB_SUBPROCESS(string pConnectionString, long pID_BO)
        {
            int num = 0;
            CL_ATTR_EVENT_INPUT cl_attr_subprocess = new CL_ATTR_EVENT_INPUT();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_SUBPROCESS", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                // Set before Open so that a connection failure reports -1 rather than 0.
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attr_subprocess.propID_BO = (long) 0;
                    // Text columns 0 to 2 must be non-NULL for the same reason as in the other
                    // methods.
                    cl_attr_subprocess.propNAME_BO = (string) reader.GetString(0);
                    cl_attr_subprocess.propSHORT_NAME_BO = (string) reader.GetString(1);
                    cl_attr_subprocess.propKOD_BO = (string) reader.GetString(2);
                    if (reader.IsDBNull(3))
                    {
                        cl_attr_subprocess.propNUMBER_OPERATION = 0;
                    }
                    else
                    {
                        cl_attr_subprocess.propNUMBER_OPERATION = (int) reader.GetInt32(3);
                    }
                    if (reader.IsDBNull(4))
                    {
                        cl_attr_subprocess.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_subprocess.propDESCRIPTION = (string) reader.GetString(4);
                    }
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // -1 when the failure came before a row was reached, -2 after mapping began.
                cl_attr_subprocess.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attr_subprocess;
        }

        /// <summary>
        /// Same mapping as TAKE_ATTRIB_EVENT_INPUT against its own procedure: text at 0 to 2, a
        /// nullable int at 3 and a nullable description at 4, with 0 and the placeholder text as
        /// the NULL defaults.
        /// </summary>
        public static CL_ATTR_EVENT_INPUT TAKE_ATTRIB_EVENT_INPUT_SUBPROCESS(string pConnectionString, long pID_BO)
        {
            int num = 0;
            CL_ATTR_EVENT_INPUT cl_attr_event_input = new CL_ATTR_EVENT_INPUT();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_EVENT_INPUT_SUBPROCESS", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attr_event_input.propID_BO = (long) 0;
                    cl_attr_event_input.propNAME_BO = (string) reader.GetString(0);
                    cl_attr_event_input.propSHORT_NAME_BO = (string) reader.GetString(1);
                    cl_attr_event_input.propKOD_BO = (string) reader.GetString(2);
                    if (reader.IsDBNull(3))
                    {
                        cl_attr_event_input.propNUMBER_OPERATION = 0;
                    }
                    else
                    {
                        cl_attr_event_input.propNUMBER_OPERATION = (int) reader.GetInt32(3);
                    }
                    if (reader.IsDBNull(4))
                    {
                        cl_attr_event_input.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_event_input.propDESCRIPTION = (string) reader.GetString(4);
                    }
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // The same error-code rule applies: -1 before a row, -2 during mapping.
                cl_attr_event_input.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attr_event_input;
        }

        /// <summary>
        /// Again the five-column layout of TAKE_ATTRIB_EVENT_INPUT, returned as CL_ATTR_EVENT_INPUT
        /// and read from its own procedure.
        /// </summary>
        public static CL_ATTR_EVENT_INPUT TAKE_ATTRIB_EVENT_OUTPUT_SUBPROCESS(string pConnectionString, long pID_BO)
        {
            int num = 0;
            CL_ATTR_EVENT_INPUT cl_attr_event_input = new CL_ATTR_EVENT_INPUT();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_EVENT_OUTPUT_SUBPROCESS", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attr_event_input.propID_BO = (long) 0;
                    cl_attr_event_input.propNAME_BO = (string) reader.GetString(0);
                    cl_attr_event_input.propSHORT_NAME_BO = (string) reader.GetString(1);
                    cl_attr_event_input.propKOD_BO = (string) reader.GetString(2);
                    if (reader.IsDBNull(3))
                    {
                        cl_attr_event_input.propNUMBER_OPERATION = 0;
                    }
                    else
                    {
                        cl_attr_event_input.propNUMBER_OPERATION = (int) reader.GetInt32(3);
                    }
                    if (reader.IsDBNull(4))
                    {
                        cl_attr_event_input.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_event_input.propDESCRIPTION = (string) reader.GetString(4);
                    }
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // Negative code from the progress marker, as in the methods above.
                cl_attr_event_input.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attr_event_input;
        }

        /// <summary>
        /// After the three text columns, this variant reads two SQL time values at positions 3 and
        /// 4 into DELAY_MAX and DELAY_MIN, in that order, instead of a count and a description.
        /// </summary>
        public static CL_ATTR_EVENT_MIDDLE TAKE_ATTRIB_EVENT_MIDDLE(string pConnectionString, long pID_BO)
        {
            int num = 0;
            CL_ATTR_EVENT_MIDDLE cl_attr_event_middle = new CL_ATTR_EVENT_MIDDLE();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_EVENT_MIDDLE", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attr_event_middle.propID_BO = (long) 0;
                    cl_attr_event_middle.propNAME_BO = (string) reader.GetString(0);
                    cl_attr_event_middle.propSHORT_NAME_BO = (string) reader.GetString(1);
                    cl_attr_event_middle.propKOD_BO = (string) reader.GetString(2);
                    if (reader.IsDBNull(3))
                    {
                        // A NULL time becomes a zero span, so a zero delay in the result may stand
                        // for NULL.
                        cl_attr_event_middle.propDELAY_MAX = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        // GetTimeSpan expects a SQL time-compatible column; any other type throws
                        // an exception that is not a SqlException and is not caught here.
                        cl_attr_event_middle.propDELAY_MAX = (TimeSpan) reader.GetTimeSpan(3);
                    }
                    if (reader.IsDBNull(4))
                    {
                        cl_attr_event_middle.propDELAY_MIN = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        cl_attr_event_middle.propDELAY_MIN = (TimeSpan) reader.GetTimeSpan(4);
                    }
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // As elsewhere: -1 if no row was reached, -2 if the failure came while mapping.
                cl_attr_event_middle.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attr_event_middle;
        }

        /// <summary>
        /// Maps a nine-column row and, unlike the methods above, checks every column for NULL. The
        /// default depends on the column: placeholder text for names and description, "0" for the
        /// code, 0 for the integers, zero spans for the delays and the current time for the term.
        /// </summary>
        public static CL_ATTR_EVENT_OUT_TIME TAKE_ATTR_EVENT_OUT_TIME(string pConnectionString, long pID_BO)
        {
            int num = 0;
            CL_ATTR_EVENT_OUT_TIME cl_attr_event_out_time = new CL_ATTR_EVENT_OUT_TIME();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTR_EVENT_OUT_TIME", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attr_event_out_time.propID_BO = (long) 0;
                    if (reader.IsDBNull(0))
                    {
                        // The name columns use a different placeholder text from the description
                        // column's, so a caller comparing against placeholders must know which
                        // default applies to which property.
                        cl_attr_event_out_time.propNAME_BO = "Нет";
                    }
                    else
                    {
                        cl_attr_event_out_time.propNAME_BO = (string) reader.GetString(0);
                    }
                    if (reader.IsDBNull(1))
                    {
                        cl_attr_event_out_time.propSHORT_NAME_BO = "Нет";
                    }
                    else
                    {
                        cl_attr_event_out_time.propSHORT_NAME_BO = (string) reader.GetString(1);
                    }
                    if (reader.IsDBNull(2))
                    {
                        // The code column defaults to the text "0", not to an empty string.
                        cl_attr_event_out_time.propKOD_BO = "0";
                    }
                    else
                    {
                        cl_attr_event_out_time.propKOD_BO = (string) reader.GetString(2);
                    }
                    if (reader.IsDBNull(3))
                    {
                        cl_attr_event_out_time.propNUMBER_OPERATION = 0;
                    }
                    else
                    {
                        cl_attr_event_out_time.propNUMBER_OPERATION = (int) reader.GetInt32(3);
                    }
                    if (reader.IsDBNull(4))
                    {
                        cl_attr_event_out_time.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_event_out_time.propDESCRIPTION = (string) reader.GetString(4);
                    }
                    if (reader.IsDBNull(5))
                    {
                        cl_attr_event_out_time.propTYPE_DELAY = 0;
                    }
                    else
                    {
                        cl_attr_event_out_time.propTYPE_DELAY = (int) reader.GetInt32(5);
                    }
                    if (reader.IsDBNull(6))
                    {
                        // A NULL term is replaced by the local clock at read time, so two reads of
                        // the same row can give different terms.
                        cl_attr_event_out_time.propTERM = DateTime.Now;
                    }
                    else
                    {
                        cl_attr_event_out_time.propTERM = (DateTime) reader.GetDateTime(6);
                    }
                    if (reader.IsDBNull(7))
                    {
                        cl_attr_event_out_time.propDELAY_MAX = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        // Positions 7 and 8 hold DELAY_MAX then DELAY_MIN; both default to a zero
                        // span.
                        cl_attr_event_out_time.propDELAY_MAX = (TimeSpan) reader.GetTimeSpan(7);
                    }
                    if (reader.IsDBNull(8))
                    {
                        cl_attr_event_out_time.propDELAY_MIN = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        cl_attr_event_out_time.propDELAY_MIN = (TimeSpan) reader.GetTimeSpan(8);
                    }
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // Negative code from the progress marker; properties set before the failure keep
                // their row values.
                cl_attr_event_out_time.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attr_event_out_time;
        }

        /// <summary>
        /// Returns the block's delay data as one string instead of an object: the converted time at
        /// column 3, the converted time at column 2, the int at column 0 and the time at column 1,
        /// joined by hyphens. Rate_Time picks the unit for the two spans: 1 for whole seconds, 2
        /// for whole minutes. On a SqlException the result is "-1" or "-2".
        /// </summary>
        public static string TAKE_ATTR_EVENT_OUT_TIME_DELAY(string pConnectionString, long pID_BO, int Rate_Time)
        {
            int num = 0;
            string text1 = "";
            // span receives column 3 and span2 column 2; both stay zero if the row is missing or
            // the column is NULL.
            TimeSpan span = new TimeSpan(0, 0, 0);
            TimeSpan span2 = new TimeSpan(0, 0, 0);
            int num2 = 0;
            // Initialised here so that even with no row the formatting below has a moment to
            // print, namely the time this method started.
            DateTime now = DateTime.Now;
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTR_EVENT_OUT_TIME_DELAY", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    if (reader.IsDBNull(0))
                    {
                        num2 = 0;
                    }
                    else
                    {
                        num2 = (int) reader.GetInt32(0);
                    }
                    if (reader.IsDBNull(1))
                    {
                        // A NULL moment falls back to the local clock when the row is read.
                        now = DateTime.Now;
                    }
                    else
                    {
                        now = (DateTime) reader.GetDateTime(1);
                    }
                    if (reader.IsDBNull(2))
                    {
                        span2 = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        span2 = (TimeSpan) reader.GetTimeSpan(2);
                    }
                    if (reader.IsDBNull(3))
                    {
                        span = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        span = (TimeSpan) reader.GetTimeSpan(3);
                    }
                }
                reader.Close();
                // This runs after the loop, so it runs even when no row came back; the result is
                // then "0-0-0-" followed by the current moment.
                string text2 = now.ToString("dd.MM.yyyy HH:mm");
                int num3 = 0;
                int num4 = 0;
                // Only 1 and 2 are handled; any other Rate_Time leaves both numbers 0.
                // Convert.ToInt32 rounds a double to the nearest integer with halves going to
                // even, so 90 s in minutes is 1.5 and becomes 2, while 150 s is 2.5 and also
                // becomes 2.
                if (Rate_Time == 1)
                {
                    num3 = Convert.ToInt32(span.TotalSeconds);
                    num4 = Convert.ToInt32(span2.TotalSeconds);
                }
                if (Rate_Time == 2)
                {
                    num3 = Convert.ToInt32(span.TotalMinutes);
                    num4 = Convert.ToInt32(span2.TotalMinutes);
                }
                // Example: column 0 = 3, column 2 = 00:10:00, column 3 = 00:05:00 and Rate_Time 2
                // give "5-10-3-" followed by the formatted moment. With Rate_Time 1 the same row
                // gives "300-600-3-" and the moment.
                text1 = (((Convert.ToString(num3) + "-") + Convert.ToString(num4) + "-") + Convert.ToString(num2) + "-") + text2;
            }
            catch (SqlException)
            {
                // The error result is a single negative number with no date part, "-1" before a
                // row was reached or "-2" after.
                text1 = Convert.ToString(((int) -1) * num);
            }
            finally
            {
                connection.Close();
            }
            return text1;
        }

        /// <summary>
        /// Same three text columns, but the remaining positions differ from the event methods: the
        /// times are at 3 and 4, the count at 5 and the description at 6. Callers and procedure
        /// must agree on this order.
        /// </summary>
        public static CL_ATTR_EVENT_OUTPUT TAKE_ATTRIB_EVENT_OUTPUT(string pConnectionString, long pID_BO)
        {
            int num = 0;
            CL_ATTR_EVENT_OUTPUT cl_attr_event_output = new CL_ATTR_EVENT_OUTPUT();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_EVENT_OUTPUT", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attr_event_output.propID_BO = (long) 0;
                    cl_attr_event_output.propNAME_BO = (string) reader.GetString(0);
                    cl_attr_event_output.propSHORT_NAME_BO = (string) reader.GetString(1);
                    cl_attr_event_output.propKOD_BO = (string) reader.GetString(2);
                    if (reader.IsDBNull(3))
                    {
                        // NULL times map to zero spans, NULL count to 0 and NULL description to
                        // the placeholder, as in the other methods.
                        cl_attr_event_output.propDELAY_MAX = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        cl_attr_event_output.propDELAY_MAX = (TimeSpan) reader.GetTimeSpan(3);
                    }
                    if (reader.IsDBNull(4))
                    {
                        cl_attr_event_output.propDELAY_MIN = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        cl_attr_event_output.propDELAY_MIN = (TimeSpan) reader.GetTimeSpan(4);
                    }
                    if (reader.IsDBNull(5))
                    {
                        cl_attr_event_output.propNUMBER_OPERATION = 0;
                    }
                    else
                    {
                        cl_attr_event_output.propNUMBER_OPERATION = (int) reader.GetInt32(5);
                    }
                    if (reader.IsDBNull(6))
                    {
                        cl_attr_event_output.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_event_output.propDESCRIPTION = (string) reader.GetString(6);
                    }
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // -1 before a row was reached, -2 once mapping had started.
                cl_attr_event_output.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attr_event_output;
        }

        /// <summary>
        /// Same five-column layout and defaults as TAKE_ATTRIB_EVENT_INPUT, read from its own
        /// procedure into its own result type.
        /// </summary>
        public static CL_ATTR_EVENT_TIME TAKE_ATTRIB_EVENT_TIME(string pConnectionString, long pID_BO)
        {
            int num = 0;
            CL_ATTR_EVENT_TIME cl_attr_event_time = new CL_ATTR_EVENT_TIME();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_EVENT_TIME", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attr_event_time.propID_BO = (long) 0;
                    cl_attr_event_time.propNAME_BO = (string) reader.GetString(0);
                    cl_attr_event_time.propSHORT_NAME_BO = (string) reader.GetString(1);
                    cl_attr_event_time.propKOD_BO = (string) reader.GetString(2);
                    if (reader.IsDBNull(3))
                    {
                        cl_attr_event_time.propNUMBER_OPERATION = 0;
                    }
                    else
                    {
                        cl_attr_event_time.propNUMBER_OPERATION = (int) reader.GetInt32(3);
                    }
                    if (reader.IsDBNull(4))
                    {
                        cl_attr_event_time.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_event_time.propDESCRIPTION = (string) reader.GetString(4);
                    }
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // Negative code from the progress marker, as in the other object-returning
                // methods.
                cl_attr_event_time.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attr_event_time;
        }

        /// <summary>
        /// Maps an eight-column row for a condition block. Unlike the event methods, the count at 3
        /// and the probability at 7 are read without a NULL check, so the procedure must always
        /// supply them.
        /// </summary>
        public static CL_ATTR_IF TAKE_ATTRIB_IF(string pConnectionString, long pID_BO)
        {
            int num = 0;
            CL_ATTR_IF cl_attr_if = new CL_ATTR_IF();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_IF", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attr_if.propID_BO = (long) 0;
                    cl_attr_if.propNAME_BO = (string) reader.GetString(0);
                    cl_attr_if.propSHORT_NAME_BO = (string) reader.GetString(1);
                    cl_attr_if.propKOD_BO = (string) reader.GetString(2);
                    // No IsDBNull check here: a NULL count throws SqlNullValueException, which
                    // passes uncaught to the caller.
                    cl_attr_if.propNUMBER_OPERATION = (int) reader.GetInt32(3);
                    if (reader.IsDBNull(4))
                    {
                        cl_attr_if.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_if.propDESCRIPTION = (string) reader.GetString(4);
                    }
                    if (reader.IsDBNull(5))
                    {
                        // MIN_TIME comes from column 5 and MAX_TIME from column 6; a NULL becomes
                        // a zero span, so a NULL on one side can leave MIN_TIME greater than
                        // MAX_TIME.
                        cl_attr_if.propMIN_TIME = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        cl_attr_if.propMIN_TIME = (TimeSpan) reader.GetTimeSpan(5);
                    }
                    if (reader.IsDBNull(6))
                    {
                        cl_attr_if.propMAX_TIME = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        cl_attr_if.propMAX_TIME = (TimeSpan) reader.GetTimeSpan(6);
                    }
                    // The probability is copied as stored, with no range check on the value.
                    cl_attr_if.propPROBABILITY_YES = (int) reader.GetInt32(7);
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // -1 or -2 according to the progress marker.
                cl_attr_if.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attr_if;
        }

        /// <summary>
        /// Seven-column row for a loop block; the count at 3 and the value at 6 have no NULL check,
        /// while the description and the parameter name fall back to the placeholder text.
        /// </summary>
        public static CL_ATTR_LOOP TAKE_ATTRIB_LOOP(string pConnectionString, long pID_BO)
        {
            int num = 0;
            CL_ATTR_LOOP cl_attr_loop = new CL_ATTR_LOOP();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_LOOP", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attr_loop.propID_BO = (long) 0;
                    cl_attr_loop.propNAME_BO = (string) reader.GetString(0);
                    cl_attr_loop.propSHORT_NAME_BO = (string) reader.GetString(1);
                    cl_attr_loop.propKOD_BO = (string) reader.GetString(2);
                    cl_attr_loop.propNUMBER_OPERATION = (int) reader.GetInt32(3);
                    if (reader.IsDBNull(4))
                    {
                        cl_attr_loop.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_loop.propDESCRIPTION = (string) reader.GetString(4);
                    }
                    if (reader.IsDBNull(5))
                    {
                        // The parameter name uses the same placeholder as the description, so a
                        // NULL name cannot be told apart from a name stored as that text.
                        cl_attr_loop.propNAME_PARAM = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_loop.propNAME_PARAM = (string) reader.GetString(5);
                    }
                    // Read without IsDBNull, so a NULL value throws an exception that is not
                    // caught here.
                    cl_attr_loop.propVALUE_PARAM = (int) reader.GetInt32(6);
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // Negative code from the progress marker.
                cl_attr_loop.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attr_loop;
        }

        /// <summary>
        /// Eight-column row for a queue-condition block. The count at 3 and both queue bounds at 6
        /// and 7 are required non-NULL; only the description and the role id have defaults.
        /// </summary>
        public static Cl_ATTR_IF_QUEUE TAKE_ATTRIB_IF_QUEUE(string pConnectionString, long pID_BO)
        {
            int num = 0;
            Cl_ATTR_IF_QUEUE cl_attr_if_queue = new Cl_ATTR_IF_QUEUE();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_IF_QUEUE", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attr_if_queue.propID_BO = (long) 0;
                    cl_attr_if_queue.propNAME_BO = (string) reader.GetString(0);
                    cl_attr_if_queue.propSHORT_NAME_BO = (string) reader.GetString(1);
                    cl_attr_if_queue.propKOD_BO = (string) reader.GetString(2);
                    cl_attr_if_queue.propNUMBER_OPERATION = (int) reader.GetInt32(3);
                    if (reader.IsDBNull(4))
                    {
                        cl_attr_if_queue.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_if_queue.propDESCRIPTION = (string) reader.GetString(4);
                    }
                    if (reader.IsDBNull(5))
                    {
                        // The role id is read as a 64-bit integer; NULL maps to 0, so 0 also
                        // stands for "no role".
                        cl_attr_if_queue.propID_ROLE = (long) 0;
                    }
                    else
                    {
                        cl_attr_if_queue.propID_ROLE = (long) reader.GetInt64(5);
                    }
                    // Column 6 is the maximum and column 7 the minimum; swapping them in the
                    // procedure would silently invert the bounds.
                    cl_attr_if_queue.propMAX_VALUE_QUEUE = (int) reader.GetInt32(6);
                    cl_attr_if_queue.propMIN_VALUE_QUEUE = (int) reader.GetInt32(7);
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // -1 before a row, -2 during mapping.
                cl_attr_if_queue.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attr_if_queue;
        }

        /// <summary>
        /// Returns a condition block's timing as "A-B-C": column 0 converted to the Rate_Time unit,
        /// column 1 converted likewise and the int at column 2. Unlike
        /// TAKE_ATTR_EVENT_OUT_TIME_DELAY, the string is built inside the read loop, so the result
        /// depends on whether a row came back.
        /// </summary>
        public static string TAKE_ATTRIB_IF_TIME(string pConnectionString, long pID_BO, int Rate_Time)
        {
            int num = 0;
            // Stays empty when the procedure returns no row, which is distinct from both a valid
            // result and the error codes.
            string text1 = "";
            TimeSpan span = new TimeSpan(0, 0, 0);
            TimeSpan span2 = new TimeSpan(0, 0, 0);
            CL_ATTR_IF cl_attr_if = new CL_ATTR_IF();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_IF_TIME", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    if (reader.IsDBNull(0))
                    {
                        span2 = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        span2 = (TimeSpan) reader.GetTimeSpan(0);
                    }
                    if (reader.IsDBNull(1))
                    {
                        span = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        span = (TimeSpan) reader.GetTimeSpan(1);
                    }
                    // Conversion as in the delay method: 1 gives seconds, 2 gives minutes rounded
                    // half to even, and any other value gives 0 for both.
                    int num2 = 0;
                    int num3 = 0;
                    if (Rate_Time == 1)
                    {
                        num2 = Convert.ToInt32(span2.TotalSeconds);
                        num3 = Convert.ToInt32(span.TotalSeconds);
                    }
                    if (Rate_Time == 2)
                    {
                        num2 = Convert.ToInt32(span2.TotalMinutes);
                        num3 = Convert.ToInt32(span.TotalMinutes);
                    }
                    // Read without a NULL check; a NULL here throws an exception that escapes to
                    // the caller.
                    int num4 = (int) reader.GetInt32(2);
                    // Example: column 0 = 00:02:30, column 1 = 00:04:00 and column 2 = 60 give
                    // "150-240-60" with Rate_Time 1, and "2-4-60" with Rate_Time 2, since 2.5
                    // minutes rounds to 2.
                    text1 = ((Convert.ToString(num2) + "-") + Convert.ToString(num3) + "-") + Convert.ToString(num4);
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // On a SqlException the result is "-1" or "-2" in place of the three-part text.
                text1 = Convert.ToString(((int) -1) * num);
            }
            finally
            {
                connection.Close();
            }
            return text1;
        }

        /// <summary>
        /// Reads only two columns, the name at 0 and the code at 1, both required non-NULL. This
        /// result type gets no short name, count or description from this method.
        /// </summary>
        public static CL_ATTRIB_ZERO_BLOCK TAKE_ATTRIB_ZERO_BLOCK(string pConnectionString, long pID_BO)
        {
            int num = 0;
            CL_ATTRIB_ZERO_BLOCK cl_attrib_zero_block = new CL_ATTRIB_ZERO_BLOCK();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_ZERO_BLOCK", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attrib_zero_block.propID_BO = (long) 0;
                    cl_attrib_zero_block.propNAME_BO = (string) reader.GetString(0);
                    cl_attrib_zero_block.propKOD_BO = (string) reader.GetString(1);
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // Negative code from the progress marker; if the name was already read it stays
                // set.
                cl_attrib_zero_block.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attrib_zero_block;
        }

        /// <summary>
        /// Five-column layout like the event methods, except that the count at 3 has no NULL check
        /// and must be present.
        /// </summary>
        public static CL_ATTR_SYNC TAKE_ATTRIB_SYNC(string pConnectionString, long pID_BO)
        {
            int num = 0;
            CL_ATTR_SYNC cl_attr_sync = new CL_ATTR_SYNC();
            SqlConnection connection = new SqlConnection(pConnectionString);
            SqlCommand command = new SqlCommand("valtavanSP_TAKE_ATTRIB_SYNC", connection) {
                CommandType = CommandType.StoredProcedure
            };
            command.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            command.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                num = 1;
                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                while (reader.Read())
                {
                    num = 2;
                    cl_attr_sync.propID_BO = (long) 0;
                    cl_attr_sync.propNAME_BO = (string) reader.GetString(0);
                    cl_attr_sync.propSHORT_NAME_BO = (string) reader.GetString(1);
                    cl_attr_sync.propKOD_BO = (string) reader.GetString(2);
                    // A NULL here throws SqlNullValueException, which the SqlException handler
                    // below does not catch.
                    cl_attr_sync.propNUMBER_OPERATION = (int) reader.GetInt32(3);
                    if (reader.IsDBNull(4))
                    {
                        cl_attr_sync.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        cl_attr_sync.propDESCRIPTION = (string) reader.GetString(4);
                    }
                }
                reader.Close();
            }
            catch (SqlException)
            {
                // -1 if the failure came before a row was reached, -2 if it came while mapping.
                cl_attr_sync.propID_BO = ((long) -1) * num;
            }
            finally
            {
                connection.Close();
            }
            return cl_attr_sync;
        }
    }
}

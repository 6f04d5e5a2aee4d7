/*
 * Static helpers that query a SQL Server database through stored procedures and scalar functions,
 * keyed mostly by a run identifier, and return ints or strings joined with '=', '@' or '$'. Each
 * method builds its own connection from the connection string it is given, so calls share no state
 * and can be made in any order. CHEK_STATIC_REGIME combines several time lookups into one
 * '='-joined verdict string. GET_LIST_TOKEN_FOR_CRITICAL_POINT fetches an XML list through
 * GET_FOR_CRITICAL_POINT_LIST_TAIL_TOKEN_, then calls GET_FOR_CRITICAL_POINT_TIME_IN_QUEUE for
 * each record. Most methods rethrow SqlException as ApplicationException with the routine name in
 * the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;   //Для Linq

namespace GaldaZa
{
    /// <summary>
    /// Stateless container of static query methods; it has no fields, so nothing needs to be
    /// constructed or initialised before calling any member.
    /// </summary>
    public  class Cl_REPORT_AUX_DOP
    {
        /// <summary>
        /// Returns one string per row of GSP_GET_LIST_QUEUE_SIZE_TO_ROLE_CHAIN for the run,
        /// restricted to the process IDs listed in ROLL_PROC_CHAIN. The list is filled only while
        /// reading, so a result set with no rows gives an empty list rather than null.
        /// </summary>
        public static List<string> StringLIST_QUEUE_SIZE_TO_ROLE_CHAIN(string pConnectionString, string pID_RUN, string ROLL_PROC_CHAIN)
        {
            List<string>  LIST_QUEUE_REC = new List<string>();

            int pNPP = 0;

            string pID_POST_ = "";
            string pKOD_POST_ = "";
            string pMAX_COUNT_TOKEN_IN_QUEUE = "";
            string pMAX_PROC_QUEUE_TIME_IN_STATE_TOKEN = "";


            pNPP = 1;

            // ROLL_PROC_CHAIN is a '='-separated list of process IDs, for example "12=15=40" gives
            // three items.
            string[] arr = ROLL_PROC_CHAIN.Split('=');

            // Column order and types must match the table type dbo.ProcRunType, because the table
            // is sent as a structured parameter and columns are matched by position.
            DataTable tt = new DataTable();
            tt.Columns.Add("ID_PROC", typeof(long));
            tt.Columns.Add("H_KOD", typeof(int));

            tt.Clear();

            long pID_PROC_mis = 0;
            foreach (var item in arr)
            {
                // Every item must parse as a long; an empty chain or a non-numeric item throws
                // FormatException here, before the try block, so it reaches the caller unwrapped.
                // For "12=15" the table gets rows (12,1) and (15,1).
                pID_PROC_mis = System.Convert.ToInt64(item);

                tt.Rows.Add(pID_PROC_mis, 1);
            }

            try
            {
                SqlConnection connection = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("GSP_GET_LIST_QUEUE_SIZE_TO_ROLE_CHAIN", connection);
                cmd.CommandType = CommandType.StoredProcedure;

                pNPP = 1;

                cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
                cmd.Parameters["@parID_RUN"].Value = pID_RUN;

                // The DataTable is passed as a table-valued parameter, so the whole chain reaches
                // the procedure in one call instead of one call per process.
                cmd.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
                cmd.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
                cmd.Parameters["@ProcRun"].Value = tt;

                String vblRec = "";

                // The using block disposes the connection both on the normal return inside it and
                // when a SqlException leaves it.
                using (connection)
                {
                    connection.Open();
                    SqlDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {


                        // Columns are read by position with typed getters: 0 as bigint, 1 as
                        // string, 2 and 3 as int. A column of another type throws
                        // InvalidCastException, which the SqlException handler below does not
                        // catch. NULL becomes "-".
                        if (reader.IsDBNull(0)) { pID_POST_ = "-"; } else { pID_POST_ = System.Convert.ToString(reader.GetInt64(0)); }
                        if (reader.IsDBNull(1)) { pKOD_POST_ = "-"; } else { pKOD_POST_ = reader.GetString(1); }
                        if (reader.IsDBNull(2)) { pMAX_COUNT_TOKEN_IN_QUEUE = "-"; } else { pMAX_COUNT_TOKEN_IN_QUEUE = Convert.ToString(reader.GetInt32(2)); }
                        if (reader.IsDBNull(3)) { pMAX_PROC_QUEUE_TIME_IN_STATE_TOKEN = "-"; } else { pMAX_PROC_QUEUE_TIME_IN_STATE_TOKEN = Convert.ToString(reader.GetInt32(3)); }

                        // Each row becomes "id=code=maxCount=maxTime"; a row (7, "P1", 3, NULL)
                        // yields "7=P1=3=-".
                        vblRec = pID_POST_ + "=" + pKOD_POST_ + "=" + pMAX_COUNT_TOKEN_IN_QUEUE + "=" + pMAX_PROC_QUEUE_TIME_IN_STATE_TOKEN;
                        LIST_QUEUE_REC.Add(vblRec);
                    }

                    reader.Close();

                    return LIST_QUEUE_REC;
                }
            }
            catch (SqlException err)
            {
                // pNPP is 1 whenever this handler runs, so the message always reports step 1
                // followed by the SQL error text.
                String strpNPP = Convert.ToString(pNPP);
                throw new System.ApplicationException("GSP_GET_LIST_QUEUE_SIZE_TO_ROLE_CHAIN: " + strpNPP + " error.>>" + err.Message);
            }
        }

        /// <summary>
        /// Decides whether a steady ("static") interval fits inside the run and returns
        /// "flag=enterTime=firstTokenStatic=finishStatic=finishRun". It makes four separate
        /// database calls, each on its own connection, and any exception from them is rewrapped
        /// with step number 1.
        /// </summary>
        public static string CHEK_STATIC_REGIME(string pConnectionString, string pDATE_TIME_RUN, Int64 pSTART_EVENT, Int64 pFINISH_EVENT)
        {
            int nppName = 0;
            int er_static = 0;

            string r_T_enter_static = "";
            try
            {
                nppName = 1;

                int DUR_TIME_ENTER_STATIC = TAKE_TIME_START_CHAIN(pConnectionString, pDATE_TIME_RUN, pSTART_EVENT);
                int TIME_FIN_RUN = TAKE_TIME_FINISH_CHAIN_NEW(pConnectionString, pDATE_TIME_RUN, pFINISH_EVENT);


                int TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN = Cl_REPORT_AUX_DOP1.GET_MIN_TIME_EVENT_FINISH_FOR_CHAIN(pConnectionString, pDATE_TIME_RUN, pFINISH_EVENT);
                int TIME_TX_FIRST_TOKEN = Cl_REPORT_AUX_DOP1.GET_TIME_VXOD_FIRST_TOKEN(pConnectionString, pDATE_TIME_RUN, pFINISH_EVENT);

                // Length of one iteration: the earliest finish-event time minus the time the first
                // token enters.
                int DUR_ITERATION = TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN - TIME_TX_FIRST_TOKEN;

                int TIME_TX_FIRST_TOKEN_STATIC = TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN;

                // The static finish is the run finish shifted back by one iteration.
                int TIME_FIN_RUN_STATIC = TIME_FIN_RUN - DUR_ITERATION;

                int er_static_in_time = 0;

                // The in-time test needs the static start strictly between the enter time and the
                // run finish, and the static finish after the enter time but not past the run
                // finish. The non-short-circuit & evaluates all four comparisons, which only read
                // locals.
                if (TIME_TX_FIRST_TOKEN_STATIC > DUR_TIME_ENTER_STATIC  & TIME_TX_FIRST_TOKEN_STATIC < TIME_FIN_RUN &
                    TIME_FIN_RUN_STATIC > DUR_TIME_ENTER_STATIC & TIME_FIN_RUN_STATIC <= TIME_FIN_RUN)
                {
                    er_static_in_time = 1;
                }

                // The flag is set only when the interval is also non-empty. Example: enter 100,
                // run finish 1000, earliest finish 300, first token 200 gives iteration 100 and
                // static finish 900; all four checks pass and 900-300 > 0, so the result is
                // "1=100=300=900=1000".
                if (TIME_FIN_RUN_STATIC - TIME_TX_FIRST_TOKEN_STATIC > 0 & er_static_in_time == 1)
                {
                    er_static = 1;
                }

                // The five values are joined with '=' in the fixed order flag, enter time, static
                // start, static finish, run finish; callers must split by position.
                r_T_enter_static = System.Convert.ToString(er_static) + "=" + System.Convert.ToString(DUR_TIME_ENTER_STATIC) + "=" 
                    + System.Convert.ToString(TIME_TX_FIRST_TOKEN_STATIC) + "=" +
                    System.Convert.ToString(TIME_FIN_RUN_STATIC)+"="+ System.Convert.ToString(TIME_FIN_RUN);

            }
            catch (Exception err)
            {
                // nppName is set to 1 before any call, so every wrapped error reports step 1.
                String StrnppName = Convert.ToString(nppName);
                throw new System.ApplicationException("CHEK_STATIC_REG: " + StrnppName + " error.>>" + err.Message);
            }

            return r_T_enter_static;

        }


        //-------------------Получить время входа в статику 
        public static int TAKE_TIME_START_CHAIN(string pConnectionString, string ID_RUN, Int64 pSTART_EVENT)
        {
            // Returns the int from dbo.F_TAKE_TIME_START_CHAIN for the run and start event, or 0
            // when the function yields NULL. CHEK_STATIC_REGIME uses this value as the time of
            // entering the static mode.
            int DURATION_TIME = 0;

            //Устанавливаем соединение с базой данных
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("SELECT dbo.F_TAKE_TIME_START_CHAIN(@parID_RUN,@parID_EVENT_START)", myConnection);
            myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            myCommand.Parameters["@parID_RUN"].Value = ID_RUN;

            myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_START", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_EVENT_START"].Value = pSTART_EVENT;

            try
            {
                myConnection.Open();
                object tmpSpan = myCommand.ExecuteScalar();
                // A SQL NULL comes back as DBNull.Value and leaves the default 0. The unboxing
                // cast below needs the function to return SQL int; any other type throws
                // InvalidCastException, which is not wrapped.
                if (tmpSpan != DBNull.Value)
                {
                    DURATION_TIME = (int)tmpSpan;
                }
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("TAKE_TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN error. " + ex.Message);
            }
            finally
            {
                // The finally block closes and disposes the connection whether the query succeeds
                // or the wrapped exception is thrown.
                myConnection.Close();
                myConnection.Dispose();
            }

            // Return the result. 
            return DURATION_TIME;
        }


        //-------------------Получить время окончания ЧЦ
        public static int TAKE_TIME_FINISH_CHAIN(string pConnectionString, string ID_RUN, Int64 pFINISH_EVENT)
        {
            // Returns the int from dbo.F_TAKE_TIME_FINISH_CHAIN for the run and finish event, or 0
            // for NULL, using the same open, scalar read, close and dispose pattern as
            // TAKE_TIME_START_CHAIN.
            int DURATION_TIME = 0;

            //Устанавливаем соединение с базой данных
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("SELECT dbo.F_TAKE_TIME_FINISH_CHAIN(@parID_RUN,@parID_EVENT_FINISH)", myConnection);
            myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            myCommand.Parameters["@parID_RUN"].Value = ID_RUN;

            myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_FINISH", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_EVENT_FINISH"].Value = pFINISH_EVENT;

            try
            {
                myConnection.Open();
                object tmpSpan = myCommand.ExecuteScalar();
                if (tmpSpan != DBNull.Value)
                {
                    DURATION_TIME = (int)tmpSpan;
                }
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("TAKE_TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
                myConnection.Dispose();
            }

            // Return the result. 
            return DURATION_TIME;
        }

        //-------------------Получить время окончания ЧЦ
        public static int TAKE_TIME_FINISH_CHAIN_NEW(string pConnectionString, string ID_RUN, Int64 pFINISH_EVENT)
        {
            // Returns dbo.F_TAKE_TIME_FINISH_CHAIN_NEW for the run, or 0 for NULL;
            // CHEK_STATIC_REGIME takes this as the run's finish time. The function receives only
            // the run ID.
            int DURATION_TIME = 0;

            //Устанавливаем соединение с базой данных
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("SELECT dbo.F_TAKE_TIME_FINISH_CHAIN_NEW(@parID_RUN)", myConnection);
            myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            myCommand.Parameters["@parID_RUN"].Value = ID_RUN;

            try
            {
                myConnection.Open();
                object tmpSpan = myCommand.ExecuteScalar();
                if (tmpSpan != DBNull.Value)
                {
                    DURATION_TIME = (int)tmpSpan;
                }
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("TAKE_TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
                myConnection.Dispose();
            }

            // Return the result. 
            return DURATION_TIME;
        }




        /// <summary>
        /// Returns the int from dbo.F_TAKE_TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN for the run and
        /// the start/finish event pair, or 0 when the function yields NULL.
        /// </summary>
        public static int TAKE_TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN(string pConnectionString, string ID_RUN, Int64 pSTART_EVENT, Int64 pFINISH_EVENT)
        {
            int DURATION_TIME = 0;

            //Устанавливаем соединение с базой данных
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("SELECT dbo.F_TAKE_TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN(@parID_RUN,@parID_EVENT_START,@parID_EVENT_FINISH)", myConnection);
            myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            myCommand.Parameters["@parID_RUN"].Value = ID_RUN;

            myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_START", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_EVENT_START"].Value = pSTART_EVENT;

            myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_FINISH", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_EVENT_FINISH"].Value = pFINISH_EVENT;


            try
            {
                myConnection.Open();
                object tmpSpan = myCommand.ExecuteScalar();
                if (tmpSpan != DBNull.Value)
                {
                    DURATION_TIME = (int)tmpSpan;
                }
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("TAKE_TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
                myConnection.Dispose();
            }

            // Return the result. 
            return DURATION_TIME;
        }





        //-------------------Получить время выхода из ЧЦ
        public static int TAKE_TIME_POINT_EXIT_FROM_STATIC_CHAIN(string pConnectionString, string ID_RUN, Int64 pSTART_EVENT, Int64 pFINISH_EVENT)
        {
            // Returns the int from dbo.F_TAKE_TIME_POINT_EXIT_FROM_STATIC_CHAIN for the run and
            // the start/finish event pair, or 0 when NULL. SqlException is rewrapped and the
            // connection is released in finally.
            int DURATION_TIME = 0;

            //Устанавливаем соединение с базой данных
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("SELECT dbo.F_TAKE_TIME_POINT_EXIT_FROM_STATIC_CHAIN(@parID_RUN,@parID_EVENT_START,@parID_EVENT_FINISH)", myConnection);
            myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            myCommand.Parameters["@parID_RUN"].Value = ID_RUN;

            myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_START", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_EVENT_START"].Value = pSTART_EVENT;

            myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_FINISH", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_EVENT_FINISH"].Value = pFINISH_EVENT;


            try
            {
                myConnection.Open();
                object tmpSpan = myCommand.ExecuteScalar();
                if (tmpSpan != DBNull.Value)
                {
                    DURATION_TIME = (int)tmpSpan;
                }
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("TAKE_TIME_POINT_EXIT_FROM_STATIC_CHAIN error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
                myConnection.Dispose();
            }

            // Return the result. 
            return DURATION_TIME;
        }


        //-----------------Получить продолжительность входа в статику
        public static string SPAN_ENTER_STATIC_MODE_TOTAL_RUN(string pConnectionString, string ID_RUN)
        {
            // Returns the function result as a decimal string, for example 42 gives "42". Unlike
            // the other scalar readers there is no DBNull check here: a NULL result makes the int
            // cast throw InvalidCastException, which passes through the SqlException handler
            // unchanged.
            string DURATION_TIME = "0";

            //Устанавливаем соединение с базой данных
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("SELECT dbo.GET_SPAN_ENTER_STATIC_MODE_TOTAL_RUN(@parID_RUN)", myConnection);
            myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            myCommand.Parameters["@parID_RUN"].Value = ID_RUN;

            try
            {
                myConnection.Open();
                int TestInt = 0;
                TestInt = (int)myCommand.ExecuteScalar();
                DURATION_TIME = Convert.ToString(TestInt);
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("TestFunc error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
                myConnection.Dispose();
            }

            // Return the result. 
            return DURATION_TIME;
        }

        /// <summary>
        /// Returns the int from dbo.F_GET_COUNT_VIX_EVENT_CHAIN, or 0 when NULL. The exit time
        /// point is sent as a bigint, so a value from TAKE_TIME_POINT_EXIT_FROM_STATIC_CHAIN widens
        /// from int without loss.
        /// </summary>
        public static int GET_COUNT_VIX_EVENT_CHAIN(string pConnectionString, string ID_RUN, Int64 pTIME_POINT_EXIT_FROM_STATIC_CHAIN, Int64 pID_EVENT_FIN)
        {
            int COUNT_VIX = 0;

            //Устанавливаем соединение с базой данных
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("SELECT dbo.F_GET_COUNT_VIX_EVENT_CHAIN(@parID_RUN,@parTIME_POINT_EXIT_FROM_STATIC_CHAIN,@parID_EVENT_FIN)", myConnection);
            myCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            myCommand.Parameters["@parID_RUN"].Value = ID_RUN;

            myCommand.Parameters.Add(new SqlParameter("@parTIME_POINT_EXIT_FROM_STATIC_CHAIN", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parTIME_POINT_EXIT_FROM_STATIC_CHAIN"].Value = pTIME_POINT_EXIT_FROM_STATIC_CHAIN;

            myCommand.Parameters.Add(new SqlParameter("@parID_EVENT_FIN", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_EVENT_FIN"].Value = pID_EVENT_FIN;

            try
            {
                myConnection.Open();

                object tmpSpan = myCommand.ExecuteScalar();
                if (tmpSpan != DBNull.Value)
                {
                    COUNT_VIX = (int)tmpSpan;
                }

            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("F_GET_COUNT_VIX_EVENT_CHAIN error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
                myConnection.Dispose();
            }

            // Return the result. 
            return COUNT_VIX;
        }


        /// <summary>
        /// Returns the string from dbo.F_TAKE_PAY_ROLE for a post ID, or "0" when the function
        /// yields NULL. The cast needs a character result type; any other type throws
        /// InvalidCastException.
        /// </summary>
        public static string GET_PAY_ROLE(string pConnectionString, Int64 pID_POST)
        {
            string r_PAY_ROLE = "0";

            //Устанавливаем соединение с базой данных
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("SELECT dbo.F_TAKE_PAY_ROLE(@parID_POST)", myConnection);

            myCommand.Parameters.Add(new SqlParameter("@parID_POST", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_POST"].Value = pID_POST;

            try
            {
                myConnection.Open();

                object tmpSpan = myCommand.ExecuteScalar();
                if (tmpSpan != DBNull.Value)
                {
                    r_PAY_ROLE = (string)tmpSpan;
                }

            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("F_GET_COUNT_VIX_EVENT_CHAIN error. " + ex.Message);
            }
            finally
            {
                myConnection.Close();
                myConnection.Dispose();
            }

            // Return the result. 
            return r_PAY_ROLE;
        }

        //------------------------------------------------------------------------------
        public static long GET_ID_START_PROC_FOR_START_EVENT(string connectionString, long pID_START_EVENT)
        {
            // Runs the stored procedure and returns its bigint output parameter @parID_PROC for
            // the given start event.
            Int64 pID_START_PROC = 0;
            SqlConnection connection = new SqlConnection(connectionString);

            SqlCommand Cmd = new SqlCommand("valtavanSP_GET_ID_START_PROC_FOR_START_EVENT", connection);
            Cmd.CommandType = System.Data.CommandType.StoredProcedure;

            //************************
            //параметры хран. процедуры
            //Входные
            Cmd.Parameters.Add(new SqlParameter("@parID_START_EVENT", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_START_EVENT"].Value = pID_START_EVENT;
            //выходной
            Cmd.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            // Marking the parameter as Output lets ExecuteNonQuery fill its Value, which stays
            // readable on the command after the connection is closed.
            Cmd.Parameters["@parID_PROC"].Direction = ParameterDirection.Output;

            try
            {
                connection.Open();

                Cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_ID_START_PROC_FOR_START_EVENT error. " + ex.Message);
            }
            finally
            {
                connection.Close();
            }

            //Получаем выходной параметр = начальный процесс - источник события
            pID_START_PROC = (Int64)Cmd.Parameters["@parID_PROC"].Value;

            return pID_START_PROC;
        }


        //------------------------------------------------------------------------------
        public static long GET_ID_FIN_PROC_FOR_FIN_EVENT(string connectionString, long pID_FIN_EVENT)
        {
            // Same pattern as GET_ID_START_PROC_FOR_START_EVENT, but for a finish event: the
            // procedure's bigint output @parID_PROC is returned.
            Int64 pID_START_PROC = 0;
            SqlConnection connection = new SqlConnection(connectionString);

            SqlCommand Cmd = new SqlCommand("valtavanSP_GET_ID_FIN_PROC_FOR_FIN_EVENT", connection);
            Cmd.CommandType = System.Data.CommandType.StoredProcedure;

            //************************
            //параметры хран. процедуры
            //Входные
            Cmd.Parameters.Add(new SqlParameter("@parID_FIN_EVENT", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_FIN_EVENT"].Value = pID_FIN_EVENT;
            //выходной
            Cmd.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_PROC"].Direction = ParameterDirection.Output;

            try
            {
                connection.Open();

                Cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_ID_FIN_PROC_FOR_FIN_EVENT error. " + ex.Message);
            }
            finally
            {
                connection.Close();
            }

            //Получаем выходной параметр = конечный процесс события
            pID_START_PROC = (Int64)Cmd.Parameters["@parID_PROC"].Value;

            return pID_START_PROC;
        }


        /// <summary>
        /// Reads the heading row from GSP_GET_FOR_CRITICAL_POINT_DATA_HEADING and returns its five
        /// columns joined with '@', with "-" for each NULL. Example: ("A", 2, 150, 300, 77) gives
        /// "A@2@150@300@77". An empty result set returns "".
        /// </summary>
        public static string GET_FOR_CRITICAL_POINT_DATA_HEADING(string pConnectionString, string pID_RUN)
        {
            string rFor_critical_point_data_heading = "";
            int pNPP = 0;

            string par_inicializator = "";
            string pNUM_ITERAZIJA = "";
            string pTIME_VIHOD_FIRST_TOKEN = "";
            string pTIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN = "";
            string pID_AUX_FOR_MAX_TAIL = "";


            pNPP = 1;

            try
            {


                SqlConnection connection = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("GSP_GET_FOR_CRITICAL_POINT_DATA_HEADING", connection);
                cmd.CommandType = CommandType.StoredProcedure;

                pNPP = 1;

                cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
                cmd.Parameters["@parID_RUN"].Value = pID_RUN;


                using (connection)
                {
                    connection.Open();
                    SqlDataReader reader = cmd.ExecuteReader();



                    // Every row overwrites the result, so when the procedure returns several rows
                    // only the last one is kept.
                    while (reader.Read())
                    {


                        if (reader.IsDBNull(0)) { par_inicializator = "-"; } else { par_inicializator = reader.GetString(0); }
                        if (reader.IsDBNull(1)) { pNUM_ITERAZIJA = "-"; } else { pNUM_ITERAZIJA = System.Convert.ToString(reader.GetInt32(1)); }
                        if (reader.IsDBNull(2)) { pTIME_VIHOD_FIRST_TOKEN = "-"; } else { pTIME_VIHOD_FIRST_TOKEN = System.Convert.ToString(reader.GetInt32(2)); }
                        if (reader.IsDBNull(3)) { pTIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN = "-"; } else { pTIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN = System.Convert.ToString(reader.GetInt32(3)); }
                        // Column 4 is read as bigint; the other numeric columns 1 to 3 are read as
                        // int and column 0 as string.
                        if (reader.IsDBNull(4)) { pID_AUX_FOR_MAX_TAIL = "-"; } else { pID_AUX_FOR_MAX_TAIL = System.Convert.ToString(reader.GetInt64(4)); }

                        rFor_critical_point_data_heading = par_inicializator + "@" + pNUM_ITERAZIJA + "@" + pTIME_VIHOD_FIRST_TOKEN + "@" + pTIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN + "@" + pID_AUX_FOR_MAX_TAIL;


                    }

                    reader.Close();



                    return rFor_critical_point_data_heading;

                }

            }
            catch (SqlException err)
            {
                String strpNPP = Convert.ToString(pNPP);
                // Only SqlException is rewrapped; a column of an unexpected type throws
                // InvalidCastException unchanged.
                throw new System.ApplicationException("GSP_GET_LIST_QUEUE_SIZE_TO_ROLE_CHAIN: " + strpNPP + " error.>>" + err.Message);
            }


        }


        //-----------------
        public static string GET_FOR_CRITICAL_POINT_LIST_TAIL_TOKEN_(string pConnectionString, string par_id_aux)
        {

            // Loads the XML in column 0 of the first row of
            // GSP_GET_FOR_CRITICAL_POINT_LIST_TAIL_TOKEN and returns it as text. par_id_aux must
            // parse as a long; a bad value throws FormatException here, before the try block.
            int pNPP = 1;

            XElement LIST_TOKEN = null;
            string res_list_for_critical_point = "";
            Int64 pID_AUX_MAX_TAIL = System.Convert.ToInt64(par_id_aux);


            pNPP = 2;

            try
            {
                SqlConnection connection = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("GSP_GET_FOR_CRITICAL_POINT_LIST_TAIL_TOKEN", connection);
                cmd.CommandType = CommandType.StoredProcedure;



                cmd.Parameters.Add(new SqlParameter("@parID_AUX_FOR_MAX_TAIL", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_AUX_FOR_MAX_TAIL"].Value = pID_AUX_MAX_TAIL;

                using (connection)
                {
                    connection.Open();
                    // CommandBehavior.SingleRow asks for one row, so the loop below loads at most
                    // the XML of the first row.
                    SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow);


                    pNPP = 4;

                    while (reader.Read())
                    {
                        SqlXml xmlData = reader.GetSqlXml(0);
                        XmlReader xr = xmlData.CreateReader(); ;

                        // XElement.Load needs a single root element; the loaded element is what
                        // gets serialised back to text below.
                        LIST_TOKEN = XElement.Load(xr);


                    }


                    pNPP = 5;

                    reader.Close();
                }


                // When the procedure returns no row, LIST_TOKEN is still null and ToString throws
                // NullReferenceException. The catch-all below turns that, and any other failure
                // inside the try, into an empty string result.
                res_list_for_critical_point = LIST_TOKEN.ToString();

            }
            catch (Exception) { };

            return res_list_for_critical_point;

        }


        /// <summary>
        /// Deserialises the text from GET_FOR_CRITICAL_POINT_LIST_TAIL_TOKEN_ into a
        /// List&lt;Event_from_queue&gt; and returns one '$'-terminated record per element:
        /// "token@time_event@NameEvent@procedureName@priority_proc$".
        /// </summary>
        public static string GET_LIST_TOKEN_FOR_CRITICAL_POINT_OLD(string pConnectionString, string pID_RUN)
        {
            int pNPP = 0;
            string res_list_for_critical_point = "";

            try
            {

                 string par_id_aux = GET_FOR_CRITICAL_POINT_LIST_TAIL_TOKEN_(pConnectionString, pID_RUN);


                // XmlSerializer requires the XML root to match the list type. An empty string from
                // the helper makes Deserialize throw, and the catch below wraps that in
                // ApplicationException.
                var serializer = new XmlSerializer(typeof(List<Event_from_queue>));

                List<Event_from_queue> ListTailTokenVandA = null;

                using (System.IO.TextReader reader = new System.IO.StringReader(par_id_aux))
                {
                    ListTailTokenVandA = (List<Event_from_queue>)serializer.Deserialize(reader);
                }

                foreach (Event_from_queue evVandA in ListTailTokenVandA)
                {
                    string NamePuncVandA = evVandA.NameEvent;
                    string TokenResultCurVandA = Convert.ToString(evVandA.token);

                    // The first field of each record is the token value, the same value as
                    // TokenResultCurVandA.
                    string pVremya_in_stateVandA = Convert.ToString(evVandA.token);
                    string timeEvCurVandA = Convert.ToString(evVandA.time_event);
                    
                    string proc_iVandA = evVandA.NameEvent;

                    // Each element costs one more database call, which resolves the process ID to
                    // a procedure name.
                    string OmodCurVandA = Cl_CommonFunc.GetNameCurrentProcedure(pConnectionString, evVandA.Id_Proc);

                    string proc_priorityVandA = Convert.ToString(evVandA.priority_proc);

                    // Example: token 5, time 120, event "E1", procedure "ProcA", priority 2 gives
                    // "5@120@E1@ProcA@2$"; records are appended in list order.
                    res_list_for_critical_point = res_list_for_critical_point + pVremya_in_stateVandA + "@" +
                        timeEvCurVandA + "@" + proc_iVandA + "@" + OmodCurVandA + "@" + proc_priorityVandA + "$";

                }


            }
            catch (Exception err)
            {
                String strpNPP = Convert.ToString(pNPP);
                throw new System.ApplicationException("GET_LIST_TOKEN_FOR_CRITICAL_POINT error. " + err.Message);
            };

            return res_list_for_critical_point;

        }

        /// <summary>
        /// Walks each Event_from_queue_serialized element of the XML fetched by par_id_aux,
        /// replaces its time_event with the queue time from GET_FOR_CRITICAL_POINT_TIME_IN_QUEUE,
        /// and returns '$'-terminated records
        /// "token@queueTime@NameEvent@procedureName@priority_proc$". Any failure is wrapped in
        /// ApplicationException.
        /// </summary>
        public static string GET_LIST_TOKEN_FOR_CRITICAL_POINT(string pConnectionString, string pID_RUN, string par_id_aux)
        {
            int pNPP = 0;
            string res_list_for_critical_point = "";

            string pToken_critical = "";
            string pTIME_EVENT_critical = "";
            string pID_PROC_critical = "";
            string pNAME_EVENT_critical = "";
            string proc_priorityVandA = "";
            string OmodCurVandA = "";

            try
            {

                string par_id_aux_new = GET_FOR_CRITICAL_POINT_LIST_TAIL_TOKEN_(pConnectionString, par_id_aux);


                // An empty string from the helper, meaning no XML or a failure there, makes
                // XElement.Parse throw XmlException, which is wrapped by the catch below.
                XElement sourceDto = XElement.Parse(par_id_aux_new);

                var xEnumPreschot = from elRow in sourceDto.Descendants("Event_from_queue_serialized") select elRow;

                pNPP = 5;

                foreach (var items in xEnumPreschot)
                {
                    var xEnum = from elvib in items.Elements() select elvib;

                    // Child elements are matched by name, and unknown names are ignored. The
                    // variables live outside the loop, so a record that lacks an element reuses
                    // the previous record's value; for the first record the value is "", and the
                    // conversions below then throw.
                    foreach (var item in xEnum)
                    {
                        string rezElemXML = item.Name.ToString();
                        string pRezNameElemXML = item.Value.ToString();
                        switch (rezElemXML)
                        {
                            case "token":
                                pToken_critical = pRezNameElemXML;
                                    break;
                            case "Id_Proc":
                                // Id_Proc is used twice: it is resolved to a procedure name for
                                // the output, and its raw text is kept for the queue-time lookup
                                // below.
                                pID_PROC_critical = Cl_CommonFunc.GetNameCurrentProcedure(pConnectionString, System.Convert.ToInt64(pRezNameElemXML));
                                proc_priorityVandA = pRezNameElemXML;
                                break;
                            case "time_event":
                                pTIME_EVENT_critical = pRezNameElemXML;
                                break;
                            case "NameEvent":
                                pNAME_EVENT_critical = pRezNameElemXML;
                                break;
                            case "priority_proc":
                                // The priority_proc text becomes the fifth output field.
                                OmodCurVandA = pRezNameElemXML;
                                break;
                        }



                    }

                    long ID_PROC_CR = System.Convert.ToInt64(proc_priorityVandA);

                    // The token text must parse as an int because it is sent as @parH_KOD.
                    int ID_H_KOD_CR = System.Convert.ToInt32(pToken_critical);

                    int TIME_IN_QUEUE_critical = GET_FOR_CRITICAL_POINT_TIME_IN_QUEUE(pConnectionString, pID_RUN, ID_PROC_CR, ID_H_KOD_CR);

                    // The XML time_event is discarded; the field now holds the queue time.
                    // Example: token 3, Id_Proc 12, NameEvent "E", priority 1 and queue time 40
                    // give "3@40@E@<name of 12>@1$".
                    pTIME_EVENT_critical = Convert.ToString(TIME_IN_QUEUE_critical);





                    res_list_for_critical_point = res_list_for_critical_point + pToken_critical + "@" +
                            pTIME_EVENT_critical + "@" + pNAME_EVENT_critical + "@" + pID_PROC_critical + "@" + OmodCurVandA + "$";


                }


            }

            
            catch (Exception err)
            {
                String strpNPP = Convert.ToString(pNPP);
                throw new System.ApplicationException("GET_LIST_TOKEN_FOR_CRITICAL_POINT error. " + err.Message);
            };

            return res_list_for_critical_point;

        }

        public static int GET_FOR_CRITICAL_POINT_TIME_IN_QUEUE(string connectionString, string pID_RUN, Int64 pID_PROC, Int32 pH_KOD)
        {
            int pTIME_IN_QUEUE = 0;

            SqlConnection connection = new SqlConnection(connectionString);

            SqlCommand cmd = new SqlCommand("GSP_GET_FOR_CRITICAL_POINT_TIME_IN_QUEUE", connection);
            cmd.CommandType = System.Data.CommandType.StoredProcedure;

            //************************
            //параметры хран. процедуры
            //Входные
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = pID_RUN;


            cmd.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_PROC"].Value = pID_PROC;

            cmd.Parameters.Add(new SqlParameter("@parH_KOD", SqlDbType.Int, 4));
            cmd.Parameters["@parH_KOD"].Value = pH_KOD;


            //выходной
            cmd.Parameters.Add(new SqlParameter("@parTIME_IN_QUEUE", SqlDbType.Int, 4));
            // The output value is filled by ExecuteNonQuery and read after the connection is
            // closed in finally.
            cmd.Parameters["@parTIME_IN_QUEUE"].Direction = ParameterDirection.Output;

            try
            {
                connection.Open();

                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_ID_FIN_PROC_FOR_FIN_EVENT error. " + ex.Message);
            }
            finally
            {
                connection.Close();
            }

            //Получаем выходной параметр = время в очереди
            pTIME_IN_QUEUE = (int)cmd.Parameters["@parTIME_IN_QUEUE"].Value;

            return pTIME_IN_QUEUE;
        }

    }
}

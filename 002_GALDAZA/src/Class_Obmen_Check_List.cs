/*
 * Wraps SQL Server stored procedures for check-list event registration and user state, and exposes
 * them as static methods with no shared fields. Each method opens its own connection from the
 * connection string it is given. The event commands (rewrite, priority rewrite, pause, resume)
 * share one pattern. Each reads a registration record by ID_AUX and inserts a new row with a state
 * code through INSERT_TREG_EVENT. When that insert returns 0, the command marks the old row
 * through UPDATA_TREG_EVENT and sets the user's flags through UPDATE_USER_STATE_FOR_CHECKLIST. The
 * read methods return name/id lists for combo boxes or strings built with '$' between entries and
 * ':', '#' or '=' between fields, and every SqlException is rethrown as an ApplicationException
 * carrying only its message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace GaldaZa
{
    public class Obmen_Check_List
    {
        /// <summary>
        /// ТРЕГИСТРАЦИЯ СОБЫТИЙ В ХИСТОРИИ
        /// </summary>
        public static int INSERT_TREG_EVENT(string pConnectionString,
                                                long pID_ROLE,
                                                    long pID_USER,
                                                        long pID_EVENT,
                                                            string pTOKEN,
                                                                int pSOST_EVENT,
                                                                    long pID_EVENT_OUT,
                                                                        int pPRIZ_TABLE,
                                                                            int pMOTIVE)
        {
            // Sends one registration row to the stored procedure and returns its RETURN_COD
            // output. The event commands below treat 0 as the go-ahead for their follow-up steps.
            // The nine arguments map one to one onto @par parameters, so adding a column means a
            // new parameter here plus a matching argument at all five callers in this class.
            int return_cod = 0;

            // The connection is created outside the try so that the finally block can close it
            // whether or not Open or ExecuteNonQuery succeeded; closing a connection that never
            // opened has no effect.
            SqlConnection cnn = new SqlConnection(pConnectionString);
            SqlCommand mySqlCommand = new SqlCommand("valtavanSP_INSERT_TREG_EVENT", cnn);
            mySqlCommand.CommandType = CommandType.StoredProcedure;

            mySqlCommand.Parameters.Add(new SqlParameter("@parID_ROLE", SqlDbType.BigInt, 8));
            mySqlCommand.Parameters["@parID_ROLE"].Value = pID_ROLE;

            mySqlCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            mySqlCommand.Parameters["@parID_USER"].Value = pID_USER;

            mySqlCommand.Parameters.Add(new SqlParameter("@parID_EVENT", SqlDbType.BigInt, 8));
            mySqlCommand.Parameters["@parID_EVENT"].Value = pID_EVENT;

            // The parameter is declared VarChar with size 10, so SqlClient sends at most the first
            // 10 characters of pTOKEN.
            mySqlCommand.Parameters.Add(new SqlParameter("@parTOKEN", SqlDbType.VarChar, 10));
            mySqlCommand.Parameters["@parTOKEN"].Value = pTOKEN;

            mySqlCommand.Parameters.Add(new SqlParameter("@parSOST_EVENT", SqlDbType.Int, 4));
            mySqlCommand.Parameters["@parSOST_EVENT"].Value = pSOST_EVENT;

            // Every caller in this class passes 0 here.
            mySqlCommand.Parameters.Add(new SqlParameter("@parID_EVENT_OUT", SqlDbType.BigInt, 8));
            mySqlCommand.Parameters["@parID_EVENT_OUT"].Value = pID_EVENT_OUT;

            mySqlCommand.Parameters.Add(new SqlParameter("@parPRIZ_TABLE", SqlDbType.Int, 4));
            mySqlCommand.Parameters["@parPRIZ_TABLE"].Value = pPRIZ_TABLE;

            mySqlCommand.Parameters.Add(new SqlParameter("@parMOTIVE", SqlDbType.Int, 4));
            mySqlCommand.Parameters["@parMOTIVE"].Value = pMOTIVE;

            // Output-only Int parameter. After execution its value is cast straight to int, so the
            // procedure has to assign it: a DBNull would make that cast throw
            // InvalidCastException, which the SqlException handler does not wrap.
            mySqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, ((System.Byte)(0)), ((System.Byte)(0)), "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                cnn.Open();
                mySqlCommand.ExecuteNonQuery();
            }

            catch (SqlException sqlexc)
            {
                // Only the message text survives; the ApplicationException has no inner exception,
                // so callers lose the SQL error number and class.
                throw new ApplicationException("INSERT_TREG_EVENT error. " + sqlexc.Message);
            }

            finally
            {
                cnn.Close();
            }

            // Output values are filled in once ExecuteNonQuery returns, so they can be read after
            // the connection is closed. This line is reached only when no exception escaped.
            return_cod = (int)mySqlCommand.Parameters["@parRETURN_COD"].Value;
            return return_cod;
        }


        /// <summary>
        /// ПЕРЕПИСКА СОБЫТИЯ
        /// </summary>
        public static int REWRITE_TREG_EVENT(string pConnectionString,
                                                 long pID_AUX,
                                                    long pID_USER)
        {
            // Rewrites the event held by registration row pID_AUX. It reads that row and inserts a
            // copy with state 2, PRIZ_TABLE 2 and the record's motive. If the insert returns 0, it
            // calls UPDATA_TREG_EVENT on the old row and sets the user to active 1, freedom 0,
            // motive 0. The result is the UPDATA_TREG_EVENT code when the insert returned 0,
            // otherwise the insert's own code.
            int restitle = 0;
            // Step marker copied into the error text. It is set to 1 before any database work and
            // never changed afterwards, so an SqlException from this method reports step 1; the
            // other methods use the same marker.
            int point = 0;

            long id_role = 0;
            // Starts as pID_USER but is overwritten by column 1 of the record; the check after the
            // read restores pID_USER when the stored user is 0.
            long id_user = pID_USER;
            long id_event = 0;
            string token = "0";
            int motive = 0;

            try
            {
                point = 1;

                // The reading methods dispose the connection with using instead of try/finally.
                // Disposing closes the connection even when a Get call throws mid-read.
                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_GET_RECORD_EVENT_FOR_CHECKLIST", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
                mySqlCommand.Parameters["@parID_AUX"].Value = pID_AUX;
                
                using (cnn)
                {
                    cnn.Open();
                    SqlDataReader rd;
                    rd = mySqlCommand.ExecuteReader();
                    // The result of Read is not tested. When no row matches pID_AUX, the first
                    // GetInt64 throws InvalidOperationException, and a NULL column throws as well;
                    // neither is an SqlException, so both leave the method without the wrapping
                    // below.
                    rd.Read();
                    // Columns are read by position: 0 role, 1 user, 3 event, 4 token and 9 motive.
                    // GetInt64 needs bigint and GetInt32 needs int, so changing the procedure's
                    // column order or types breaks this read and the identical reads in
                    // PRIOR_WRITE_TREG_EVENT, WRITE_STOP_TREG_EVENT and WRITE_GO_TREG_EVENT.
                    id_role = rd.GetInt64(0);
                    id_user = rd.GetInt64(1);
                    rd.GetInt64(2);
                    id_event = rd.GetInt64(3);
                    token = rd.GetString(4);
                    rd.GetInt32(5);
                    rd.GetInt32(6);
                    rd.GetInt64(7);
                    rd.GetInt32(8);
                    motive = rd.GetInt32(9);
                    rd.Close();
                }
   
                int sost_event = 2; // [2]-переписка события
                int priz_table = 2; // [2]-право пользователя

                // Takes the caller's user when the record holds user 0. NEW_WRITE_TREG_EVENT
                // always inserts user 0, so the first rewrite of a freshly started process lands
                // here.
                if (id_user == 0)
                {
                    id_user = pID_USER;
                }
                
                // The new row keeps the old row's role, event, token and motive; only the state,
                // PRIZ_TABLE and possibly the user differ.
                restitle = INSERT_TREG_EVENT(pConnectionString, id_role, id_user, id_event, token, sost_event, 0, priz_table, motive); // переписка команды

                // Only a 0 code lets the old row and the user state change; any other code is
                // returned as is. No transaction spans the three calls and each opens its own
                // connection, so if a later call throws, the rows already written stay in place.
                if (restitle == 0)
                {
                    int PRIZ_TABLE = 0; // 0-актуальный(последний) регистр

                    // The old row is addressed by pID_AUX and given PRIZ_TABLE 0. restitle is
                    // replaced by this call's code, which becomes the method's result.
                    restitle = UPDATA_TREG_EVENT(pConnectionString, pID_AUX, PRIZ_TABLE); // переводим в история

                    int mARK_ACTIVE = 1; // право на переписку
                    int mARK_FREEDOM = 0;
                    int mOTIVE = 0;

                    // The flags are set for pID_USER, the caller's user, not for id_user from the
                    // record. The return code is discarded, so it cannot change the method's
                    // result.
                    UPDATE_USER_STATE_FOR_CHECKLIST(pConnectionString, pID_USER, mARK_ACTIVE, mARK_FREEDOM, mOTIVE);
                }

                return restitle;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("REWRITE_TREG_EVENT: " + s_point + " error.>>" + sqlexc.Message);
            }
        }


        /// ПРИОРИТЕТНАЯ ПЕРЕПИСКА СОБЫТИЯ
        public static int PRIOR_WRITE_TREG_EVENT(string pConnectionString,
                                                 long PRE_ID_AUX)
        {
            // Priority rewrite of row PRE_ID_AUX. It follows the same read, insert and conditional
            // update sequence as REWRITE_TREG_EVENT, but with state 5, PRIZ_TABLE 0 and motive 0.
            // It frees the user stored in the record (active 0, freedom 1) instead of activating
            // the caller.
            int restitle = 0;
            int point = 0;

            long id_role = 0;
            long id_user = 0;
            long id_event = 0;
            string token = "0";
            int sost = 0;
            int motive = 0;

            try
            {
                point = 1;

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_GET_RECORD_EVENT_FOR_CHECKLIST", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
                mySqlCommand.Parameters["@parID_AUX"].Value = PRE_ID_AUX;
                
                using (cnn)
                {
                    cnn.Open();
                    SqlDataReader rd;
                    rd = mySqlCommand.ExecuteReader();
                    rd.Read();
                    id_role = rd.GetInt64(0);
                    // There is no fallback to another user here, since the method takes no user of
                    // its own. A record holding user 0 leads to both the insert and the state
                    // update using user 0.
                    id_user = rd.GetInt64(1);
                    rd.GetInt64(2);
                    id_event = rd.GetInt64(3);
                    token = rd.GetString(4);
                    rd.GetInt32(5);
                    rd.GetInt32(6);
                    rd.GetInt64(7);
                    rd.GetInt32(8);
                    sost = rd.GetInt32(9); 
                    rd.Close();
                }
   
                int sost_event = 5; // [5]-ПЕРЕПИСКА события(не в очереди)
                int priz_table = 0; // 2-история(ушедший), 0-актуальный(последний) регистр
                // Motive is forced to 0 whatever the record held, so a priority rewrite never
                // carries a pause reason forward.
                motive = 0;

                restitle = INSERT_TREG_EVENT(pConnectionString, id_role, id_user, id_event, token, sost_event, 0, priz_table, motive); // переписка команды

                if (restitle == 0)
                {
                    int PRIZ_TABLE = 0; // 0-актуальный(последний) регистр

                    restitle = UPDATA_TREG_EVENT(pConnectionString, PRE_ID_AUX, PRIZ_TABLE); // переводим в история

                    int mARK_ACTIVE = 0; // право на переписку УБРАЛИ
                    int mARK_FREEDOM = 1;
                    int mOTIVE = 0;
                    // Uses id_user read from the record, so the user freed is the one who held the
                    // event.
                    UPDATE_USER_STATE_FOR_CHECKLIST(pConnectionString, id_user, mARK_ACTIVE, mARK_FREEDOM, mOTIVE);
                }

                return restitle;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("PRIOR_WRITE_TREG_EVENT: " + s_point + " error.>>" + sqlexc.Message);
            }
        }


        


           /// <summary>
        /// НАЧАЛЬНАЯ ТРЕГИСТРАЦИЯ СОБЫТИЯ ДЛЯ ПРОЦЕССА - ПУСК ПРОЦЕССА
        /// </summary>
        public static int NEW_WRITE_TREG_EVENT(string pConnectionString,
                                                string pID_VIB_POST,
                                                    string ID_VIB_BP,
                                                        string ID_VIB_EVENT,
                                                            string TOKEN)
        {
            // Registers the first event of a process from string identifiers. It inserts a row
            // with state 1, PRIZ_TABLE 1, user 0 and motive 0, but only when ID_VIB_BP parses to a
            // value above 0. Otherwise nothing is written and 0 is returned, the same value the
            // event commands treat as go-ahead, so a caller cannot tell a skip from an insert that
            // returned 0.
            int restitle = 0;
            int point = 0;

            long id_role = 0;
            long id_user = 0;
            long id_event = 0;
            int sost_event = 0;
            int priz_table = 0;
            int motive = 0;


            try
            {
                point = 1;

                priz_table = 1; // [1] право команды
                sost_event = 1; // [1] ЗАПУСК первого СОБЫТИЯ ПРОЦЕССА

                // Convert.ToInt64 returns 0 for a null string, throws FormatException on
                // non-numeric text and throws OverflowException outside the long range. None of
                // these is an SqlException, so they escape without wrapping.
                id_role = System.Convert.ToInt64(pID_VIB_POST);
                // User stays 0 in the new row; REWRITE_TREG_EVENT later substitutes its caller's
                // user for this 0.
                id_user = 0;
                id_event = Convert.ToInt64(ID_VIB_EVENT);

                // The parsed value is only tested, never sent. Example: ID_VIB_BP "0" or "-3"
                // skips the insert, while "17" inserts.
                long nachalBP = Convert.ToInt64(ID_VIB_BP); // для запуска БП, если с листа

                if (nachalBP > 0)
                {
                    restitle = INSERT_TREG_EVENT(pConnectionString, id_role, id_user, id_event, TOKEN, sost_event, 0, priz_table, motive);
                }

                return restitle;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("NEW_WRITE_TREG_EVENT: " + s_point + " error.>>" + sqlexc.Message);
            }
        }



        /// <summary>
        /// ОБНОВЛЕНИЕ  ПРИЗНИКА АКТУАЛЬНОСТИ В ТАБЛИЦЕ РЕГИСТРАЦИИ
        /// </summary>
        public static int UPDATA_TREG_EVENT(string pConnectionString,
                                                long pID_AUX,
                                                    int pPRIZ_TABLE)
        {
            // Sets PRIZ_TABLE on existing row pID_AUX and returns the procedure's RETURN_COD. It
            // uses the same connection, output and error handling as INSERT_TREG_EVENT, and every
            // caller in this class passes PRIZ_TABLE 0.
            int return_cod = 0;

            SqlConnection cnn = new SqlConnection(pConnectionString);
            SqlCommand mySqlCommand = new SqlCommand("valtavanSP_UPDATA_TREG_EVENT", cnn);
            mySqlCommand.CommandType = CommandType.StoredProcedure;

            mySqlCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
            mySqlCommand.Parameters["@parID_AUX"].Value = pID_AUX;

            mySqlCommand.Parameters.Add(new SqlParameter("@parPRIZ_TABLE", SqlDbType.Int, 4));
            mySqlCommand.Parameters["@parPRIZ_TABLE"].Value = pPRIZ_TABLE;

            mySqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, ((System.Byte)(0)), ((System.Byte)(0)), "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                cnn.Open();
                mySqlCommand.ExecuteNonQuery();
            }

            catch (SqlException sqlexc)
            {
                throw new ApplicationException("UPDATA_TREG_EVENT error. " + sqlexc.Message);
            }

            finally
            {
                cnn.Close();
            }

            return_cod = (int)mySqlCommand.Parameters["@parRETURN_COD"].Value;
            return return_cod;
        }



        /// <summary>
        /// ПОЛУЧЕНИЕ ID(БП) ДЛЯ СОБЫТИЯ, УКАЗАТЕЛЬ НА ID_AUX
        /// </summary>
        public static long VIB_ID_PROC(string pConnectionString,
                                         long pID_AUX)
        {
            // Returns column 0 of the first row as a long. A missing row or a NULL value throws
            // from GetInt64 instead of leaving id_proc at 0, so 0 comes back only if the procedure
            // itself returns 0.
            int point = 0;

            long id_proc = 0;

            try
            {
                point = 1;

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_VIB_ID_PROC_FOR_CHECKLIST", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
                mySqlCommand.Parameters["@parID_AUX"].Value = pID_AUX;
                
                using (cnn)
                {
                    cnn.Open();
                    SqlDataReader rd;
                    rd = mySqlCommand.ExecuteReader();
                    rd.Read();
                    id_proc = rd.GetInt64(0);

                    rd.Close();
                }


                return id_proc;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("VIB_ID_PROC: " + s_point + " error.>>" + sqlexc.Message);
            }
        }



        /// <summary>
        /// ПОЛУЧЕНИЕ СОСТОЯНИЯ ДЛЯ СОБЫТИЯ, УКАЗАТЕЛЬ НА ID_AUX
        /// </summary>
        public static string VIB_SOST(string pConnectionString,
                                         long pID_AUX)
        {
            // Packs the first row into three '#'-separated fields: the formatted date, MARK_ACTIVE
            // and MARK_FREEDOM. For active 1 and freedom 0 the result is "<date text>#1#0".
            int point = 0;

            string vSOST = "";
            try
            {
                point = 1;

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_VIB_SOST_FOR_CHECKLIST", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
                mySqlCommand.Parameters["@parID_AUX"].Value = pID_AUX;
                
                using (cnn)
                {
                    cnn.Open();
                    SqlDataReader rd;
                    rd = mySqlCommand.ExecuteReader();
                    rd.Read();

                    DateTime vDATE = rd.GetDateTime(0);
                    // This pattern uses the current thread culture, so the full month name (MMMM)
                    // follows the user's language. The '|' is copied as literal text, so consumers
                    // must split on '#' rather than '|'.
                    string tDATE = vDATE.ToString("dd MMMM yyyy | HH:mm");

                    int mARK_ACTIVE = rd.GetInt32(1); // право на переписку
                    int mARK_FREEDOM = rd.GetInt32(2); // призн свободен

                    vSOST = tDATE + "#" + Convert.ToString(mARK_ACTIVE) + "#" + Convert.ToString(mARK_FREEDOM);

                    rd.Close();
                }

                return vSOST;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("VIB_SOST: " + s_point + " error.>>" + sqlexc.Message);
            }
        }

        /// <summary>
        /// ПОЛУЧЕНИЕ ТОКЕНА, УКАЗАТЕЛЬ НА ID_AUX
        /// </summary>
        public static string VIB_TOKEN(string pConnectionString,
                                         long pID_AUX)
        {
            // Returns column 0 of the first row as text. The "0" initial value is only a starting
            // point: a missing row throws rather than returning it.
            int point = 0;

            string vTOKEN = "0";
            try
            {
                point = 1;

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_VIB_TOKEN_FOR_CHECKLIST", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
                mySqlCommand.Parameters["@parID_AUX"].Value = pID_AUX;
                
                using (cnn)
                {
                    cnn.Open();
                    SqlDataReader rd;
                    rd = mySqlCommand.ExecuteReader();
                    rd.Read();

                    vTOKEN = rd.GetString(0);

                    rd.Close();
                }

                return vTOKEN;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("VIB_TOKEN: " + s_point + " error.>>" + sqlexc.Message);
            }
        }


        /// ПОЛУЧЕНИЕ СПИСКА ВХОДНЫХ СОБЫТИЙ ДЛЯ КОНКРЕТНОГО ПРОЦЕССА
        public static string StringListInputEventReg(string pConnectionString,
                                                          string pIdProc)
        {
            // Lists the input events of process pIdProc as name:id pairs joined by '$'. Example:
            // rows ("A", 7) and (NULL, NULL) build "A:7$-:0$", which the final trim turns into
            // "A:7$-:0". A process with no rows yields an empty string.
            int point = 0;
            string stringList = "";

            // Parsed before the try, so bad text throws FormatException or OverflowException
            // directly, while null text becomes process 0.
            long idProc = System.Convert.ToInt64(pIdProc);


            try
            {
                point = 1;

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_LIST_INPUT_EVENT_FOR_CHECKLIST", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                mySqlCommand.Parameters["@parID_BP"].Value = idProc;

                using (cnn)
                {
                    string valueEvtName;
                    string valueVidEvtId;

                    cnn.Open();
                    SqlDataReader rd;


                    rd = mySqlCommand.ExecuteReader();

                    while (rd.Read())
                    {
                        valueEvtName = "";
                        valueVidEvtId = "";

                        // NULL name becomes "-" and NULL id becomes "0", so every entry always has
                        // both parts.
                        if (rd.IsDBNull(0) == true)
                        {
                            valueEvtName = "-";
                        }

                        else
                        {
                            valueEvtName = rd.GetString(0);
                        }

                        if (rd.IsDBNull(1) == true)
                        {
                            valueVidEvtId = "0";
                        }

                        else
                        {
                            valueVidEvtId = System.Convert.ToString(rd.GetInt64(1));
                        }

                        // Neither part is escaped, so a name containing ':' or '$' splits
                        // differently for a consumer that separates on those characters.
                        stringList = stringList + valueEvtName + ":" + valueVidEvtId + "$";
                    }

                    rd.Close();
                }


                // TrimEnd strips every trailing '$', including any that end the last event name,
                // not just the final separator.
                stringList = stringList.TrimEnd('$');
                return stringList;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("valtavanSP_LIST_INPUT_EVENT_FOR_CHECKLIST: " + s_point + " error.>>" + sqlexc.Message);
            }
        }


        /// ПОЛУЧЕНИЕ СПИСКА ВЫХОДНЫХ + ВХОДНЫХ СОБЫТИЙ ДЛЯ КОНКРЕТНОГО ПРОЦЕССА
        public static string StringListOutputEventReg(string pConnectionString,
                                                          string pIdProc)
        {
            // Reads the output-event rows of process pIdProc and takes each row's column 1 name,
            // or "-" when NULL. Each name is expanded through StringList_Output_Input_Event, and
            // every returned '#'-separated entry is appended with a '$'. The result holds all
            // entries of all rows in reader order, with trailing '$' removed; no rows give an
            // empty string.
            int point = 0;
            string stringList = "";

            long idProc = System.Convert.ToInt64(pIdProc);

            try
            {
                point = 1;

                SqlConnection cnn = new SqlConnection(pConnectionString);
                // Square brackets are SQL Server identifier quoting around the procedure name.
                SqlCommand mySqlCommand = new SqlCommand("[valtavanSP_GET_LIST_OUTPUT_EVENT_FOR_CHECKLIST]", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                mySqlCommand.Parameters["@parID_BP"].Value = idProc;

                using (cnn)
                {
                    string allevt = "";
                    List<string> listin = new List<string>();

                    cnn.Open();
                    SqlDataReader rd;


                    rd = mySqlCommand.ExecuteReader();

                    while (rd.Read())
                    {
                        allevt = "";

                        if (rd.IsDBNull(0) == false)
                        {
                            rd.GetString(0);
                        }

                        if (rd.IsDBNull(1) == true)
                        {
                            allevt = "-";
                        }

                        else
                        {
                            allevt = rd.GetString(1);
                        }


                        // Each row opens a second connection inside StringList_Output_Input_Event
                        // while this reader is still open. Because the connections are separate,
                        // no multiple-active-result-set setting is needed, but N rows cost N extra
                        // connections and round trips. A NULL name is sent there as the literal
                        // text "-".
                        listin = StringList_Output_Input_Event(pConnectionString, allevt);

                        foreach (string s in listin)
                        {
                            string item = s;

                            stringList = stringList + item + "$";
                        }
                    }

                    rd.Close();
                }

                stringList = stringList.TrimEnd('$');
                return stringList;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("valtavanSP_LIST_OUTPUT_EVENT_FOR_CHECKLIST: " + s_point + " error.>>" + sqlexc.Message);
            }
        }


        /// <summary>
        /// Проц заполнения combobox пользователями ДЛЯ ВЫБРАННОЙ ФИРМЫ
        /// </summary>
        public static List<Cl_RowNameId> RollUserForComboboxCheckList(string pConnectionString,
                                                                            long pID_POST)
        {
            // Builds combo box items for post pID_POST. The first is a placeholder item with id 0,
            // followed by one item per returned user.
            int point = 0;

            List<Cl_RowNameId> lstRoll = new List<Cl_RowNameId>();

            try
            {
                point = 1;

                Cl_RowNameId rwRoll = new Cl_RowNameId();

                // The placeholder's id 0 lets a consumer tell it apart from real users, whose ids
                // come from column 3.
                rwRoll.propNameObj = "Выбор пользователей";
                rwRoll.propIdObj = 0;

                lstRoll.Add(rwRoll);

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_GET_LIST_USER_FOR_POST", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parID_POST", SqlDbType.BigInt, 8));
                mySqlCommand.Parameters["@parID_POST"].Value = pID_POST;

                using (cnn)
                {
                    cnn.Open();

                    SqlDataReader rd;


                    rd = mySqlCommand.ExecuteReader();

                    while (rd.Read())
                    {
                        // GetString throws on NULL, so a row missing any of the three name columns
                        // aborts the whole list.
                        string fam = rd.GetString(0);
                        string ima = rd.GetString(1);
                        string otc = rd.GetString(2);
                        long ID_USER = rd.GetInt64(3);

                        // Columns 0, 1 and 2 are joined with single spaces in that order to form
                        // the displayed text.
                        string departmentName = fam + " " + ima + " " + otc;

                        Cl_RowNameId rwUser = new Cl_RowNameId();

                        rwUser.propNameObj = departmentName;
                        rwUser.propIdObj = ID_USER;

                        lstRoll.Add(rwUser);
                    }

                    rd.Close();
                }

                return lstRoll;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("ReadRollFirmForCombobox: " + s_point + " error.>>" + sqlexc.Message);
            }
        }



        /// СТРОКА СОБЫТИЕ+ОТДЕЛ
        public static List<string> StringList_Output_Input_Event(string pConnectionString,
                                                                  string pNameEvent)
        {
            // Returns one string per row holding five '#'-separated fields: prefEvt, nameEvt,
            // prefId, prefVidEvt and currentIdInOut. NULL text becomes "-" and NULL numbers become
            // 0, so each entry always has exactly five fields.
            int point = 0;

            string stringPoint = "";

            List<string> lstPoints = new List<string>();

            try
            {
                point = 1;

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_GET_LIST_OUTPUT_INPUT_EVENT_FOR_CHECKLIST", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parNAME_EVENT", SqlDbType.VarChar, 150));
                mySqlCommand.Parameters["@parNAME_EVENT"].Value = pNameEvent;

                using (cnn)
                {
                    string prefEvt = "";
                    string nameEvt = "";
                    long prefVidEvt = 0;
                    long prefId = 0;
                    long currentIdInOut = 0;

                    cnn.Open();

                    SqlDataReader rd;


                    rd = mySqlCommand.ExecuteReader();

                    while (rd.Read())
                    {
                        // Every field is reset per row so that no value carries over from the
                        // previous row.
                        prefEvt = "0";
                        nameEvt = "0";
                        prefVidEvt = 0;
                        prefId = 0;
                        currentIdInOut = 0;

                        if (rd.IsDBNull(0) == true)
                        {
                            prefEvt = "-";
                        }

                        else
                        {
                            prefEvt = rd.GetString(0);
                        }

                        // A prefEvt equal to "0" makes the entry carry pNameEvent instead of
                        // column 1. Example: row ("0", "B", 12, 3, NULL) with pNameEvent "E" gives
                        // "0#E#12#3#0", while row (NULL, NULL, NULL, NULL, 5) gives "-#-#0#0#5".
                        if (prefEvt == "0")
                        {
                            nameEvt = pNameEvent;
                        }

                        else if (rd.IsDBNull(1) == true)
                        {
                            nameEvt = "-";
                        }

                        else
                        {
                            nameEvt = rd.GetString(1);
                        }

                        if (rd.IsDBNull(2) == true)
                        {
                            prefId = 0;
                        }

                        else
                        {
                            prefId = rd.GetInt64(2);
                        }

                        string stringPrefId = System.Convert.ToString(prefId);


                        if (rd.IsDBNull(3) == true)
                        {
                            prefVidEvt = 0;
                        }

                        else
                        {
                            prefVidEvt = rd.GetInt64(3);
                        }

                        if (rd.IsDBNull(4) == true)
                        {
                            currentIdInOut = 0;
                        }

                        else
                        {
                            currentIdInOut = rd.GetInt64(4);
                        }

                        string stringCurrentId = Convert.ToString(currentIdInOut);

                        // prefVidEvt is a long concatenated directly, which yields its decimal
                        // text just like the Convert.ToString calls for the other ids.
                        stringPoint = prefEvt + "#" + nameEvt + "#" + stringPrefId + "#" + prefVidEvt + "#" + stringCurrentId;

                        lstPoints.Add(stringPoint);
                    }

                    rd.Close();
                }
                return lstPoints;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("valtavanSP_GET_LIST_INPUT_EVENT_FOR_CHECKLIST: " + s_point + " error.>>" + sqlexc.Message);
            }
        }




        /// СТРОКА СОБЫТИЕ+ОТДЕЛ
        public static string StringList_Output_Input_Event_Augment(string pConnectionString,
                                                                  string pNameEvent)
        {
            // Uses the same row mapping as StringList_Output_Input_Event plus a sixth field from
            // column 5 ("-" when NULL). The entries are joined into one '$'-separated string
            // instead of a list. Example: one row ("0", NULL, 4, 2, 9, "S") with pNameEvent "E"
            // gives "0#E#4#2#9#S".
            int point = 0;
            string stringList = "";
            string stringPoint = "";

            try
            {
                point = 1;

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_GET_LIST_OUTPUT_INPUT_EVENT_FOR_CHECKLIST_AUGMENT", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parNAME_EVENT", SqlDbType.VarChar, 150));
                mySqlCommand.Parameters["@parNAME_EVENT"].Value = pNameEvent;

                using (cnn)
                {
                    string prefEvt = "";
                    string nameEvt = "";
                    long prefVidEvt = 0;
                    long prefId = 0;
                    long currentIdInOut = 0;
                    string SOST_DEP = "0";

                    cnn.Open();

                    SqlDataReader rd;


                    rd = mySqlCommand.ExecuteReader();

                    while (rd.Read())
                    {
                        prefEvt = "0";
                        nameEvt = "0";
                        prefVidEvt = 0;
                        prefId = 0;
                        currentIdInOut = 0;
                        SOST_DEP = "0";

                        if (rd.IsDBNull(0) == true)
                        {
                            prefEvt = "-";
                        }

                        else
                        {
                            prefEvt = rd.GetString(0);
                        }

                        if (prefEvt == "0")
                        {
                            nameEvt = pNameEvent;
                        }

                        else if (rd.IsDBNull(1) == true)
                        {
                            nameEvt = "-";
                        }

                        else
                        {
                            nameEvt = rd.GetString(1);
                        }

                        if (rd.IsDBNull(2) == true)
                        {
                            prefId = 0;
                        }

                        else
                        {
                            prefId = rd.GetInt64(2);
                        }

                        string stringPrefId = System.Convert.ToString(prefId);
                        
                        if (rd.IsDBNull(3) == true)
                        {
                            prefVidEvt = 0;
                        }

                        else
                        {
                            prefVidEvt = rd.GetInt64(3);
                        }

                        if (rd.IsDBNull(4) == true)
                        {
                            currentIdInOut = 0;
                        }

                        else
                        {
                            currentIdInOut = rd.GetInt64(4);
                        }

                        // Column 5 is read with GetString, so the procedure has to return it as
                        // text; any other type throws InvalidCastException.
                        if (rd.IsDBNull(5) == true)
                        {
                            SOST_DEP = "-";
                        }

                        else
                        {
                            SOST_DEP = rd.GetString(5);
                        }

                        string stringCurrentId = Convert.ToString(currentIdInOut);
                        stringPoint = prefEvt + "#" + nameEvt + "#" + stringPrefId + "#" + prefVidEvt + "#" + stringCurrentId + "#" + SOST_DEP;

                        // A trailing '$' follows each entry and is stripped once after the loop.
                        stringList = stringList + stringPoint + "$";
                    }

                    rd.Close();
                }


                stringList = stringList.TrimEnd('$');
                return stringList;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("valtavanSP_GET_LIST_OUTPUT_INPUT_EVENT_FOR_CHECKLIST_AUGMENT: " + s_point + " error.>>" + sqlexc.Message);
            }
        }


        /// Запись регистрации для команды "Встал на паузу"
        public static int WRITE_STOP_TREG_EVENT(string pConnectionString,
                                                 long pID_AUX,
                                                    int pKodMotive)
        {
            // Pause command for row pID_AUX. It reads the record and inserts a copy with state 3,
            // PRIZ_TABLE 2 and the caller's pKodMotive. On a 0 code it calls UPDATA_TREG_EVENT on
            // the old row and sets the record's user to active 0, freedom 0 with the same motive.
            int restitle = 0;
            int point = 0;

            long id_role = 0;
            long id_user = 0;
            long id_event = 0;
            string token = "0";
            int sost = 0;
            // The caller's reason replaces whatever column 9 of the record held; it goes into both
            // the new row and the user state.
            int motive = pKodMotive;

            try
            {
                point = 1;

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_GET_RECORD_EVENT_FOR_CHECKLIST", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
                mySqlCommand.Parameters["@parID_AUX"].Value = pID_AUX;
                
                using (cnn)
                {
                    cnn.Open();
                    SqlDataReader rd;
                    rd = mySqlCommand.ExecuteReader();
                    rd.Read();
                    id_role = rd.GetInt64(0);
                    id_user = rd.GetInt64(1);
                    rd.GetInt64(2);
                    id_event = rd.GetInt64(3);
                    token = rd.GetString(4);
                    rd.GetInt32(5);
                    rd.GetInt32(6);
                    rd.GetInt64(7);
                    rd.GetInt32(8);
                    sost = rd.GetInt32(9); 
                    rd.Close();
                }
            
                int sost_event = 3; // [3]-пауза события(не в очереди)
                int priz_table = 2; // [2]-право пользователя
                

                // The insert uses the record's user as is; unlike REWRITE_TREG_EVENT, there is no
                // substitution when that user is 0.
                restitle = INSERT_TREG_EVENT(pConnectionString, id_role, id_user, id_event, token, sost_event, 0, priz_table, motive); // переписка команды

                if (restitle == 0)
                {
                    int PRIZ_TABLE = 0; // 0-актуальный(последний) регистр

                    restitle = UPDATA_TREG_EVENT(pConnectionString, pID_AUX, PRIZ_TABLE); // переводим в история

                    int mARK_ACTIVE = 0; // право на переписку
                    int mARK_FREEDOM = 0;
                    // Passing motive keeps the user state in step with the new row.
                    // WRITE_GO_TREG_EVENT later resets it to 0.
                    UPDATE_USER_STATE_FOR_CHECKLIST(pConnectionString, id_user, mARK_ACTIVE, mARK_FREEDOM, motive);
                }

                return restitle;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("WRITE_STOP_TREG_EVENT: " + s_point + " error.>>" + sqlexc.Message);
            }
        }
                

        /// Запись регистрации для команды "Возобновление работы"
        public static int WRITE_GO_TREG_EVENT(string pConnectionString,
                                                 long pID_AUX)
        {
            // Resume command for row pID_AUX. It follows the same sequence with state 4,
            // PRIZ_TABLE 2 and motive 0, then restores the record's user to active 1, freedom 0,
            // motive 0, which undoes the flags WRITE_STOP_TREG_EVENT sets.
            int restitle = 0;
            int point = 0;

            long id_role = 0;
            long id_user = 0;
            long id_event = 0;
            string token = "0";
            int sost = 0;
            int motive = 0;

            try
            {
                point = 1;

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_GET_RECORD_EVENT_FOR_CHECKLIST", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parID_AUX", SqlDbType.BigInt, 8));
                mySqlCommand.Parameters["@parID_AUX"].Value = pID_AUX;
                
                using (cnn)
                {
                    cnn.Open();
                    SqlDataReader rd;
                    rd = mySqlCommand.ExecuteReader();
                    rd.Read();
                    id_role = rd.GetInt64(0);
                    id_user = rd.GetInt64(1);
                    rd.GetInt64(2);
                    id_event = rd.GetInt64(3);
                    token = rd.GetString(4);
                    rd.GetInt32(5);
                    rd.GetInt32(6);
                    rd.GetInt64(7);
                    rd.GetInt32(8);
                    sost = rd.GetInt32(9); 
                    rd.Close();
                }
            
                int sost_event = 4; // [4]-врзобновление работы(не в очереди)
                int priz_table = 2; // [2]-право пользователя
                // Motive is cleared, so neither the resumed row nor the user state keeps the pause
                // reason.
                motive = 0;

                restitle = INSERT_TREG_EVENT(pConnectionString, id_role, id_user, id_event, token, sost_event, 0, priz_table, motive); // переписка команды

                if (restitle == 0)
                {
                    int PRIZ_TABLE = 0; // 0-актуальный(последний) регистр

                    restitle = UPDATA_TREG_EVENT(pConnectionString, pID_AUX, PRIZ_TABLE); // переводим в история

                    int mARK_ACTIVE = 1; // право на переписку
                    int mARK_FREEDOM = 0;
                    UPDATE_USER_STATE_FOR_CHECKLIST(pConnectionString, id_user, mARK_ACTIVE, mARK_FREEDOM, motive);
                }

                return restitle;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("WRITE_GO_TREG_EVENT: " + s_point + " error.>>" + sqlexc.Message);
            }
        }


        /// <summary>
        /// Процедура ОЧИСТКА ТАБЛИЦЫ
        /// </summary>
        public static void TRUNCATE_TREG_EVENT(string pConnectionString)
        {
            // Runs the table-clearing procedure with no parameters and no return value, so success
            // is known only from the absence of an exception. The step marker is fixed at 2 and
            // appears in the error text after "Точка".
            int point = 0;

            point = 2;

            SqlConnection cnn = new SqlConnection(pConnectionString);
            SqlCommand mySqlCommand = new SqlCommand("valtavanSP_TRUNCATE_TREG_EVENT", cnn);
            mySqlCommand.CommandType = CommandType.StoredProcedure;

            try
            {
                cnn.Open();
                mySqlCommand.ExecuteNonQuery();
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("valtavanSP_TRUNCATE_TREG_EVENT error. Точка " + s_point + "-" + sqlexc.Message);
            }

            finally
            {
                cnn.Close();
            }
        }

        #region Проц заполнения combobox причинами

        public static List<Cl_Name_Id> ReadRollMotive(string pConnectionString)
        {
            // Builds the reason list for a combo box: a placeholder with id 0, then one item per
            // row with the name from column 0. Unlike the long ids used elsewhere in this class,
            // the id is read from column 1 with GetInt32, so that column has to be int.
            int point = 0;

            List<Cl_Name_Id> lstRoll = new List<Cl_Name_Id>();

            try
            {
                point = 1;

                Cl_Name_Id rwRoll = new Cl_Name_Id();

                rwRoll.propNameObj = "Выбор причины";
                rwRoll.propIdObj = 0;

                lstRoll.Add(rwRoll);

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_GET_LIST_MOTIVE", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                using (cnn)
                {
                    cnn.Open();

                    SqlDataReader rd;


                    rd = mySqlCommand.ExecuteReader();

                    while (rd.Read())
                    {

                        Cl_Name_Id rwUser = new Cl_Name_Id();

                        rwUser.propNameObj = rd.GetString(0);
                        rwUser.propIdObj = rd.GetInt32(1);

                        lstRoll.Add(rwUser);
                    }

                    rd.Close();
                }

                return lstRoll;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("ReadRollMotive: " + s_point + " error.>>" + sqlexc.Message);
            }
        }

        #endregion


#region FOR USER CHECK LIST (PRIV)

        /// <summary>
        /// Процедура ВЫБОРА ТЕКУЩЕГО ПОЛЬЗОВАТЕЛЯ КОМАНДЫ
        /// </summary>
        public static long GetCurrentRecUserCheckList(string connectionString,
                                                         string userlogin)
        {
            // Looks up a user id by login through a BigInt output parameter. The login is declared
            // VarChar 150, so at most its first 150 characters are sent.
            long CurrentIdUser = 0;
           

            SqlConnection cnn = new SqlConnection(connectionString);
            SqlCommand mySqlCommand = new SqlCommand("valtavanSP_GET_CURRENT_REC_USER_FOR_CHECKLIST", cnn);
            mySqlCommand.CommandType = CommandType.StoredProcedure;

            mySqlCommand.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 150));
            mySqlCommand.Parameters["@parLOGIN"].Value = userlogin;

            mySqlCommand.Parameters.Add(new SqlParameter("@parCURRENT_REC_USER", SqlDbType.BigInt, 0, ParameterDirection.Output, false, ((System.Byte)(0)), ((System.Byte)(0)), "CURRENT_REC_USER", DataRowVersion.Default, null));
            try
            {
                cnn.Open();
                mySqlCommand.ExecuteNonQuery();
            }

            catch (SqlException sqlexc)
            {
                throw new ApplicationException("GetCurrentRecUserCheckList error. " + sqlexc.Message);
            }

            finally
            {
                cnn.Close();
            }

            // The cast to long requires the procedure to set the output; a DBNull value makes it
            // throw InvalidCastException, which is not wrapped.
            CurrentIdUser = (long)mySqlCommand.Parameters["@parCURRENT_REC_USER"].Value;
            return CurrentIdUser;
        }


        /// <summary>
        /// Процедура ИНИЦИАЛИЗАЦИИ СОСТОЯНИЙ ПОЛЬЗОВАТЕЛЯ когда входит в систему
        /// </summary>
        public static int INSERT_USER_STATE_FOR_CHECKLIST(string pConnectionString,
                                                            long pID_USER)
        {
            // Sends only the user id, so any initial flag values are decided by the procedure. It
            // returns RETURN_COD and uses the same connection and error handling as
            // INSERT_TREG_EVENT.
            int return_cod = 0;

            SqlConnection cnn = new SqlConnection(pConnectionString);
            SqlCommand mySqlCommand = new SqlCommand("valtavanSP_INSERT_USER_STATE_FOR_CHECKLIST", cnn);
            mySqlCommand.CommandType = CommandType.StoredProcedure;

            mySqlCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            mySqlCommand.Parameters["@parID_USER"].Value = pID_USER;

            mySqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, ((System.Byte)(0)), ((System.Byte)(0)), "RETURN_COD", DataRowVersion.Default, null));
            try
            {
                cnn.Open();
                mySqlCommand.ExecuteNonQuery();
            }

            catch (SqlException sqlexc)
            {
                throw new ApplicationException("INSERT_USER_STATE_FOR_CHECKLIST error. " + sqlexc.Message);
            }

            finally
            {
                cnn.Close();
            }

            return_cod = (int)mySqlCommand.Parameters["@parRETURN_COD"].Value;
            return return_cod;
        }



        /// <summary>
        /// Процедура ЧТЕНИЯ СОСТОЯНИЙ ПОЛЬЗОВАТЕЛЯ ДЛЯ БАРА, возвращает 1-занят 2-своб, когда выбрал работу, и переписал или освободил
        /// </summary>
        public static string READ_USER_STATE_FOR_CHECKLIST(string pConnectionString,
                                                                long pID_USER)
        {
            // Returns the first row's MARK_ACTIVE, MARK_FREEDOM and MOTIVE as text joined by '='.
            // Example: the values 0, 0, 4 that WRITE_STOP_TREG_EVENT passes for motive 4 would
            // read as "0=0=4", and the resume values 1, 0, 0 as "1=0=0".
            int point = 0;
            string valueUsers = "0";

            try
            {
                point = 1;

                SqlConnection cnn = new SqlConnection(pConnectionString);
                SqlCommand mySqlCommand = new SqlCommand("valtavanSP_READ_USER_STATE_FOR_CHECKLIST", cnn);
                mySqlCommand.CommandType = CommandType.StoredProcedure;

                mySqlCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
                mySqlCommand.Parameters["@parID_USER"].Value = pID_USER;

                using (cnn)
                {
                    cnn.Open();

                    SqlDataReader rd;


                    rd = mySqlCommand.ExecuteReader();

                    // If there is no row for the user, GetInt32 throws InvalidOperationException
                    // instead of returning the "0" default.
                    rd.Read();

                    int MARK_ACTIVE = rd.GetInt32(0);
                    int MARK_FREEDOM = rd.GetInt32(1);
                    int MOTIVE = rd.GetInt32(2);

                    valueUsers = Convert.ToString(MARK_ACTIVE) + "=" + Convert.ToString(MARK_FREEDOM) + "=" + Convert.ToString(MOTIVE);

                    rd.Close();
                }

                return valueUsers;
            }

            catch (SqlException sqlexc)
            {
                string s_point = Convert.ToString(point);
                throw new ApplicationException("READ_USER_STATE_FOR_CHECKLIST: " + s_point + " error.>>" + sqlexc.Message);
            }
        }



        /// <summary>
        /// Процедура ОБНОВЛЕНИЕ СТАТУСОВ У ПОЛЬЗОВАТЕЛЯ КОМАНДЫ
        /// </summary>
        public static int UPDATE_USER_STATE_FOR_CHECKLIST(string pConnectionString,
                                                            long pID_USER,
                                                                int pMARK_ACTIVE,
                                                                    int pMARK_FREEDOM,
                                                                            int pMOTIVE)
        {
            // Writes the three state values for pID_USER and returns RETURN_COD. Within this
            // class, rewrite and resume send 1/0/0, priority rewrite sends 0/1/0 and pause sends
            // 0/0/motive, and all of those callers discard the returned code.
            int return_cod = 0;

            SqlConnection cnn = new SqlConnection(pConnectionString);
            SqlCommand mySqlCommand = new SqlCommand("valtavanSP_UPDATE_USER_STATE_FOR_CHECKLIST", cnn);
            mySqlCommand.CommandType = CommandType.StoredProcedure;

            mySqlCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            mySqlCommand.Parameters["@parID_USER"].Value = pID_USER;

            mySqlCommand.Parameters.Add(new SqlParameter("@parMARK_ACTIVE", SqlDbType.Int, 4));
            mySqlCommand.Parameters["@parMARK_ACTIVE"].Value = pMARK_ACTIVE;

            mySqlCommand.Parameters.Add(new SqlParameter("@parMARK_FREEDOM", SqlDbType.Int, 4));
            mySqlCommand.Parameters["@parMARK_FREEDOM"].Value = pMARK_FREEDOM;

            mySqlCommand.Parameters.Add(new SqlParameter("@parMOTIVE", SqlDbType.Int, 4));
            mySqlCommand.Parameters["@parMOTIVE"].Value = pMOTIVE;

            mySqlCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, ((System.Byte)(0)), ((System.Byte)(0)), "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                cnn.Open();
                mySqlCommand.ExecuteNonQuery();
            }

            catch (SqlException sqlexc)
            {
                throw new ApplicationException("UPDATE_USER_STATE_FOR_CHECKLIST error. " + sqlexc.Message);
            }

            finally
            {
                cnn.Close();
            }

            return_cod = (int)mySqlCommand.Parameters["@parRETURN_COD"].Value;
            return return_cod;
        }


 #endregion



    }
}

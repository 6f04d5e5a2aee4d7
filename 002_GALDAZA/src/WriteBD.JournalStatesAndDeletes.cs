/*
 * Static helpers that each open a fresh SqlConnection from the given connection string, run one
 * stored procedure, and close the connection in a finally block, so no connection or command is
 * shared between calls. Inserts, the state update and delete, the dismissal and user blocking read
 * an integer status from an output parameter after the call. The other methods return nothing and
 * report only through exceptions. A SqlException raised while opening or executing is rethrown as
 * an ApplicationException carrying a short label and the server message, while other exception
 * types pass through unchanged. The process-deletion methods work in two stages: they first read
 * the element ids and type codes of a process and delete each element's attributes one call at a
 * time, then call a procedure that removes the process itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SqlClient;
using System.Data;

namespace GaldaZa
{
    public partial class WriteBD
    {
        #region Функции работы с таблицей  tBP INSERT_BP_SUBPROCESS -->
        /// <summary>
        /// Записывает в БД новый бизнес-процесс.
        /// Возвращает RETURN_COD:
        /// 0 - процесс успешно записан
        /// 1 - Такой процесс уже есть
        /// 2 - процесс не записан
        /// 3 - плохие данные
        /// 4 - такой процесс есть в таблице tBO
        /// </summary>
        public static int INSERT_BP_SUBPROCESS(string pConnectionString, clPROCEDURE P_clPROCEDURE, long pIdSubProcess)
        {
            // Placeholder only: it is replaced by the output code below, because any failure
            // before that point throws instead of reaching the return.
            int iResult = 0;
            
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_INSERT_BP_SUBPROCESS", dbConnection);
            // The command text is a stored procedure name, not SQL text, and every value below
            // travels as a typed parameter rather than being spliced into a string.
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_BP"].Value = P_clPROCEDURE.propID_BP;

            // An input VarChar parameter with an explicit size is cut to that size before sending,
            // so a name of 600 characters reaches the procedure as its first 500.
            dbCommand.Parameters.Add(new SqlParameter("@parNAME_BP", SqlDbType.VarChar, 500));
            dbCommand.Parameters["@parNAME_BP"].Value = P_clPROCEDURE.propNAME_BP;

            dbCommand.Parameters.Add(new SqlParameter("@parFULL_NAME_BP", SqlDbType.VarChar, 1000));
            dbCommand.Parameters["@parFULL_NAME_BP"].Value = P_clPROCEDURE.propFULL_NAME_BP;

            dbCommand.Parameters.Add(new SqlParameter("@parPRIORITY", SqlDbType.Int, 4));
            dbCommand.Parameters["@parPRIORITY"].Value = P_clPROCEDURE.propPRIORITY;

            dbCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            dbCommand.Parameters["@parDATE_CREATE"].Value = P_clPROCEDURE.propDATE_CREATE;

            // Same truncation rule: descriptions over 1500 characters arrive shortened rather than
            // rejected.
            dbCommand.Parameters.Add(new SqlParameter("@parDESCRIPTION", SqlDbType.VarChar, 1500));
            dbCommand.Parameters["@parDESCRIPTION"].Value = P_clPROCEDURE.propDESCRIPTION;

            dbCommand.Parameters.Add(new SqlParameter("@parFK_ID_POST", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parFK_ID_POST"].Value = P_clPROCEDURE.propFK_ID_POST;

            // The parent subprocess id comes from the separate argument, not from the procedure
            // object, so one object can be written under whichever parent the caller passes.
            dbCommand.Parameters.Add(new SqlParameter("@parFK_ID_SUB_PROCESS", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parFK_ID_SUB_PROCESS"].Value = pIdSubProcess;

            dbCommand.Parameters.Add(new SqlParameter("@parTYPE_BP", SqlDbType.Int, 4));
            dbCommand.Parameters["@parTYPE_BP"].Value = P_clPROCEDURE.propTYPE_BP;
           
            // Output-only Int parameter bound to source column RETURN_COD; its Value is filled in
            // by the server during ExecuteNonQuery, not before.
            dbCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                // Open sits inside the try, so an unreachable server or a failed login, both
                // raised as SqlException, is wrapped the same way as an execution error.
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                // Only SqlException is converted, and only its message text is kept in the new
                // exception; the SqlConnection constructor runs before the try, so a malformed
                // connection string escapes as its own exception type.
                throw new ApplicationException("INSERT_BO error. " + dbException.Message);
            }
            finally
            {
                // Closing in finally releases the connection on both the success and error paths;
                // the output parameter keeps the value it received during execution, so reading it
                // after Close still works.
                dbConnection.Close();
            }

            //общий код возврата
            iResult = Convert.ToInt32(dbCommand.Parameters["@parRETURN_COD"].Value);
            // The value read just above is a status, not a row count; cases such as an existing
            // process do not throw, so callers must check it. If the procedure never assigns the
            // output, its value is DBNull and Convert.ToInt32 throws InvalidCastException instead
            // of returning.
            return iResult;
        }

        #endregion

        #region Функции работы с таблицей  tJOURNAL INSERT_JOURNAL -->
        /// <summary>
        /// Записывает в БД запись в протокол работы программы.
        /// </summary>
        public static void INSERT_JOURNAL(string pConnectionString, string pRECORD)
        {
            // Logging call with no output parameter: success is known only from the absence of an
            // exception.
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            SqlCommand dbCommand = new SqlCommand("valtavanSP_INSERT_JOURNAL", dbConnection);

            dbCommand.CommandType = CommandType.StoredProcedure;

            // Records longer than 1500 characters are truncated by the sized parameter rather than
            // rejected.
            dbCommand.Parameters.Add(new SqlParameter("@parRECORD", SqlDbType.VarChar, 1500));
            dbCommand.Parameters["@parRECORD"].Value = pRECORD;

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("INSERT_JOURNA error. " + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }

        #endregion

        #region Функции работы с таблицей  tState <-->

        #region Функция для добавления новой Должности <-->
        /// <summary>
        /// Записывает в БД новую должность.
        /// Возвращает RETURN_COD:
        /// 0 - процесс успешно записан
        /// 1 - Такой процесс уже есть
        /// 2 - процесс не записан
        /// 3 - плохие данные
        /// </summary>
        public static int INSERT_STATE(string pConnectionString, long pID_STATE, string pNAME_STATE)
        {
            // The state id is chosen by the caller and sent as is; whether a clash with an
            // existing id yields code 1 is decided inside the procedure.
            int iResult = 0;
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_INSERT_STATE", dbConnection);
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parIdState", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parIdState"].Value = pID_STATE;

            dbCommand.Parameters.Add(new SqlParameter("@parNameState", SqlDbType.VarChar, 250));
            // A null name leaves the parameter Value null, which ADO.NET does not send as SQL
            // NULL, so the procedure then sees the parameter as not supplied.
            dbCommand.Parameters["@parNameState"].Value = pNAME_STATE;

            dbCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("INSERT_STATE error. " + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
            //общий код возврата
            iResult = Convert.ToInt32(dbCommand.Parameters["@parRETURN_COD"].Value);
            return iResult;
        }
        #endregion

        #region Функция для сохранения  Должности <-->
        /// <summary>
        /// Функция для сохранения  Должности
        /// </summary>
        public static int UPDATE_STATE(string pConnectionString, long pID_STATE, string pNAME_STATE)
        {
            // Takes the same id and name pair as INSERT_STATE but calls a different procedure; the
            // meaning of the returned code is set only by valtavanSP_UPDATE_STATE.
            int iResult = 0;

            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            SqlCommand dbCommand = new SqlCommand("valtavanSP_UPDATE_STATE", dbConnection);
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parIdState", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parIdState"].Value = pID_STATE;

            dbCommand.Parameters.Add(new SqlParameter("@parNameState", SqlDbType.VarChar, 250));
            dbCommand.Parameters["@parNameState"].Value = pNAME_STATE;

            dbCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("valtavanSP_UPDATE_STATE error. " + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }

            //общий код возврата
            iResult = Convert.ToInt32(dbCommand.Parameters["@parRETURN_COD"].Value);
            // Returned unchanged, so a refused update comes back to the caller as a number, not as
            // an exception.
            return iResult;
        }

        #endregion

        #region Функция для удаления  Должности <!-- -->
        /// <summary>
        /// Функция для удаления  Должности 
        /// </summary>

        public static int DELETE_STATE(string pConnectionString, long pID_STATE)
        {
            // Unlike the table deletes further down, this one returns the procedure's code, so a
            // delete the procedure refuses arrives as a value rather than an exception.
            int iResult = 0;

            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DELETE_STATE", dbConnection);
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parIdState", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parIdState"].Value = pID_STATE;

            dbCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("INSERT_STATE error. " + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }

            //общий код возврата
            iResult = Convert.ToInt32(dbCommand.Parameters["@parRETURN_COD"].Value);
            return iResult;
        }


        #endregion



        #endregion

        #region Функции работы с таблицей  tCONNECT INSERT_CONNECT<!-- -->

        /// <summary>
        /// Записывает в БД связь элеменов бизнес-процесса.
        /// Возвращает RETURN_COD:
        /// 0 - связь успешно записана
        /// 1 - Такой элемент есть в таблице БД
        /// 8 - элемент не записана
        /// 4 - плохие данные
        /// </summary>
        public static int INSERT_CONNECT(string pConnectionString, clCONNECTION P_clCONNECTION)
        {
            // The return codes here differ from the process insert: per the summary 4 means bad
            // data and 8 a failed write, so callers cannot share one code table between the two
            // inserts.
            int iResult = 0;

            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_INSERT_CONNECT", dbConnection);
            dbCommand.CommandType = CommandType.StoredProcedure;

            // The connection's own id, its owning process id and both end element ids are sent;
            // start and finish go in separate parameters, so swapping them stores a different
            // record.
            dbCommand.Parameters.Add(new SqlParameter("@parID_CONNECT", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_CONNECT"].Value = P_clCONNECTION.propID_CONNECT;


            dbCommand.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parFK_ID_BP"].Value = P_clCONNECTION.propFK_ID_BP;


            dbCommand.Parameters.Add(new SqlParameter("@parTYPE_CONNECT", SqlDbType.Int, 4));
            dbCommand.Parameters["@parTYPE_CONNECT"].Value = P_clCONNECTION.propTYPE_CONNECT;


            dbCommand.Parameters.Add(new SqlParameter("@parID_START_BO", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_START_BO"].Value = P_clCONNECTION.propID_START_BO;
           

            dbCommand.Parameters.Add(new SqlParameter("@parID_FIN_BO", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_FIN_BO"].Value = P_clCONNECTION.propID_FIN_BO;
           
            dbCommand.Parameters.Add(new SqlParameter("@parTAG_Y_N", SqlDbType.Int, 4));
            dbCommand.Parameters["@parTAG_Y_N"].Value = P_clCONNECTION.propTAG_Y_N;
          
            // Figure data is limited to 1000 characters by the parameter size; longer text is
            // truncated.
            dbCommand.Parameters.Add(new SqlParameter("@parDATA_FIGURES", SqlDbType.VarChar, 1000));
            dbCommand.Parameters["@parDATA_FIGURES"].Value = P_clCONNECTION.propDATA_FIGURES;


            dbCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("INSERT_BO error. " + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }

            //общий код возврата
            iResult = Convert.ToInt32(dbCommand.Parameters["@parRETURN_COD"].Value);
            // Status code from the procedure, with the same DBNull caveat as the process insert.
            return iResult;
        }


        #endregion



        #region Функции работы с таблицей  tCONNECT<!-- -->

        /// <summary>
        /// Удаляет из БД  связь элеменов бизнес-процесса.
        /// </summary>
        public static void DELETE_CONNECT(string pConnectionString, long pID_PROC)
        {
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DELETE_CONNECT", dbConnection);
            // The id goes to @parFK_ID_BP, the same key INSERT_CONNECT fills from propFK_ID_BP, so
            // the argument is the owning process id, not a connection's own id.
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parFK_ID_BP"].Value = pID_PROC;

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("DELETE_CONNECT error. " + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }


        #endregion



        #region Функции работы с таблицей  tBP DeleteSelectedProc<-- -->
        /// <summary>
        /// Удаляет из таблицы tBP выбранный бизнес-процесс, а также все его элементы и связи.
        /// </summary>
        public static void DeleteSelectedProc(string pConnectionString, long pID_PROC)
        {
            // Stage marker printed into the error message to show which step failed.
            int tochka = 0;

            //удаляем связанные атрибуты 
            DELETE_ATTR_FOR_BO(pConnectionString, pID_PROC);

            // The attribute deletion just above runs outside the try below; its failures arrive as
            // ApplicationException from DELETE_ATTR_FOR_BO with that method's label, not with a
            // Точка value from here.
            tochka = 2;
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DELETE_SELECTED_PROC", dbConnection);
            // Runs only after every attribute delete has returned; each step uses its own
            // connection and no transaction spans them, so if this call fails the attribute
            // deletions stay committed.
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_BP"].Value = pID_PROC;

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                string s = Convert.ToString(tochka);
                // Example: a server error at this step yields a message starting "DELETE_BO error.
                // Точка 2-" followed by the server text.
                throw new ApplicationException("DELETE_BO error. Точка "+ s + "-" + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }
        #endregion



        #region Функции работы с таблицей  tBP DeleteSelectedProc<-- -->
        /// <summary>
        /// Удаляет из таблицы tBP выбранный бизнес-процесс, а также все его элементы и связи.
        /// </summary>
        public static void DeleteSelectedProcSubprocess(string pConnectionString, long pID_PROC)
        {
            // Same two-stage order as DeleteSelectedProc, but both the attribute lookup and the
            // final delete go through the _SUBPROCESS procedures.
            int tochka = 0;

            //удаляем связанные атрибуты 
            DELETE_ATTR_FOR_BO_SUBPROCESS(pConnectionString, pID_PROC);

            tochka = 2;
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DELETE_SELECTED_PROC_SUBPROCESS", dbConnection);
            // As in DeleteSelectedProc, this delete is reached only if the subprocess attribute
            // pass above threw nothing.
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_BP"].Value = pID_PROC;

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                string s = Convert.ToString(tochka);
                throw new ApplicationException("DELETE_ATTR_FOR_BO_SUBPROCESS error. Точка " + s + "-" + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }
        #endregion



        #region функция удаления результоров моделирования
        /// <summary>
        /// Удаляет из таблицы tRUN_MODELING выбранный запуск имитационного моделирования
        /// а затем удаляет файл результатов моделирования
        /// </summary>
        public static void DeleteSelectedRunModeling(string pConnectionString, string sID_RUN, string DirRootSite)
        {
            // Stage marker for the error message; it is 2 by the time any SQL call can throw.
            int tochka = 0;

            // DirRootSite is joined without adding a separator, so it must end with one: a root of
            // R\ and run id 17 give R\ResultModeling\f17.txt, while a root without the trailing
            // separator fuses with the folder name.
            string npath = DirRootSite + "ResultModeling";
            string fnam = "f" + sID_RUN + ".txt";
            string Filepath = npath + "\\" + fnam;

            //удаляем запись из бд
            tochka = 2;
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DELETE_SELECTED_RUN_MODELING", dbConnection);
            dbCommand.CommandType = CommandType.StoredProcedure;

            // The run id is sent as a string of up to 15 characters, unlike the bigint ids
            // elsewhere; longer ids are truncated before sending.
            dbCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            dbCommand.Parameters["@parID_RUN"].Value = sID_RUN;

            try
            {
                dbConnection.Open();
                // The file is touched only after the row delete returns without error, so a
                // database failure leaves the file in place.
                dbCommand.ExecuteNonQuery();

                //удаляем файл
                if (File.Exists(Filepath))
                {
                    // A missing file is skipped silently. Errors from File.Delete such as
                    // IOException or UnauthorizedAccessException are not SqlException, so they
                    // escape unwrapped after the row is already gone.
                    File.Delete(Filepath);
                }
            }
            catch (SqlException dbException)
            {
                string s = Convert.ToString(tochka);
                throw new ApplicationException("DELETE_SELECTED_RUN_MODELING error. Точка " + s + "-" + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }
        #endregion

        #region Функции работы с таблицей  tOPERATION <!-- -->
        /// <summary>
        /// Удаляет из БД выбранную операцию
        /// </summary>
        public static void DELETE_OPERATION_FROM_TOPERATION(string pConnectionString, long pID_BO)
        {
            int tochka = 0;
            // The marker is set to 2 before any work, so every error message from this method
            // reports point 2.
            tochka = 2;
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DELETE_OPERATION_FROM_TOPERATION", dbConnection);
            dbCommand.CommandType = CommandType.StoredProcedure;

            // Deletes by a single element id, unlike the process-keyed deletes above.
            dbCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_BO"].Value = pID_BO;

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                string s = Convert.ToString(tochka);
                throw new ApplicationException("DELETE_OPERATION_FROM_TOPERATION error. Точка " + s + "-" + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }
        #endregion

        #region Функции работы с таблицей  tOPERATION DELETE_ATTR_FOR_BO<!-- -->
        /// <summary>
        /// Удаляет из таблиц ID_BO элемента бизнес-процесса.
        /// </summary>
        public static void DELETE_ATTR_FOR_BO(string pConnectionString, long pId_BP)
        {
            // Stage marker; it is set to 1 on entry to the try and never changes, so every wrapped
            // message from this method shows 1.
            int tochka = 0;

            try
            {
                tochka = 1;
                // Rows are collected into a list first so the reader and its connection are closed
                // before any delete starts; by default a connection cannot run another command
                // while a reader is open on it, and each delete below opens its own connection
                // anyway.
                List<CL_ID1_ID2> lId_BOaKOD_TYPE_BO = new List<CL_ID1_ID2>();
                SqlConnection dbConnection1 = new SqlConnection(pConnectionString);
                SqlCommand dbCommand1 = new SqlCommand("valtavanSP_Read_Roll_BO_FOR_DEL", dbConnection1);
                dbCommand1.CommandType = CommandType.StoredProcedure;

                dbCommand1.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                dbCommand1.Parameters["@parFK_ID_BP"].Value = pId_BP;

                // using disposes dbConnection1 on exit, closing it even if reading throws.
                using (dbConnection1)
                {
                    dbConnection1.Open();
                    SqlDataReader dataReader = dbCommand1.ExecuteReader();

                    while (dataReader.Read())
                    {
                        CL_ID1_ID2 clID1_ID2 = new CL_ID1_ID2();
                        // Column 0 must be a non-null bigint element id and column 1 a non-null
                        // int type code; a NULL makes GetInt64 or GetInt32 throw
                        // SqlNullValueException, which is not a SqlException and passes the catch
                        // below unchanged.
                        Int64 lID_BO = dataReader.GetInt64(0);
                        Int32 KOD_TYPE_BO = dataReader.GetInt32(1);
                        clID1_ID2.propID1 = lID_BO;
                        clID1_ID2.propID2 = KOD_TYPE_BO;
                        lId_BOaKOD_TYPE_BO.Add(clID1_ID2);
                    }
                    // Closed explicitly before leaving the using block, so the reader is finished
                    // before the deletion loop runs.
                    dataReader.Close();
                }


                //удаляем все атрибуты
                foreach (CL_ID1_ID2 clID1_ID in lId_BOaKOD_TYPE_BO)
                {
                    // Each pair becomes one procedure call: three rows read mean three connections
                    // opened and closed in turn. An empty result deletes nothing and returns
                    // normally.
                    long idBO = clID1_ID.propID1;
                    int kod = Convert.ToInt32(clID1_ID.propID2);
                    DeleteAttributeBO(pConnectionString, idBO, kod);
                }
                // Drops the list reference; the method ends right after.
                lId_BOaKOD_TYPE_BO = null;
            }
            catch (SqlException dbException)
            {
                string s = Convert.ToString(tochka);
                // Errors from DeleteAttributeBO are already ApplicationException, not
                // SqlException, so they are not caught here and keep their own label.
                throw new ApplicationException("ReadRollBO: " + s + " error.>>" + dbException.Message);
            }
        }
        #endregion

        #region Функции работы с таблицей  tOPERATION DELETE_ATTR_FOR_BO_SUBPROCESS<!-- -->
        /// <summary>
        /// Удаляет из таблиц ID_BO элемента бизнес-процесса.
        /// </summary>
        public static void DELETE_ATTR_FOR_BO_SUBPROCESS(string pConnectionString, long pId_BP)
        {
            // Same read-then-delete pattern as DELETE_ATTR_FOR_BO, but reading through the
            // _SUBPROCESS lookup and deleting through DeleteAttributeBO_SUBPROCESS.
            int tochka = 0;

            try
            {
                tochka = 1;
                List<CL_ID1_ID2> lId_BOaKOD_TYPE_BO = new List<CL_ID1_ID2>();
                SqlConnection dbConnection1 = new SqlConnection(pConnectionString);
                SqlCommand dbCommand1 = new SqlCommand("valtavanSP_Read_Roll_BO_FOR_DEL_SUBPROCESS", dbConnection1);
                dbCommand1.CommandType = CommandType.StoredProcedure;

                dbCommand1.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                dbCommand1.Parameters["@parFK_ID_BP"].Value = pId_BP;

                using (dbConnection1)
                {
                    dbConnection1.Open();
                    SqlDataReader dataReader = dbCommand1.ExecuteReader();

                    while (dataReader.Read())
                    {
                        CL_ID1_ID2 clID1_ID2 = new CL_ID1_ID2();
                        // Same column rules as the non-subprocess reader: a non-null bigint id in
                        // column 0 and a non-null int code in column 1.
                        Int64 lID_BO = dataReader.GetInt64(0);
                        Int32 KOD_TYPE_BO = dataReader.GetInt32(1);
                        clID1_ID2.propID1 = lID_BO;
                        clID1_ID2.propID2 = KOD_TYPE_BO;
                        lId_BOaKOD_TYPE_BO.Add(clID1_ID2);
                    }
                    dataReader.Close();
                }


                //удаляем все атрибуты
                foreach (CL_ID1_ID2 clID1_ID in lId_BOaKOD_TYPE_BO)
                {
                    long idBO = clID1_ID.propID1;
                    int kod = Convert.ToInt32(clID1_ID.propID2);
                    // One connection per element; a failure here stops the loop, so elements
                    // earlier in the list already have their attributes deleted.
                    DeleteAttributeBO_SUBPROCESS(pConnectionString, idBO, kod);
                }
                lId_BOaKOD_TYPE_BO = null;
            }
            catch (SqlException dbException)
            {
                string s = Convert.ToString(tochka);
                // The label and marker match DELETE_ATTR_FOR_BO, so only the stack shows which of
                // the two readers failed.
                throw new ApplicationException("ReadRollBO: " + s + " error.>>" + dbException.Message);
            }
        }
        #endregion

        #region Функции работы с таблицей  tOPERATION DeleteAttributeBO<!-- -->
        /// <summary>
        /// Удаляет из БД соответствующий атрибут у элемента бизнес-процесса.
        /// </summary>
        public static void DeleteAttributeBO(string pConnectionString, long pID_BO, int KOD_TYPE_BO)
        {
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DELETE_ATTRIB_FROM_BD", dbConnection);
            // Called once per element by DELETE_ATTR_FOR_BO with the id and type code read from
            // the lookup; a direct caller must supply the type code itself.
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_BO"].Value = pID_BO;

            dbCommand.Parameters.Add(new SqlParameter("@parKOD_TYPE_BO", SqlDbType.Int, 4));
            // The type code is sent alongside the id, so the procedure receives both values for
            // each element.
            dbCommand.Parameters["@parKOD_TYPE_BO"].Value = KOD_TYPE_BO;

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("DELETE_BO error. " + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }
        #endregion

        #region Функции работы с таблицей  tOPERATION DeleteAttributeBO_SUBPROCESS<!-- -->
        /// <summary>
        /// Удаляет из БД соответствующий атрибут у элемента бизнес-процесса.
        /// </summary>
        public static void DeleteAttributeBO_SUBPROCESS(string pConnectionString, long pID_BO, int KOD_TYPE_BO)
        {
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DELETE_ATTRIB_OPERATION_SUBPROCESS", dbConnection);
            // Subprocess counterpart of DeleteAttributeBO, called once per element by
            // DELETE_ATTR_FOR_BO_SUBPROCESS with the same id and type code pair.
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_BO"].Value = pID_BO;

            dbCommand.Parameters.Add(new SqlParameter("@parKOD_TYPE_BO", SqlDbType.Int, 4));
            dbCommand.Parameters["@parKOD_TYPE_BO"].Value = KOD_TYPE_BO;

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("DELETE_BO error. " + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }
        #endregion

        #region Увольнение сотрудника  --> <--
        /// <summary>
        /// Увольнение сотрудника, при этом сотрудника не удаляем, 
        /// а только простовляем дату и код увольнения
        /// </summary>
        public static int DISMISS_EMPLOYEE(string pConnectionString, string pID_Employee, string pID_ORDER)
        {
            // Placeholder, replaced by the procedure's output code after a successful call.
            int iResult = 0;
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DISMISS_EMPLOYEE", dbConnection);
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parID_EMPLOYEE", SqlDbType.BigInt, 8));
            // Ids arrive as strings and are parsed before any connection opens: null becomes 0,
            // non-numeric text throws FormatException and out-of-range text OverflowException, and
            // neither is wrapped as ApplicationException.
            dbCommand.Parameters["@parID_EMPLOYEE"].Value = Convert.ToInt64(pID_Employee);

            dbCommand.Parameters.Add(new SqlParameter("@parFK_ID_DOC_BASE", SqlDbType.BigInt, 8));
            // Same parsing rules apply to the order id, which goes to @parFK_ID_DOC_BASE.
            dbCommand.Parameters["@parFK_ID_DOC_BASE"].Value = Convert.ToInt64(pID_ORDER);

            dbCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            // The dismissal time is the local clock of the machine running this code at the moment
            // of the call, not a caller value and not the database server's time.
            dbCommand.Parameters["@parDATE_CREATE"].Value = DateTime.Now;

            dbCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("valtavanSP_DISMISS_EMPLOYEE error. " + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }

            //общий код возврата
            iResult = Convert.ToInt32(dbCommand.Parameters["@parRETURN_COD"].Value);
            // Status from the procedure; a refused dismissal is reported here rather than thrown.
            return iResult;
        }
        #endregion

#region Функции работы с Подразделением, должностью, документом и пользователем --> <-- удаление

        #region удаление Подразделения
        /// <summary>
        /// Удаляет Подразделение
        /// </summary>
        public static void DELETE_UNIT_FROM_BD(string pConnectionString, long pID_Unit)
        {
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DELETE_DEPARTMENT_FROM_BD", dbConnection);
            // The unit id is sent as @parID_DEPARTMENT; the rows-affected count from
            // ExecuteNonQuery is discarded, so a non-existent id looks the same as a successful
            // delete unless the procedure raises an error.
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parID_DEPARTMENT", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_DEPARTMENT"].Value = pID_Unit;

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("DELETE_UNIT_FROM_BD error." + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }
        #endregion

        #region удаление Должности
        /// <summary>
        /// Удаляет Должность
        /// </summary>
        public static void DELETE_POST_FROM_BD(string pConnectionString, long pID_POST)
        {
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DELETE_POST_FROM_BD", dbConnection);
            // Same pattern: one call, no return value, and only a server error signals failure.
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parID_POST", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_POST"].Value = pID_POST;

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("DELETE_POST_FROM_BD error." + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }
        #endregion

        #region удаление Документа
        /// <summary>
        /// Удаляет Документа
        /// </summary>
        public static void DELETE_ORDER_FROM_BD(string pConnectionString, long pID_ORDER)
        {
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_DELETE_ORDER_FROM_BD", dbConnection);
            // Same pattern, keyed by the order id.
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parID_ORDER", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_ORDER"].Value = pID_ORDER;

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("DELETE_ORDER_FROM_BD error." + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }
        #endregion

        #region удаление Пользователя из таблицы LOG_USER
        /// <summary>
        /// Удаляет Пользователя из таблицы LOG_USER
        /// </summary>
        public static void DELETE_USER_FROM_BD(string pConnectionString, long pID_USER)
        {
            //создаем соединение
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            //указываем команду, которая будет возвращать нам набор данных
            SqlCommand dbCommand = new SqlCommand("valtavanSP_Delete_LOG_USER", dbConnection);
            // Same pattern, keyed by the user id passed to valtavanSP_Delete_LOG_USER.
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_USER"].Value = pID_USER;

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("DELETE_ORDER_FROM_BD error." + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
        }
        #endregion

        #region блокировка пользователя
        /// <summary>
        /// Блокирует пользователя. Заменяем пароль у выбранного пользователя на текст "блок" 
        /// и не дает входить ему в систему. Код возврата 0 - всё прошло нормально
        /// 1 - что-то пошло не так
        /// </summary>
        public static int BLOCKING_USER_FROM_BD(string pConnectionString, long pID_USER)
        {
            // Placeholder, replaced by the procedure's output code after a successful call.
            int iResult = 0;
            SqlConnection dbConnection = new SqlConnection(pConnectionString);
            SqlCommand dbCommand = new SqlCommand("valtavanSP_BLOCKING_USER", dbConnection);
            dbCommand.CommandType = CommandType.StoredProcedure;

            dbCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            dbCommand.Parameters["@parID_USER"].Value = pID_USER;

            // Output code where, per the summary, 0 means the block succeeded and 1 that it did
            // not.
            dbCommand.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                dbConnection.Open();
                dbCommand.ExecuteNonQuery();
            }
            catch (SqlException dbException)
            {
                throw new ApplicationException("BLOCKING_USER_FROM_BD error. " + dbException.Message);
            }
            finally
            {
                dbConnection.Close();
            }
            //общий код возврата
            iResult = Convert.ToInt32(dbCommand.Parameters["@parRETURN_COD"].Value);
            // A failed block that the procedure reports as 1 is returned rather than thrown, so
            // callers must check it before assuming the user is locked out.
            return iResult;
        }
        #endregion
        #endregion
    }
}

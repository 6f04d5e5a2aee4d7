/*
 * Reads and writes subprocess data in SQL Server through named stored procedures, and passes
 * results to callers as delimited strings or as lists of Cl_RowNameId. Read results use ':'
 * between fields and '#' between rows, or 'name&id' pairs joined by '#'. Write methods take
 * '*'-separated records and store them one row per call. Each method that talks to the database
 * opens its own SqlConnection, so a multi-step save or delete is not one transaction, and rows
 * already written or deleted stay in place when a later step fails. SQL errors are rethrown as
 * ApplicationException carrying a method label and, in most methods, a step number.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

namespace GaldaZa
{
    /// <summary>
    /// Holds only static methods and no fields, so no state is shared between calls and callers
    /// need no instance or setup order beyond passing a connection string.
    /// </summary>
    public class Cl_SUBPROCESS
    {

        /// <summary>
        /// Чтение процедур для подпроцесса
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="IdCurrentProc"></param>
        /// <returns></returns>
        public static string GetDataProcedureSubprocess(string connectionString, Int64 IdCurrentProc)
        {
            // numStep goes into the text of the exception built in the catch; str collects rows
            // and n counts them so the trailing separator is removed only when at least one row
            // was read.
            Int32 numStep = 0;
            string str = "";
            string str1 = "";
            Int32 n = 0;
            try
            {
                numStep = 1;
                SqlConnection connection1 = new SqlConnection(connectionString);
                SqlCommand command1 = new SqlCommand("valtavanSP_READ_DATA_PROCEDURE_SUBPROCESS", connection1);
                command1.CommandType = CommandType.StoredProcedure;
                command1.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                command1.Parameters["@parID_BP"].Value = IdCurrentProc;
                // The using block disposes the connection even if ExecuteReader or a typed getter
                // throws; the reader itself is closed only on the normal path.
                using (connection1)
                {
                    connection1.Open();
                    // Перебрать элементы таблицы. 
                    SqlDataReader read1 = command1.ExecuteReader();
                    // Column order is fixed by position: 0 is Int64, 1 is a string, and 2 to 5 are
                    // Int32. A NULL in any of them makes the typed getter throw, and that
                    // exception is not a SqlException, so the catch below lets it pass through
                    // unchanged.
                    while (read1.Read())
                    {
                        string ID_BP = Convert.ToString(read1.GetInt64(0));
                        string NameBP = read1.GetString(1);
                        string NUM_STEP_BP = Convert.ToString(read1.GetInt32(2));
                        string NUM_RESTART_BP = Convert.ToString(read1.GetInt32(3));
                        string TR_FROM_PROC = Convert.ToString(read1.GetInt32(4));
                        string TR_TO_PROC = Convert.ToString(read1.GetInt32(5));
                        // Fields are joined with ':' and each row gets a trailing '#'. For
                        // example, rows (5,"A",1,0,2,3) and (6,"B",2,0,3,4) build
                        // "5:A:1:0:2:3#6:B:2:0:3:4#" before the final trim.
                        str1 = ID_BP + ":" + NameBP + ":" + NUM_STEP_BP + ":" + NUM_RESTART_BP + ":" + TR_FROM_PROC + ":" + TR_TO_PROC;
                        str += str1 + "#";
                        n = n + 1;
                    }
                    read1.Close();
                }
                Int32 ln1;
                ln1 = str.Length;
                // Without the n check an empty result would call Remove(-1, 1) on "" and throw
                // ArgumentOutOfRangeException; with it, no rows return an empty string.
                if (n != 0)
                    str = str.Remove(ln1 - 1, 1);
                return str;
            }
            catch (SqlException exSQL)
            {
                // Only SqlException is wrapped; the message becomes "GetDataProcedure: 1 error.>>"
                // followed by the server message.
                string sPath0 = Convert.ToString(numStep);
                throw new System.ApplicationException("GetDataProcedure: " + sPath0 + " error.>>" + exSQL.Message);
            }

        }

        /// <summary>
        /// Чтение коннекторов для подпроцесса
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="IdCurrentProc"></param>
        /// <returns></returns>
        public static string GetDataConnectionSubprocess(string connectionString, Int64 IdCurrentProc)
        {
            Int32 numStep = 0;
            string str = "";
            string str1 = "";
            Int32 n = 0;
            try
            {
                numStep = 1;
                SqlConnection connection1 = new SqlConnection(connectionString);
                SqlCommand command1 = new SqlCommand("valtavanSP_READ_DATA_CONNECTION_SUBPROCESS", connection1);
                command1.CommandType = CommandType.StoredProcedure;
                command1.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                command1.Parameters["@parID_BP"].Value = IdCurrentProc;

                using (connection1)
                {
                    connection1.Open();
                    // Перебрать элементы таблицы. 
                    SqlDataReader read1 = command1.ExecuteReader();
                    // Each connector row is read by position: id, type, start block id, end block
                    // id, flag, and finally the DATA_FIGURES text.
                    while (read1.Read())
                    {
                        string ID_CONNECT = Convert.ToString(read1.GetInt64(0));
                        string TYPE_CONNECT = Convert.ToString(read1.GetInt32(1));
                        string ID_START_BO = Convert.ToString(read1.GetInt64(2));
                        string ID_FIN_BO = Convert.ToString(read1.GetInt64(3));
                        string TAG_Y_N = Convert.ToString(read1.GetInt32(4));
                        // DATA_FIGURES is the last field on purpose:
                        // INSERT_CONNECT_PROC_FOR_SUB_PROCESS takes everything after the fifth ':'
                        // as this value, so colons inside it survive the round trip.
                        string DATA_FIGURES = read1.GetString(5);

                        str1 = ID_CONNECT + ":" + TYPE_CONNECT + ":" + ID_START_BO + ":" + ID_FIN_BO + ":" + TAG_Y_N + ":" + DATA_FIGURES;
                        str += str1 + "#";
                        n = n + 1;
                    }
                    read1.Close();
                }
                Int32 ln1;
                ln1 = str.Length;
                // Same trim as the procedure reader: the last '#' is dropped only if a row was
                // read, so an empty result stays "".
                if (n != 0)
                    str = str.Remove(ln1 - 1, 1);
                return str;
            }
            catch (SqlException exSQL)
            {
                string sPath0 = Convert.ToString(numStep);
                throw new System.ApplicationException("GetDataConnection: " + sPath0 + " error.>>" + exSQL.Message);
            }

        }

        /// <summary>
        /// Создание записи о подпроцессе SUB_PROCESS
        /// </summary>
        /// <param name="pID_SUB_PROCESS"></param>
        /// <param name="pNAME_SUB_PROCESS"></param>
        /// <returns></returns>
        public static int INSERT_SUBPROCESS(string pConnectionString, long pID_SUB_PROCESS,
            string pNAME_SUB_PROCESS)
        {
            // result is overwritten from the output parameter after the call; the 0 is only seen
            // if that line is never reached.
            int result = 0;
            // Создать подключение и команду
            SqlConnection Conn = new SqlConnection(pConnectionString);
            SqlCommand Cmd = new SqlCommand("valtavanSP_INSERT_SUBPROCESS", Conn);
            Cmd.CommandType = CommandType.StoredProcedure;
            // The name is sent as VarChar with size 500.
            Cmd.Parameters.Add(new SqlParameter("@parID_SUB_PROCESS", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_SUB_PROCESS"].Value = pID_SUB_PROCESS;
            Cmd.Parameters.Add(new SqlParameter("@parNAME_SUB_PROCESS", SqlDbType.VarChar, 500));
            Cmd.Parameters["@parNAME_SUB_PROCESS"].Value = pNAME_SUB_PROCESS;
            // Получить значение, возвращенное через RETURN
            Cmd.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0,
                               ParameterDirection.Output, false, 0, 0, "RETURN_COD",
                               DataRowVersion.Default, null));

            // Only SqlException is wrapped here; the finally block closes the connection on both
            // paths.
            try
            {
                Conn.Open();
                Cmd.ExecuteNonQuery();  // выполнить хранимую процедуру
            }
            catch (SqlException exSql)
            {
                throw new System.ApplicationException("INSERT_BO error. " + exSql.Message);
            }
            finally
            {
                Conn.Close();
            }
            // Output parameter values are filled once ExecuteNonQuery has finished, so they can be
            // read after Close. The cast to int expects the procedure to set the code; a DBNull
            // value would make the cast throw InvalidCastException.
            result = (int)Cmd.Parameters["@parRETURN_COD"].Value;
            return result;
        }


        /// <summary>
        /// Чтение процедур для вывода в список
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <returns></returns>
        public static List<Cl_RowNameId> ReadRollSubProcessForCombobox(string pConnectionString)
        {
            int numStep = 0;
            List<Cl_RowNameId> list = new List<Cl_RowNameId>();
            // The first entry is a fixed caption with id 0, so the list always has one more item
            // than the procedure returns and a combobox can treat id 0 as no choice.
            Cl_RowNameId item = new Cl_RowNameId();
            item.propNameObj = "Выбор подпроцесса";
            item.propIdObj = 0L;
            list.Add(item);
            try
            {
                numStep = 1;
                SqlConnection Conn = new SqlConnection(pConnectionString);
                SqlCommand Cmd = new SqlCommand("valtavanSP_Read_Roll_SUBPROCESS", Conn);
                Cmd.CommandType = CommandType.StoredProcedure;
                using (Conn)
                {
                    Conn.Open();
                    // Перебрать элементы таблицы. 
                    SqlDataReader read1 = Cmd.ExecuteReader();
                    // The roll procedure returns the name in column 0 and the Int64 id in column
                    // 1; every row becomes a new Cl_RowNameId in read order.
                    while (read1.Read())
                    {
                        item = new Cl_RowNameId();
                        item.propNameObj = read1.GetString(0);
                        item.propIdObj = read1.GetInt64(1);
                        list.Add(item);
                    }
                    read1.Close();
                }
                return list;
            }
            catch (SqlException exSQL)
            {
                string sPath0 = Convert.ToString(numStep);
                throw new System.ApplicationException("ReadRollSubProcessForCombobox: " + sPath0 + " error.>>" + exSQL.Message);
            }

        }

        /// <summary>
        /// Получает строку с именами подпроцессов для отображения в таблице
        /// </summary>
        /// <param name="pConnectionString"></param>
        public static string GetListSubProcessForTable(string pConnectionString)
        {
            // Uses the same roll procedure as the combobox reader but keeps only the names.
            int numStep = 0;
            string str = "";
            try
            {
                numStep = 1;
                SqlConnection Conn = new SqlConnection(pConnectionString);
                SqlCommand Cmd = new SqlCommand("valtavanSP_Read_Roll_SUBPROCESS", Conn);
                Cmd.CommandType = CommandType.StoredProcedure;
                using (Conn)
                {
                    Conn.Open();
                    // Перебрать элементы таблицы. 
                    SqlDataReader read1 = Cmd.ExecuteReader();
                    while (read1.Read())
                    {
                        // Names are joined as "Alpha#Beta#", and the trailing separator is trimmed
                        // after the loop.
                        str = str + read1.GetString(0) + "#";
                    }
                    read1.Close();
                }
                // TrimEnd strips every trailing '#', so a name that itself ends in '#' loses those
                // characters too; with no rows the result is "".
                str = str.TrimEnd(new Char[] { '#' });
                return str;
            }
            catch (SqlException exSQL)
            {
                string sPath0 = Convert.ToString(numStep);
                throw new System.ApplicationException("GetListSubProcessForTable: " + sPath0 + " error.>>" + exSQL.Message);
            }

        }
        /// <summary>
        /// Получает строку с именами подпроцессов для обмена страницами
        /// </summary>
        /// <param name="pConnectionString"></param>
        public static string GetListSubProcessForExchange(string pConnectionString)
        {
            int numStep = 0;
            string str = "";
            try
            {
                numStep = 1;
                SqlConnection Conn = new SqlConnection(pConnectionString);
                SqlCommand Cmd = new SqlCommand("valtavanSP_Read_Roll_SUBPROCESS", Conn);
                Cmd.CommandType = CommandType.StoredProcedure;
                using (Conn)
                {
                    Conn.Open();
                    // Перебрать элементы таблицы. 
                    SqlDataReader read1 = Cmd.ExecuteReader();
                    while (read1.Read())
                    {
                        string S1 = read1.GetString(0);
                        Int64 L1 = read1.GetInt64(1);
                        string Str1 = Convert.ToString(L1);
                        // Each row becomes name, '&', id text, '#'; two rows ("Alpha",12) and
                        // ("Beta",15) give "Alpha&12#Beta&15" after the trim.
                        str = str + S1 + "&" + Str1 + "#";

                    }
                    read1.Close();
                }
                // Trailing '#' removal works as in GetListSubProcessForTable; an empty roll
                // returns "".
                str = str.TrimEnd(new Char[] { '#' });
                return str;
            }
            catch (SqlException exSQL)
            {
                string sPath0 = Convert.ToString(numStep);
                throw new System.ApplicationException("GetListSubProcessForTable: " + sPath0 + " error.>>" + exSQL.Message);
            }

        }

        /// <summary>
        /// Получает строку с именами подпроцессов для отображения в таблице
        /// </summary>
        /// <param name="pConnectionString"></param>
        public static string GetListProcedureSubProcessForPageBP(string pConnectionString, Int64 pID_POST)
        {
            int numStep = 0;
            string str = "";
            try
            {
                numStep = 1;
                SqlConnection Conn = new SqlConnection(pConnectionString);
                // This variant filters by @parID_POST and reads both columns as strings, not as
                // string and Int64.
                SqlCommand Cmd = new SqlCommand("valtavanSP_Read_Roll_SUBPROCESS_FOR_PAGE_BP", Conn);
                Cmd.CommandType = CommandType.StoredProcedure;
                Cmd.Parameters.Add(new SqlParameter("@parID_POST", SqlDbType.BigInt, 8));
                Cmd.Parameters["@parID_POST"].Value = pID_POST;

                using (Conn)
                {
                    Conn.Open();
                    // Перебрать элементы таблицы. 
                    SqlDataReader read1 = Cmd.ExecuteReader();
                    while (read1.Read())
                    {
                        string S1 = read1.GetString(0);
                        string Str1 = read1.GetString(1);
                        // The pair format "first&second#" matches GetListSubProcessForExchange, so
                        // the two can be parsed by the same split on '#' and then '&'.
                        str = str + S1 + "&" + Str1 + "#";

                    }
                    read1.Close();
                }
                str = str.TrimEnd(new Char[] { '#' });
                return str;
            }
            catch (SqlException exSQL)
            {
                string sPath0 = Convert.ToString(numStep);
                throw new System.ApplicationException("GetListSubProcessForTable: " + sPath0 + " error.>>" + exSQL.Message);
            }

        }

        /// <summary>
        /// Чтение ролей для вывода в список
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <returns></returns>
        public static List<Cl_RowNameId> ReadRollPostForCombobox(string pConnectionString)
        {
            int numStep = 0;
            List<Cl_RowNameId> list = new List<Cl_RowNameId>();
            // As with the subprocess list, an id-0 caption entry comes first, followed by the rows
            // of valtavanSP_GET_LIST_POST as name and Int64 id.
            Cl_RowNameId item = new Cl_RowNameId();
            item.propNameObj = "Выбор роли";
            item.propIdObj = 0L;
            list.Add(item);
            try
            {
                numStep = 1;
                SqlConnection Conn = new SqlConnection(pConnectionString);
                SqlCommand Cmd = new SqlCommand("valtavanSP_GET_LIST_POST", Conn);
                Cmd.CommandType = CommandType.StoredProcedure;
                using (Conn)
                {
                    Conn.Open();
                    // Перебрать элементы таблицы. 
                    SqlDataReader read1 = Cmd.ExecuteReader();
                    while (read1.Read())
                    {
                        item = new Cl_RowNameId();
                        item.propNameObj = read1.GetString(0);
                        item.propIdObj = read1.GetInt64(1);
                        list.Add(item);
                    }
                    read1.Close();
                }
                return list;
            }
            catch (SqlException exSQL)
            {
                string sPath0 = Convert.ToString(numStep);
                throw new System.ApplicationException("ReadRollPostForCombobox: " + sPath0 + " error.>>" + exSQL.Message);
            }

        }

        /// <summary>
        /// Получение списка процедур входящих в подпроцесс
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pID_SUBPROCESS"></param>
        /// <returns></returns>
        public static List<Cl_RowNameId> GET_LIST_BP_FOR_SUBPROCESS(string pConnectionString, long pID_SUBPROCESS)
        {
            int numStep = 0;
            List<Cl_RowNameId> list = new List<Cl_RowNameId>();
            // The id-0 caption entry is part of the returned list; DELETE_SUBPROCESS_FOR_ID
            // iterates this list as is, so it also sees that entry.
            Cl_RowNameId item = new Cl_RowNameId();
            item.propNameObj = "Выбор процедуры";
            item.propIdObj = 0L;
            list.Add(item);
            try
            {
                numStep = 1;
                SqlConnection Conn = new SqlConnection(pConnectionString);
                SqlCommand Cmd = new SqlCommand("valtavanSP_GET_LIST_BP_BY_SUBPROCESS", Conn);
                Cmd.CommandType = CommandType.StoredProcedure;
                Cmd.Parameters.Add(new SqlParameter("@parID_SUBPROCESS", SqlDbType.BigInt, 8));
                // The subprocess id is the only filter passed to the procedure.
                Cmd.Parameters["@parID_SUBPROCESS"].Value = pID_SUBPROCESS;

                using (Conn)
                {
                    Conn.Open();
                    // Перебрать элементы таблицы. 
                    SqlDataReader read1 = Cmd.ExecuteReader();
                    while (read1.Read())
                    {
                        item = new Cl_RowNameId();
                        item.propNameObj = read1.GetString(0);
                        item.propIdObj = read1.GetInt64(1);
                        list.Add(item);
                    }
                    read1.Close();
                }
                return list;
            }
            catch (SqlException exSQL)
            {
                string sPath0 = Convert.ToString(numStep);
                throw new System.ApplicationException("GET_LIST_BP_FOR_SUBPROCESS: " + sPath0 + " error.>>" + exSQL.Message);
            }
        }

        /// <summary>
        /// Запись блоков операций для процедуры входящей в подпроцесс
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="P_lnID_BP"></param>
        /// <param name="sSendData"></param>
        /// <returns></returns>
        public static int PROC_INSERT_BO_FOR_SUB_PROCESS(string pConnectionString,
                                              Int64 P_lnID_BP, string sSendData)
        {
            // ierr only changes to 0 at the end of the try, and every failure is rethrown, so a
            // call that returns at all returns 0.
            int ierr = -99;
            int n;
            int numStep = 0;
            string sPath = "";
            string[] sLine;
            string[] stOper;
            try
            {
                numStep = 1;
                //Очистить атрибуты и блоки операции
                sPath = sSendData.Substring(9);
                // The first 9 characters of sSendData are skipped before splitting; a string
                // shorter than 9 makes Substring throw, which the outer catch wraps with step 1.
                // The rest is split on '*' into one record per block.
                sLine = sPath.Split('*');
                foreach (string s in sLine)
                {
                    // Each record is split on '=' into six fields in this order: type code, name,
                    // id, left, top, flag. A record with fewer than six fields throws
                    // IndexOutOfRangeException, which is wrapped like any other error.
                    string[] stOper2 = s.Split('=');
                    //=============================
                    string sKOD_TYPE_BO2 = stOper2[0];
                    string sNAME_BO2 = stOper2[1];
                    string sID_BO2 = stOper2[2];
                    string sPOS_LEFT2 = stOper2[3];
                    string sPOS_TOP2 = stOper2[4];
                    string sSYGN_Y2 = stOper2[5];

                    // The first pass parses the id, type code and flag, plus any coordinate
                    // without a '.', before deleting that record's attributes, so a bad value in
                    // record k stops the run before DELETE_BO_FOR_SUBPROCESS is reached.
                    // Attributes of records 0 to k-1 are already gone by then.
                    Int64 lnID_BO2 = Convert.ToInt64(sID_BO2);
                    Int32 lnKOD_TYPE_BO2 = Convert.ToInt32(sKOD_TYPE_BO2);
                    // строка проверяется до удаления старых блоков: признак и целые координаты - как при записи ниже
                    Convert.ToInt32(sSYGN_Y2);
                    // Coordinates with a '.' are not checked here; they are parsed only in the
                    // second loop, after the blocks have been deleted.
                    if (sPOS_LEFT2.IndexOf('.') == -1) Convert.ToInt32(sPOS_LEFT2);
                    if (sPOS_TOP2.IndexOf('.') == -1) Convert.ToInt32(sPOS_TOP2);
                    //удалить атрибуты экрана
                    DELETE_ATTR_BO_FOR_SUBPROCESS(pConnectionString, lnID_BO2, lnKOD_TYPE_BO2);
                }
                //Удалить блоки операции
                DELETE_BO_FOR_SUBPROCESS(pConnectionString, P_lnID_BP);
                //Начать сохранение
                numStep = 2;
                // Both delete steps run before this loop, so the attributes of every listed block
                // and all blocks of P_lnID_BP are cleared before any block is written again.
                foreach (string s in sLine)
                {
                    stOper = s.Split('=');
                    string sKOD_TYPE_BO = stOper[0];
                    string sNAME_BO = stOper[1];
                    string sID_BO = stOper[2];
                    string sPOS_LEFT = stOper[3];
                    string sPOS_TOP = stOper[4];
                    string sSYGN_Y = stOper[5];
                    // A fresh clOPERATION is built for each record, and the name is trimmed of
                    // surrounding spaces.
                    numStep = 3;
                    clOPERATION stOPERATION = new clOPERATION();
                    stOPERATION.propID_BO = Convert.ToInt64(sID_BO);
                    stOPERATION.propFK_ID_BP = P_lnID_BP;
                    stOPERATION.propNAME_BO = sNAME_BO.Trim();
                    stOPERATION.propKOD_TYPE_BO = Convert.ToInt32(sKOD_TYPE_BO);
                    stOPERATION.propSYGN_Y = Convert.ToInt32(sSYGN_Y);
                    //--------------------------------
                    char lcSymbol = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator[0];
                    Int32 lnIndex = sPOS_LEFT.IndexOf('.');
                    if (lnIndex > -1)
                    {
                        string Str1 = sPOS_LEFT.Replace('.', lcSymbol);
                        double lnCC1 = Convert.ToDouble(Str1);
                        // Math.Ceiling rounds up toward positive infinity before the int
                        // conversion, so 12.3 becomes 13 and -4.7 becomes -4; integer text without
                        // '.' is converted directly.
                        stOPERATION.propPOS_LEFT = Convert.ToInt32(Math.Ceiling(lnCC1));
                    }
                    else
                        stOPERATION.propPOS_LEFT = Convert.ToInt32(sPOS_LEFT);
                    //--------------------------------
                    Int32 lnIndex2 = sPOS_TOP.IndexOf('.');
                    if (lnIndex2 > -1)
                    {
                        string Str1 = sPOS_TOP.Replace('.', lcSymbol);
                        double lnCC1 = Convert.ToDouble(Str1);
                        // The top coordinate uses the same replacement and Ceiling rounding as the
                        // left one, so "7.01" is stored as 8.
                        stOPERATION.propPOS_TOP = Convert.ToInt32(Math.Ceiling(lnCC1));
                    }
                    else
                        stOPERATION.propPOS_TOP = Convert.ToInt32(sPOS_TOP);
                    //--------------------------------

                    stOPERATION.propDATE_CREATE = DateTime.Now;
                    // Step 4 covers the insert call; a negative return code is treated as a failed
                    // write.
                    numStep = 4;
                    n = INSERT_BO_PROC_SUBPROCESS(pConnectionString, stOPERATION);
                    stOPERATION = null;
                    // Blocks inserted earlier in the loop stay in the database when a later record
                    // fails, because each insert commits on its own connection.
                    if (n < 0)
                    {
                        System.Exception exc = new Exception("Ошибка записи в БД");
                        throw exc;
                    }

                }
                ierr = 0;
            }
            catch (Exception exc)
            {
                // Any exception is wrapped, including format, index and substring errors, with the
                // last numStep reached (1 to 4) in the message.
                string sPath0 = Convert.ToString(numStep);
                throw new System.ApplicationException("PROC_UPDATA_BO: " + sPath0 + " error.>>" + exc.Message);
            }
            return ierr;
        }

        /// <summary>
        /// Loads the ids of the blocks being sent into a receive table, then removes every block of
        /// P_lnID_BP that ReadBD.ReadRoll_NOT_ACTIVE_BO reports, attributes first and then the
        /// block row. The receive table is truncated at the start, so it only holds the ids from
        /// this call.
        /// </summary>
        public static int PROC_DELETE_NOT_ACTIV_BO_FOR_SUBPROCESS(string pConnectionString,
                                           Int64 P_lnID_BP, string sSendData)
        {
            // Удалить из таблицы временных данных информацию о принятых ранее БО,
            // которые не соответствуют выгружаемой процедуре
            int ierr = -99;
            int n;
            int numStep = 0;
            string sPath1 = "";
            string sPath2 = "";
            string[] sLine;
            try
            {
                numStep = 1;
                // The truncate has to come before the inserts below, or ids from an earlier call
                // would also count as active.
                WriteBD.TRUNCATE_TOPERATION_RECEIVE(pConnectionString);
                numStep = 2;
                // Unlike PROC_INSERT_BO_FOR_SUB_PROCESS, no prefix is skipped here; the whole
                // string is split on '*'.
                sLine = sSendData.Split('*');
                //копировать во временную таблицу информацию о выгружаемых БО
                foreach (string s in sLine)
                {
                    numStep = 3;
                    // Each record must contain '>', then "id", then 'l', then 't', in that order.
                    // For "x>yid42l10t20", the text after '>' is "yid42l10t20", the text after
                    // "id" is "42l10t20", and the characters before the first 'l' give the id
                    // "42".
                    int lnind3 = s.IndexOf('>');
                    string str1 = s.Substring(0, lnind3);
                    // If '>' is missing, IndexOf returns -1 and Substring(0, -1) throws. The same
                    // holds for a missing "id" or 'l', and the outer catch wraps it with step 3.
                    sPath1 = s.Substring(lnind3 + 1, s.Length - (lnind3 + 1));
                    int lnind = sPath1.IndexOf("id");
                    string str2 = sPath1.Substring(0, lnind);
                    sPath2 = sPath1.Substring(lnind + 2, sPath1.Length - (lnind + 2));

                    int lnind4 = sPath2.IndexOf('l');
                    string sID_BO = sPath2.Substring(0, lnind4);
                    sPath1 = sPath2.Substring(lnind4 + 1, sPath2.Length - (lnind4 + 1));
                    int lnind5 = sPath1.IndexOf('t');
                    string str3 = sPath1.Substring(0, lnind5);
                    // str3 is cut from the text after 'l', so in the example it is first "10" and
                    // then "20". It is not passed to the database; only the id is.
                    str3 = sPath1.Substring(lnind5 + 1, sPath1.Length - (lnind5 + 1));
                    numStep = 4;
                    // The id text must be a valid Int64; a failure is reported with step 4.
                    Int64 lnID_BO = Convert.ToInt64(sID_BO);
                    numStep = 5;
                    // Each parsed id is stored together with P_lnID_BP; a negative return code
                    // stops the loop with an exception, and ids already stored stay in the table.
                    n = WriteBD.INSERT_BO_TO_OPERATION_RECEIV(pConnectionString, lnID_BO, P_lnID_BP);
                    if (n < 0)
                    {
                        System.Exception exc = new Exception("Ошибка записи в БД");
                        throw exc;
                    }
                }

                // The list is read only after every id has been inserted, so the query sees the
                // full set sent by this call.
                List<CL_ID1_ID2> llist = ReadBD.ReadRoll_NOT_ACTIVE_BO(pConnectionString, P_lnID_BP);
                foreach (CL_ID1_ID2 itemB in llist)
                {
                    // propID1 is used as the block id for both deletes; the attributes of a block
                    // are removed before the block row itself.
                    Int64 lnID_BO = itemB.propID1;
                    Int64 lnCOD_ATTR = itemB.propID2;
                    //удалить атрибуты и блоки операции
                    WriteBD.DELETE_ATTR_OPERATION(pConnectionString, lnID_BO);
                    WriteBD.DELETE_OPERATION_FROM_TOPERATION(pConnectionString, lnID_BO);

                }
                // As in the insert method, reaching this line means success, and any failure
                // before it is rethrown, so the method returns 0 or throws.
                ierr = 0;
            }
            catch (Exception exc)
            {
                string sPath0 = Convert.ToString(numStep);
                throw new System.ApplicationException("PROC_DELETE_NOT_ACTIV_BO: " + sPath0 + " error.>>" + exc.Message);
            }
            return ierr;
        }


        /// <summary>
        /// Удаление соединений двух блоков процедуры
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pID_PROC"></param>
        public static void DELETE_CONNECT_PROC_FOR_SUB_PROCESS(string pConnectionString, Int64 pID_PROC)
        {
            // Removes all connectors stored under the given procedure id through one stored
            // procedure call; only SqlException is wrapped.
            SqlConnection Conn = new SqlConnection(pConnectionString);
            SqlCommand Cmd = new SqlCommand("valtavanSP_DELETE_CONNECT_FOR_SUBPROCESS", Conn);
            Cmd.CommandType = CommandType.StoredProcedure;
            Cmd.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parFK_ID_BP"].Value = pID_PROC;

            try
            {
                Conn.Open();
                Cmd.ExecuteNonQuery();  // выполнить хранимую процедуру
            }
            catch (SqlException exSql)
            {
                throw new System.ApplicationException("DELETE_CONNECT_PROC_FOR_SUB_PROCESS error. " + exSql.Message);
            }
            finally
            {
                Conn.Close();
            }

        }


        /// <summary>
        /// Запись коннекторов процедуры, входящей в подпроцесс
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="P_lnID_BP"></param>
        /// <param name="pSendDataConnnect"></param>
        /// <returns></returns>
        public static int INSERT_CONNECT_PROC_FOR_SUB_PROCESS(string pConnectionString,
                                            Int64 P_lnID_BP, string pSendDataConnnect)
        {
            // Returns 0 after every connector is written; any failure is rethrown with the step
            // reached, so -99 is never returned.
            int ierr = -99;
            int n;
            int numStep = 0;
            string[] stConnect;
            string[] sArr;
            try
            {
                numStep = 1;
                //по каждому из коннекторов заполнить структуру и засунуть в БД
                stConnect = pSendDataConnnect.Split('*');
                // Each '*'-separated record is one connector; every record is inserted as it is
                // parsed, so a failure leaves the earlier ones stored.
                foreach (string s in stConnect)
                {
                    numStep = 2;
                    // The ':' split is used only for the first five fields: id, type, start block
                    // id, end block id and flag. Fewer than five fields throws
                    // IndexOutOfRangeException.
                    sArr = s.Split(':');
                    numStep = 3;
                    clCONNECTION stCONNECTION = new clCONNECTION();
                    // KOD_CONNECT is set to 0 on the object; INSERT_CONNECT_FOR_SUBPROCESS does
                    // not send it to the procedure.
                    stCONNECTION.propKOD_CONNECT = 0L;
                    stCONNECTION.propID_CONNECT = Convert.ToInt64(sArr[0]);
                    stCONNECTION.propFK_ID_BP = P_lnID_BP;
                    stCONNECTION.propTYPE_CONNECT = Convert.ToInt32(sArr[1]);
                    stCONNECTION.propID_START_BO = Convert.ToInt64(sArr[2]);
                    stCONNECTION.propID_FIN_BO = Convert.ToInt64(sArr[3]);
                    stCONNECTION.propTAG_Y_N = Convert.ToInt32(sArr[4]);
                    // DATA_FIGURES is found by skipping five ':' one at a time, so extra colons
                    // stay in it. For "7:1:100:101:0:a:b" the steps give "1:100:101:0:a:b",
                    // "100:101:0:a:b", "101:0:a:b", "0:a:b", then "a:b". With only five fields
                    // ("7:1:100:101:0") the last IndexOf is -1 and the value becomes "0", the flag
                    // text.
                    int lnin1 = s.IndexOf(':');
                    string sdd1 = s.Substring(lnin1 + 1, s.Length - (lnin1 + 1));
                    int lnin2 = sdd1.IndexOf(':');
                    string sd2 = sdd1.Substring(lnin2 + 1, sdd1.Length - (lnin2 + 1));
                    int lnin3 = sd2.IndexOf(':');
                    string sd3 = sd2.Substring(lnin3 + 1, sd2.Length - (lnin3 + 1));
                    int lnin4 = sd3.IndexOf(':');
                    string sd4 = sd3.Substring(lnin4 + 1, sd3.Length - (lnin4 + 1));
                    int lnin5 = sd4.IndexOf(':');
                    string sd5 = sd4.Substring(lnin5 + 1, sd4.Length - (lnin5 + 1));
                    //-------
                    stCONNECTION.propDATA_FIGURES = sd5;
                    numStep = 4;
                    // A negative return code raises an exception, which the catch wraps with step
                    // 4.
                    n = INSERT_CONNECT_FOR_SUBPROCESS(pConnectionString, stCONNECTION);
                    stCONNECTION = null;
                    if (n < 0)
                    {
                        System.Exception exc = new Exception("Ошибка записи в БД");
                        throw exc;
                    }
                }
                ierr = 0;
            }
            catch (Exception exc)
            {
                string sPath0 = Convert.ToString(numStep);
                throw new System.ApplicationException("PROC_INSERT_CONNECT: " + sPath0 + " error.>>" + exc.Message);
            }
            return ierr;

        }


        /// <summary>
        /// Записать значения полей P_clConnect в запись CONNECTION 
        /// таблицы БД с ключом KOD_CONNECT
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="P_clCONNECTION"></param>
        /// <returns></returns>
        public static int INSERT_CONNECT_FOR_SUBPROCESS(string pConnectionString, clCONNECTION P_clCONNECTION)
        {
            int result = 0;
            // Создать подключение и команду
            SqlConnection Conn = new SqlConnection(pConnectionString);
            // Sends every connector field except KOD_CONNECT; DATA_FIGURES goes as VarChar with
            // size 1000.
            SqlCommand Cmd = new SqlCommand("valtavanSP_INSERT_CONNECT_FOR_SUBPROCESS", Conn);
            Cmd.CommandType = CommandType.StoredProcedure;
            Cmd.Parameters.Add(new SqlParameter("@parID_CONNECT", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_CONNECT"].Value = P_clCONNECTION.propID_CONNECT;
            Cmd.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parFK_ID_BP"].Value = P_clCONNECTION.propFK_ID_BP;
            Cmd.Parameters.Add(new SqlParameter("@parTYPE_CONNECT", SqlDbType.Int, 4));
            Cmd.Parameters["@parTYPE_CONNECT"].Value = P_clCONNECTION.propTYPE_CONNECT;
            Cmd.Parameters.Add(new SqlParameter("@parID_START_BO", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_START_BO"].Value = P_clCONNECTION.propID_START_BO;
            Cmd.Parameters.Add(new SqlParameter("@parID_FIN_BO", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_FIN_BO"].Value = P_clCONNECTION.propID_FIN_BO;
            Cmd.Parameters.Add(new SqlParameter("@parTAG_Y_N", SqlDbType.Int, 4));
            Cmd.Parameters["@parTAG_Y_N"].Value = P_clCONNECTION.propTAG_Y_N;
            Cmd.Parameters.Add(new SqlParameter("@parDATA_FIGURES", SqlDbType.VarChar, 1000));
            Cmd.Parameters["@parDATA_FIGURES"].Value = P_clCONNECTION.propDATA_FIGURES;
            // Получить значение, возвращенное через RETURN
            Cmd.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0,
                               ParameterDirection.Output, false, 0, 0, "RETURN_COD",
                               DataRowVersion.Default, null));

            try
            {
                Conn.Open();
                Cmd.ExecuteNonQuery();  // выполнить хранимую процедуру
            }
            catch (SqlException exSql)
            {
                throw new System.ApplicationException("INSERT_BO error. " + exSql.Message);
            }
            finally
            {
                Conn.Close();
            }
            // The return code is read from the output parameter after the connection closes;
            // callers treat a negative value as a failed write.
            result = (int)Cmd.Parameters["@parRETURN_COD"].Value;
            return result;
        }

        /// <summary>
        /// Удаление блоков операции процедуры для подпроцесса
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pID_PROC"></param>
        public static void DELETE_BO_FOR_SUBPROCESS(string pConnectionString, Int64 pID_PROC)
        {
            SqlConnection Conn = new SqlConnection(pConnectionString);
            // Deletes every block row stored under the procedure id in one call;
            // PROC_INSERT_BO_FOR_SUB_PROCESS runs it only after clearing each block's attributes.
            SqlCommand Cmd = new SqlCommand("valtavanSP_DELETE_BO_FOR_SUBPROCESS", Conn);
            Cmd.CommandType = CommandType.StoredProcedure;
            Cmd.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parFK_ID_BP"].Value = pID_PROC;

            try
            {
                Conn.Open();
                Cmd.ExecuteNonQuery();  // выполнить хранимую процедуру
            }
            catch (SqlException exSql)
            {
                throw new System.ApplicationException("DELETE_BO error. " + exSql.Message);
            }
            finally
            {
                Conn.Close();
            }

        }

        /// <summary>
        /// Удаление атрибутов блока операции для подпроцесса
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pID_BO"></param>
        /// <param name="pKOD_TYPE_BO"></param>
        public static void DELETE_ATTR_BO_FOR_SUBPROCESS(string pConnectionString, Int64 pID_BO, int pKOD_TYPE_BO)
        {
            SqlConnection Conn = new SqlConnection(pConnectionString);
            // Both the block id and its type code are passed, so the caller must parse the type
            // code from the record before this call.
            SqlCommand Cmd = new SqlCommand("valtavanSP_DELETE_ATTRIB_OPERATION_SUBPROCESS", Conn);
            Cmd.CommandType = CommandType.StoredProcedure;
            Cmd.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_BO"].Value = pID_BO;
            Cmd.Parameters.Add(new SqlParameter("@parKOD_TYPE_BO", SqlDbType.Int, 4));
            Cmd.Parameters["@parKOD_TYPE_BO"].Value = pKOD_TYPE_BO;

            try
            {
                Conn.Open();
                Cmd.ExecuteNonQuery();  // выполнить хранимую процедуру
            }
            catch (SqlException exSql)
            {
                throw new System.ApplicationException("DELETE_BO error. " + exSql.Message);
            }
            finally
            {
                Conn.Close();
            }

        }

        public static int INSERT_BO_PROC_SUBPROCESS(string pConnectionString, clOPERATION P_clOPERATION)
        {
            int result = 0;
            // Создать подключение и команду
            SqlConnection Conn = new SqlConnection(pConnectionString);
            // The name is given in square brackets; with CommandType.StoredProcedure this is a
            // quoted identifier for the same procedure.
            SqlCommand Cmd = new SqlCommand("[valtavanSP_INSERT_BO_PROC_SUBPROCESS]", Conn);
            Cmd.CommandType = CommandType.StoredProcedure;
            Cmd.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_BO"].Value = P_clOPERATION.propID_BO;
            Cmd.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parFK_ID_BP"].Value = P_clOPERATION.propFK_ID_BP;
            Cmd.Parameters.Add(new SqlParameter("@parNAME_BO", SqlDbType.VarChar, 500));
            Cmd.Parameters["@parNAME_BO"].Value = P_clOPERATION.propNAME_BO;
            Cmd.Parameters.Add(new SqlParameter("@parKOD_TYPE_BO", SqlDbType.Int, 4));
            Cmd.Parameters["@parKOD_TYPE_BO"].Value = P_clOPERATION.propKOD_TYPE_BO;
            Cmd.Parameters.Add(new SqlParameter("@parPOS_LEFT", SqlDbType.Int, 4));
            Cmd.Parameters["@parPOS_LEFT"].Value = P_clOPERATION.propPOS_LEFT;
            Cmd.Parameters.Add(new SqlParameter("@parPOS_TOP", SqlDbType.Int, 4));
            Cmd.Parameters["@parPOS_TOP"].Value = P_clOPERATION.propPOS_TOP;
            Cmd.Parameters.Add(new SqlParameter("@parSYGN_Y", SqlDbType.Int, 4));
            Cmd.Parameters["@parSYGN_Y"].Value = P_clOPERATION.propSYGN_Y;
            // DATE_CREATE is sent as SqlDbType.DateTime, so the DateTime.Now value set by the
            // caller is stored in that SQL type.
            Cmd.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            Cmd.Parameters["@parDATE_CREATE"].Value = P_clOPERATION.propDATE_CREATE;
            // Получить значение, возвращенное через RETURN
            Cmd.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0,
                               ParameterDirection.Output, false, 0, 0, "RETURN_COD",
                               DataRowVersion.Default, null));

            try
            {
                Conn.Open();
                Cmd.ExecuteNonQuery();  // выполнить хранимую процедуру
            }
            catch (SqlException exSql)
            {
                throw new System.ApplicationException("INSERT_BO error. " + exSql.Message);
            }
            finally
            {
                Conn.Close();
            }
            // As in the other inserts, the cast to int throws if the procedure leaves the output
            // as DBNull.
            result = (int)Cmd.Parameters["@parRETURN_COD"].Value;
            return result;
        }

        /// <summary>
        /// Получение кода типа блока операции для подпроцесса
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pID_BO"></param>
        /// <returns></returns>
        public static int GET_KOD_TYPE_BO_SUBP(string pConnectionString, Int64 pID_BO)
        {
            int result = 0;
            SqlConnection Conn = new SqlConnection(pConnectionString);
            // Создать объект SqlCommand и установить его свойства. 
            SqlCommand Cmd = new SqlCommand("valtavanSP_GET_KOD_TYPE_BO_SUBPROCESS", Conn);
            Cmd.CommandType = CommandType.StoredProcedure;
            Cmd.Parameters.Add(new SqlParameter("@parID_BO", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_BO"].Value = pID_BO;
            // Получить значение, возвращенное через RETURN
            Cmd.Parameters.Add(new SqlParameter("@parRETURN_TYPE_BO", SqlDbType.Int, 0,
                                ParameterDirection.Output, false, 0, 0, "RETURN_TYPE_BO",
                                DataRowVersion.Default, null));

            try
            {
                Conn.Open();
                Cmd.ExecuteNonQuery();   // выполнить хранимую процедуру
            }
            catch (SqlException exSql)
            {
                throw new System.ApplicationException("valtavanSP_GET_KOD_TYPE_BO error. " + exSql.Message);
            }
            finally
            {
                Conn.Close();
            }
            // The type code comes from the @parRETURN_TYPE_BO output parameter, read after the
            // connection is closed.
            result = (int)Cmd.Parameters["@parRETURN_TYPE_BO"].Value;
            return result;
        }

        /// <summary>
        /// Получить по КПП ID подпроцесса
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pID_PROC"></param>
        /// <returns></returns>
        public static Int64 GET_ID_SUBPROCESS_FOR_PROCEDURE(string pConnectionString, Int64 pID_PROC)
        {
            Int64 result = 0L;
            SqlConnection Conn = new SqlConnection(pConnectionString);
            SqlCommand Cmd = new SqlCommand("valtavanSP_Get_ID_SUBPROCESS_FOR_PROCEDURE", Conn);
            Cmd.CommandType = CommandType.StoredProcedure;
            Cmd.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_PROC"].Value = pID_PROC;
            Cmd.Parameters.Add(new SqlParameter("@parID_SUBPROCESS", SqlDbType.BigInt, 8,
                                ParameterDirection.Output, false, 0, 0, "ID_SUBPROCESS",
                                DataRowVersion.Default, null));

            try
            {
                Conn.Open();
                Cmd.ExecuteNonQuery();   // выполнить хранимую процедуру
            }
            catch (SqlException exSql)
            {
                throw new System.ApplicationException("valtavanSP_Get_ID_SUBPROCESS_FOR_PROCEDURE error. " + exSql.Message);
            }
            finally
            {
                Conn.Close();
            }
            // The subprocess id is an Int64 output parameter; the cast to long throws if the
            // procedure sets no value for the given procedure id.
            result = (long)Cmd.Parameters["@parID_SUBPROCESS"].Value;

            return result;
        }

        /// <summary>
        /// Удаление подпроцесса
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pID_SUBPROCESS"></param>
        public static void DELETE_SUBPROCESS_FOR_ID(string pConnectionString, Int64 pID_SUBPROCESS)
        {
            Int64 lnID_PROC;
            //Получить ID процедуры для того, чтобы ее удалить
            List<Cl_RowNameId> list = GET_LIST_BP_FOR_SUBPROCESS(pConnectionString, pID_SUBPROCESS);
            // The list begins with the id-0 caption entry, so DeleteSelectedProcSubprocess is
            // called with 0 first and then with each real procedure id, all before the subprocess
            // row is deleted.
            foreach (Cl_RowNameId itemA in list)
            {
                lnID_PROC = itemA.propIdObj;
                WriteBD.DeleteSelectedProcSubprocess(pConnectionString, lnID_PROC);
            }
            //Сейчас удалить подпроцесс
            SqlConnection Conn = new SqlConnection(pConnectionString);
            // The subprocess row is removed last. If deleting a procedure throws, this call is
            // never made, and procedures deleted before the failure stay deleted.
            SqlCommand Cmd = new SqlCommand("valtavanSP_DELETE_SUBPROCESS", Conn);
            Cmd.CommandType = CommandType.StoredProcedure;
            Cmd.Parameters.Add(new SqlParameter("@parID_SUB_PROCESS", SqlDbType.BigInt, 8));
            Cmd.Parameters["@parID_SUB_PROCESS"].Value = pID_SUBPROCESS;

            try
            {
                Conn.Open();
                Cmd.ExecuteNonQuery();  // выполнить хранимую процедуру
            }
            catch (SqlException exSql)
            {
                throw new System.ApplicationException("DELETE_SUBPROCESS_FOR_ID error. " + exSql.Message);
            }
            finally
            {
                Conn.Close();
            }
        }

    }
}

/*
 * Builds report tables for one simulation run of a process model, using SQL Server stored
 * procedures and the run's plan XML. A chain is a '='-separated string of process ids.
 * SELECT_LIST_EVENT_PROC_BY_TOKEN walks one token's processes from a start event to the process
 * that holds the finish event, GET_FULL_ROLL_PROC_CHAIN merges those walks across tokens, and
 * GET_LIST_PROC_ALL_CHAIN reads a chain straight from the database. The table builders resolve
 * each process to its role, keep one row per role, and compute load, labour hours and cost as
 * '='-separated row strings. The six-field rows of
 * UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW_AUX are the input of
 * CHAIN_MAKE_TABLE_LABOR_COST_NEW and CHAIN_MAKE_TABLE_LABOR_COST_MINUS_FACTOR. The class has no
 * fields and every method is static and opens its own connection, so calls share nothing except
 * the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Text;
using System.Data;
    
namespace GaldaZa
{
    public class Cl_MODEL_GRAF_CHAIN
    {
        //////////////////////////////////////////////////////////
        //
        public static string GET_FULL_ROLL_PROC_CHAIN(string pConnectionString, string pDATE_TIME_RUN, long pSTART_EVENT, long pFINISH_EVENT) 
        {
            // Merges the per-token process chains between pSTART_EVENT and pFINISH_EVENT into one
            // '='-separated list of distinct process ids, in the order each id is first met. For
            // example, token chains "5=7" and "5=8" give "5=7=8". int_N_otch is the step number
            // written into the wrapped error text; it is set to 1 before any work, so every
            // failure here reports step 1.
            int int_N_otch = 0;
            string s_ret_roll_proc_chain = "";
            string str_roll_proc = "";


            try
            {
                int_N_otch = 1; // Получить - равнозначные ветви

                // One token per row of the token query for the finish event. With no tokens the
                // loop is skipped and the method returns an empty string.
                List<int> iToken = CHAIN_GET_LIST_TOKEN_ON_FINISH(pConnectionString, pDATE_TIME_RUN, pFINISH_EVENT);
                foreach (int tokenItem in iToken)
                {
                    // Each call re-reads the plan XML and the token's rows, so the cost grows with
                    // the number of tokens.
                    str_roll_proc = SELECT_LIST_EVENT_PROC_BY_TOKEN(pConnectionString, pDATE_TIME_RUN, pSTART_EVENT, pFINISH_EVENT, tokenItem);
                        string[] arr_proc = str_roll_proc.Split('=');
                        foreach (string s_id_proc in arr_proc)
                        {
                            string s_vibor_id_proc = s_id_proc + "=";
                            // Both sides are wrapped in '=' so only whole ids match. With
                            // s_ret_roll_proc_chain = "12=" and id "2", the search is for "=2=" in
                            // "=12=", which finds nothing, so 2 is appended. A bare search for
                            // "2=" would have matched inside 12.
                            int int_pos_str = ("=" + s_ret_roll_proc_chain).IndexOf("=" + s_vibor_id_proc);
                            if (int_pos_str == -1)
                            {
                                // Every appended id keeps a trailing '=', which lets the
                                // containment test above match the last id too; the TrimEnd after
                                // the loop removes the one left at the end.
                                s_ret_roll_proc_chain = s_ret_roll_proc_chain + s_id_proc + "=";
                            }
                        }

                }

                //
                s_ret_roll_proc_chain = s_ret_roll_proc_chain.TrimEnd('=');
             }
            catch (Exception er)
            {
                // The catch takes every exception, including the ApplicationException thrown by
                // the called helpers, so their messages arrive nested behind this method's prefix.
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("GET_FULL_ROLL_PROC_CHAIN: " + s_N_OTCH + " error.>>" + er.Message);
            }
            /////////////////
            return s_ret_roll_proc_chain;
        }

        /// <summary>
        /// Builds a chain string straight from a stored procedure instead of walking tokens. Column
        /// 0 of each result row is read as a 64-bit integer and appended with '=' in row order.
        /// There is no duplicate check, so ids the query repeats stay repeated, and no rows gives
        /// an empty string.
        /// </summary>
        public static string GET_LIST_PROC_ALL_CHAIN(string pConnectionString, string ID_RUN, long pD_EVENT_FIN) 
        {
            int int_N_otch = 0;
            string s_ret_roll_proc_chain = "";
            
            try
            {
                int_N_otch = 1; // Получить - равнозначные ветви
                // The connection is created here but opened only inside the using block below,
                // which disposes it even if the reader throws.
                SqlConnection conn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_GET_LIST_PROC_ALL_CHAIN", conn);
                cmd.CommandType = CommandType.StoredProcedure;     //Указываем, что использовать будем хранимую процедуру
                // The run id is declared as VarChar(15); the parameter's Size caps how many
                // characters are sent.
                cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
                cmd.Parameters["@parID_RUN"].Value = ID_RUN;                // Присваиваем значения параметру процедуры
                //
                cmd.Parameters.Add(new SqlParameter("@parID_EVENT_FIN", SqlDbType.BigInt, 8));   // Определеяем входящий параметр
                cmd.Parameters["@parID_EVENT_FIN"].Value = pD_EVENT_FIN;                // Присваиваем значения параметру процедуры

                using (conn)
                {
                    conn.Open();
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // GetInt64 needs a non-NULL bigint in column 0. On NULL it throws
                        // SqlNullValueException, which is not a SqlException, so it leaves this
                        // method unwrapped.
                        long l_id_ROLE = reader.GetInt64(0);
                        s_ret_roll_proc_chain = s_ret_roll_proc_chain + System.Convert.ToString(l_id_ROLE) + "=";
                    }
                    reader.Close();
                }
                //Удаляем в конце строки разделитель
                s_ret_roll_proc_chain = s_ret_roll_proc_chain.TrimEnd('=');
            }
            catch (SqlException er)
            {
                // Only SqlException is caught and wrapped; other failures propagate as they are.
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("valtavanSP_GET_LIST_PROC_ALL_CHAIN: " + s_N_OTCH + " error.>>" + er.Message);
            }
            /////////////////
            return s_ret_roll_proc_chain;
        }

        /// <summary>
        /// Turns a chain of process ids into a numbered list of distinct roles. For each process it
        /// fetches the "#@$"-separated role record and keeps the first occurrence of each role id
        /// (field 2). It emits "n=field0=field1", where n counts only the rows kept. The record
        /// must have at least five fields, because fields 3 and 4 are read even though they are not
        /// written to the row.
        /// </summary>
        public static List<string> CHAIN_MAKE_TABLE_RESOURCE(string pConnectionString, string pDATE_TIME_RUN, long pSTART_EVENT, long pFINISH_EVENT, string ROLL_PROC_CHAIN)
        {
            int int_N_otch = 0;
            string s_ret_roll_proc_chain = "";
            List<string> UnitedList = new List<string>();


            try
            {
                int_N_otch = 1;      // Получить список ресурсов
                //
                string[] arrProc = ROLL_PROC_CHAIN.Split('=');
                int i_N_r = 0;
                // An empty chain splits into one empty element. Convert.ToInt64("") then throws
                // FormatException, which the catch below wraps with step 1.
                foreach (string s_id_proc in arrProc)
                {
                    long l_idProc = System.Convert.ToInt64(s_id_proc);
                    string s_name_vacancy_role = GET_NAME_VACANCY_ROLE_BY_ID_BP(pConnectionString, l_idProc);

                    //
                    string[] nRazd = { "#@$" };
                    // StringSplitOptions.None keeps empty fields, so field positions stay fixed
                    // even when a value in the record is empty.
                    string[] mass_name_vacancy_role = s_name_vacancy_role.Split(nRazd, StringSplitOptions.None);
                    //
                    string s_idRole = mass_name_vacancy_role[2];
                    string s_Pay_from_position = mass_name_vacancy_role[3];
                    string s_Pay_from_position_up = mass_name_vacancy_role[4];
                    string s_vibor_id_proc = s_idRole + "=";
                    // Deduplication is by role, not by process. Two processes served by the same
                    // role id produce one row, and that row's text comes from the first of them.
                    int int_pos_str = ("=" + s_ret_roll_proc_chain).IndexOf("=" + s_vibor_id_proc);
                    if (int_pos_str == -1)
                    {
                        // Такого ролика еще нет
                        //формируем сцепку уже записанных роликов для проверки
                        i_N_r = i_N_r + 1;
                        s_ret_roll_proc_chain = s_ret_roll_proc_chain + s_idRole + "=";
                        //
                        string s_text_row = Convert.ToString(i_N_r) + "=" + mass_name_vacancy_role[0] + "=" + mass_name_vacancy_role[1];
                        // Example: for processes 3, 4 and 5, where 3 and 5 share a role, the rows
                        // are "1=" plus the name and count of process 3, then "2=" plus those of
                        // process 4.
                        UnitedList.Add(s_text_row);

                    }
                }

            }
            catch (Exception er)
            {
                // Any exception, including FormatException and IndexOutOfRangeException from a
                // short record, is wrapped with this method's name.
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("CHAIN_MAKE_TABLE_RESOURCE: " + s_N_OTCH + " error.>>" + er.Message);
            }
            /////////////////
            return UnitedList;
        }

        /// <summary>
        /// Uses the same role walk as CHAIN_MAKE_TABLE_RESOURCE. For each new role it also asks
        /// GET_MODELING_ZAGRUZKA_ROLE_CHAIN for the role's load between the two events and turns it
        /// into a per-unit fraction of SPAN_STATIC_REGIM. Rows are "n=roleId=name=count=load", the
        /// same five-field shape that UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW produces.
        /// </summary>
        public static List<string> UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE(string pConnectionString, string pDATE_TIME_RUN, long pSTART_EVENT, long pFINISH_EVENT, string ROLL_PROC_CHAIN, int SPAN_STATIC_REGIM)
        {
            int int_N_otch = 0;
            string s_ret_roll_proc_chain = "";
            int int_vremya_statica = SPAN_STATIC_REGIM;

            List<string> UnitedList = new List<string>();

            try
            {
                int_N_otch = 1;      // Получить список ресурсов
                //
                string[] arrProc = ROLL_PROC_CHAIN.Split('=');
                int i_N_r = 0;
                foreach (string s_id_proc in arrProc)
                {
                    long l_idProc = System.Convert.ToInt64(s_id_proc);
                    // There is one stored-procedure round trip per process in the chain, made
                    // before the duplicate check, so repeated roles still cost a lookup.
                    string s_name_vacancy_role = GET_NAME_VACANCY_ROLE_BY_ID_BP(pConnectionString, l_idProc);
                    //
                    string[] nRazd = { "#@$" };
                    string[] mass_name_vacancy_role = s_name_vacancy_role.Split(nRazd, StringSplitOptions.None);
                    //
                    string s_vacancy = mass_name_vacancy_role[0];
                    string s_count_vacancy = mass_name_vacancy_role[1];
                    string s_idRole = mass_name_vacancy_role[2];
                    string s_vibor_id_proc = s_idRole + "=";
                    // Same '='-wrapped whole-id test as in GET_FULL_ROLL_PROC_CHAIN, so role 2 is
                    // still added after role 12 has been listed.
                    int int_pos_str = ("=" + s_ret_roll_proc_chain).IndexOf("=" + s_vibor_id_proc);
                    if (int_pos_str == -1)
                    {
                        // Такого ролика еще нет
                        i_N_r = i_N_r + 1;
                        // The role id and count must parse as integers. A FormatException from
                        // them is not caught by the SqlException handler and reaches the caller
                        // unwrapped.
                        s_ret_roll_proc_chain = s_ret_roll_proc_chain + s_idRole + "=";
                        //
                        long l_ID_ROLE = System.Convert.ToInt64(s_idRole);
                        //Формируем расчетные значения загрузки данной должности по данной последовательности
                        int int_zagruzka_rolic = GET_MODELING_ZAGRUZKA_ROLE_CHAIN(pConnectionString, pDATE_TIME_RUN, l_ID_ROLE, pSTART_EVENT, pFINISH_EVENT);
                        //
                        double d_empl_zagruzka_rolic = (s_count_vacancy == "0") ? 0 : System.Convert.ToDouble(int_zagruzka_rolic) / (System.Convert.ToInt32(s_count_vacancy) * int_vremya_statica);
                        // The load is the procedure value divided by (count × span): 7200 with
                        // count "2" and a span of 3600 gives 1. Only the literal count text "0"
                        // short-circuits to 0. The format keeps at most four decimals in the
                        // current culture, so 0.123456 prints as 0.1235.
                        string s_empl_zagruzka_rolic = String.Format("{0:0.####}", d_empl_zagruzka_rolic);
                        string s_text_row = Convert.ToString(i_N_r) + "=" + s_idRole + "=" + s_vacancy + "=" + s_count_vacancy + "=" + s_empl_zagruzka_rolic;
                        UnitedList.Add(s_text_row);
                    }
                }

            }
            catch (SqlException er)
            {
                // Only database errors get this method's prefix.
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE: " + s_N_OTCH + " error.>>" + er.Message);
            }
            /////////////////
            return UnitedList;
        }

        /// <summary>
        /// Asks one stored procedure for the whole load table instead of looping per process. The
        /// chain ids go in as a table-valued parameter, and each returned row becomes
        /// "n=roleId=name=count=load". NULL columns are replaced by 0, "-", 0 and 0. Rows keep the
        /// procedure's order and are not deduplicated here.
        /// </summary>
        public static List<string> UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW(string pConnectionString, string pID_RUN, long pPOINT_START_STATIC_MODE, long pPOINT_FINISH_STATIC_MODE, string ROLL_PROC_CHAIN)
        {
            int int_N_otch = 0;
            long l_ID_ROLE = 0;
            string s_POSITION_NAME = "";
            int int_COUNT_VACANCY = 0;
            int int_COUNT_ROLL = 0;
            int i_N_r = 0;

            int_N_otch = 1;      // Получить список ресурсов
            //
            string[] arrProc = ROLL_PROC_CHAIN.Split('=');
            //
            // Добавляем ID всех основных процессов
            // -----------------------------------------
            DataTable tableRole = new DataTable();
            // Column names, order and types must match the server table type dbo.ProcRunType,
            // since the DataTable is sent as its value. Every row carries H_KOD = 1.
            tableRole.Columns.Add("ID_PROC", typeof(System.Int64));
            tableRole.Columns.Add("H_KOD", typeof(System.Int32));

            tableRole.Clear();
            // This parsing runs before the try, so an empty or non-numeric id throws
            // FormatException straight to the caller. Duplicate ids become duplicate rows in the
            // table parameter.
            foreach (string s_issueIsspolID_ROLE in arrProc)
            {
                long lnID_PROC_factor = System.Convert.ToInt64(s_issueIsspolID_ROLE);
                tableRole.Rows.Add(lnID_PROC_factor, 1);
            }

            // Width of the steady-state window, in the units of the two points. It is the time
            // factor of the load denominator below.
            long interval = pPOINT_FINISH_STATIC_MODE - pPOINT_START_STATIC_MODE;

            List<string> UnitedList = new List<string>();
            try
            {
                int_N_otch = 1;
                SqlConnection conn2 = new SqlConnection(pConnectionString);
                SqlCommand cmd2 = new SqlCommand("DOC_MODEL_ZAGRUZKA_ROLE_CHAIN_NEW", conn2);
                cmd2.CommandType = CommandType.StoredProcedure;
                cmd2.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
                cmd2.Parameters["@parID_RUN"].Value = pID_RUN;
                cmd2.Parameters.Add(new SqlParameter("@parPOINT_START_STATIC_MODE", SqlDbType.BigInt, 8));
                cmd2.Parameters["@parPOINT_START_STATIC_MODE"].Value = pPOINT_START_STATIC_MODE;
                cmd2.Parameters.Add(new SqlParameter("@parPOINT_FINISH_STATIC_MODE", SqlDbType.BigInt, 8));
                cmd2.Parameters["@parPOINT_FINISH_STATIC_MODE"].Value = pPOINT_FINISH_STATIC_MODE;

                // Structured marks a table-valued parameter; TypeName names the server type that
                // the DataTable is sent as.
                cmd2.Parameters.Add(new SqlParameter("@ProcRun", System.Data.SqlDbType.Structured));
                cmd2.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
                cmd2.Parameters["@ProcRun"].Value = tableRole;

                using (conn2)
                {
                    conn2.Open();
                    SqlDataReader reader2 = cmd2.ExecuteReader();
                    while (reader2.Read())
                    {

                        // Each column is tested with IsDBNull before its typed getter, because
                        // GetInt64, GetString and GetInt32 throw on NULL.
                        if (reader2.IsDBNull(0))
                        {
                            l_ID_ROLE = 0;
                        }
                        else
                        {
                            l_ID_ROLE = reader2.GetInt64(0);
                        }
                        //
                        if (reader2.IsDBNull(1))
                        {
                            s_POSITION_NAME = "-";
                        }
                        else
                        {
                            s_POSITION_NAME = reader2.GetString(1);
                        }
                        //
                        if (reader2.IsDBNull(2))
                        {
                            int_COUNT_VACANCY = 0;
                        }
                        else
                        {
                            int_COUNT_VACANCY = reader2.GetInt32(2);
                        }
                        //
                        if (reader2.IsDBNull(3))
                        {
                            int_COUNT_ROLL = 0;
                        }
                        else
                        {
                            int_COUNT_ROLL = reader2.GetInt32(3);
                        }
                        //
                        //Формируем расчетные значения загрузки данной должности по данной последовательности
                        double d_empl_zagruzka_rolic = (int_COUNT_VACANCY == 0) ? 0 : System.Convert.ToDouble(int_COUNT_ROLL) / (int_COUNT_VACANCY * interval);
                        // The load is int_COUNT_ROLL divided by (int_COUNT_VACANCY × interval):
                        // 1800 with 2 units over an interval of 3600 gives 0.25. Zero units
                        // short-circuits to 0. Up to six decimals are kept, so one third prints as
                        // 0.333333.
                        string s_empl_zagruzka_rolic = String.Format("{0:0.######}", d_empl_zagruzka_rolic);
                        //
                        //
                        i_N_r = i_N_r + 1;
                        // n counts every row read, starting at 1. A name containing '=' would
                        // shift the fields for any reader that splits the row on '='.
                        string s_text_row = Convert.ToString(i_N_r) + "=" + Convert.ToString(l_ID_ROLE) + "=" + s_POSITION_NAME + "=" + Convert.ToString(int_COUNT_VACANCY) + "=" + s_empl_zagruzka_rolic;
                        UnitedList.Add(s_text_row);

                    }
                    reader2.Close();
                }
            }
            catch (SqlException er)
            {
                // Wraps only database errors; the catch also covers the reader loop.
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW: " + s_N_OTCH + " error.>>" + er.Message);
            }

            return UnitedList;
        }
        ///////////////////
        public static List<string> UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW_AUX(string pConnectionString, string pID_RUN, long pPOINT_START_STATIC_MODE, long pPOINT_FINISH_STATIC_MODE, long ID_FINISH_EVENT)
        {
            // Reads the load table for a chain ending at ID_FINISH_EVENT from a second stored
            // procedure and emits six-field rows "n=roleId=name=count=sumInz=load". The loop
            // variables live outside the loop, but each branch assigns every one of them on every
            // row, so no value carries over from the previous row. CHAIN_MAKE_TABLE_LABOR_COST_NEW
            // and CHAIN_MAKE_TABLE_LABOR_COST_MINUS_FACTOR split these rows by position.
            int int_N_otch = 0;
            long l_ID_ROLE = 0;
            string s_POSITION_NAME = "";
            int int_COUNT_VACANCY = 1;
            int int_COUNT_ROLL = 0;
            int i_N_r = 0;
            int int_COUNT_ROLL_Sum_INZ = 0;
            double d_Zagruzka_End = 0;
            string s_Zagruzka_End = "";

            int_N_otch = 1;      // Получить список ресурсов
            //

            long interval = pPOINT_FINISH_STATIC_MODE - pPOINT_START_STATIC_MODE;

            List<string> UnitedList = new List<string>();
            try
            {
                int_N_otch = 1;      // Получить список ресурсов
                //
                SqlConnection conn2 = new SqlConnection(pConnectionString);
                // Sends the finish event and the window but no process list, unlike the _NEW
                // variant, which sends the chain as a table parameter.
                SqlCommand cmd2 = new SqlCommand("DOC_MODEL_ZAGRUZKA_ROLE_CHAIN_BEST", conn2);
                // SqlCommand counts CommandTimeout in seconds, so this allows the procedure 600
                // seconds instead of the default 30.
                cmd2.CommandTimeout = 600;
                cmd2.CommandType = CommandType.StoredProcedure;
                cmd2.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
                cmd2.Parameters["@parID_RUN"].Value = pID_RUN;
                cmd2.Parameters.Add(new SqlParameter("@parPOINT_START_STATIC_MODE", SqlDbType.BigInt, 8));
                cmd2.Parameters["@parPOINT_START_STATIC_MODE"].Value = pPOINT_START_STATIC_MODE;
                cmd2.Parameters.Add(new SqlParameter("@parPOINT_FINISH_STATIC_MODE", SqlDbType.BigInt, 8));
                cmd2.Parameters["@parPOINT_FINISH_STATIC_MODE"].Value = pPOINT_FINISH_STATIC_MODE;
                cmd2.Parameters.Add(new SqlParameter("@parID_EVENT_FINISH", SqlDbType.BigInt, 8));
                cmd2.Parameters["@parID_EVENT_FINISH"].Value = ID_FINISH_EVENT;


                using (conn2)
                {
                    conn2.Open();
                    //
                    SqlDataReader reader2 = cmd2.ExecuteReader();
                    while (reader2.Read())
                    {
                        //
                        if (reader2.IsDBNull(0))
                        {
                            l_ID_ROLE = 0;
                        }
                        else
                        {
                            l_ID_ROLE = reader2.GetInt64(0);
                        }
                        //
                        if (reader2.IsDBNull(1))
                        {
                            s_POSITION_NAME = "-";
                        }
                        else
                        {
                            s_POSITION_NAME = reader2.GetString(1);
                        }
                        //
                        if (reader2.IsDBNull(2))
                        {
                            int_COUNT_VACANCY = 1;
                        }
                        else
                        {
                            int_COUNT_VACANCY = reader2.GetInt32(2);
                        }
                        // A NULL or zero unit count becomes 1, so this column never shows 0. The
                        // non-AUX variant keeps 0 and short-circuits the load instead.
                        if (int_COUNT_VACANCY == 0)
                        {
                            int_COUNT_VACANCY = 1;
                        }
                        //
                        if (reader2.IsDBNull(3))
                        {
                            int_COUNT_ROLL_Sum_INZ = 0;
                        }
                        else
                        {
                            int_COUNT_ROLL_Sum_INZ = reader2.GetInt32(3);
                        }
                        //
                        if (reader2.IsDBNull(4))
                        {
                            int_COUNT_ROLL = 0;
                        }
                        else
                        {
                            int_COUNT_ROLL = reader2.GetInt32(4);
                        }
                        //
                        //Формируем расчетные значения загрузки данной должности по данной последовательности
                        d_Zagruzka_End = int_COUNT_ROLL / (System.Convert.ToDouble(int_COUNT_ROLL_Sum_INZ) * System.Convert.ToDouble(interval));
                        // The load divides int_COUNT_ROLL by (int_COUNT_ROLL_Sum_INZ × interval)
                        // in double arithmetic: 900 over 1 × 3600 gives 0.25. The unit count plays
                        // no part here. A zero sum does not throw; it gives Infinity, or NaN when
                        // int_COUNT_ROLL is also 0, and that text goes into the row.
                        s_Zagruzka_End = String.Format("{0:0.######}", d_Zagruzka_End);
                        //
                        i_N_r = i_N_r + 1;
                        // Field order matters: index 3 is the unit count, 4 the sum and 5 the
                        // load, which is how the labour-cost methods read it back.
                        string s_text_row = Convert.ToString(i_N_r) + "=" + Convert.ToString(l_ID_ROLE) + 
                            "=" + s_POSITION_NAME + "=" + Convert.ToString(int_COUNT_VACANCY) + "=" + 
                            Convert.ToString(int_COUNT_ROLL_Sum_INZ) + "=" + s_Zagruzka_End;
                        UnitedList.Add(s_text_row);

                    }
                    reader2.Close();
                }
            }
            catch (SqlException er)
            {
                // Wraps only database errors, including those raised while reading rows.
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW_AUX: " + s_N_OTCH + " error.>>" + er.Message);
            }

            return UnitedList;
        }
        //////////////////////
        public static List<string> CHAIN_MAKE_TABLE_ZAGRUZKA(string pConnectionString, string pDATE_TIME_RUN, long pSTART_EVENT, long pFINISH_EVENT, string ROLL_PROC_CHAIN, int SPAN_STATIC_REGIM)
        {
            // Uses the same role walk and load formula as
            // UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE, but shows the load as a percentage and
            // drops the role id from the row: "n=name=count=load%".
            int int_N_otch = 0;
            string s_ret_roll_proc_chain = "";
            int int_vremya_statica = SPAN_STATIC_REGIM;

            List<string> UnitedList = new List<string>();

            try
            {
                int_N_otch = 1;      // Получить список ресурсов
                //
                string[] arrProc = ROLL_PROC_CHAIN.Split('=');
                int i_N_r = 0;
                foreach (string s_id_proc in arrProc)
                {
                    long l_idProc = System.Convert.ToInt64(s_id_proc);
                    // The lookup runs for every process, including those whose role is already
                    // listed.
                    string s_name_vacancy_role = GET_NAME_VACANCY_ROLE_BY_ID_BP(pConnectionString, l_idProc);
                    //
                    string[] nRazd = { "#@$" };
                    string[] mass_name_vacancy_role = s_name_vacancy_role.Split(nRazd, StringSplitOptions.None);
                    //
                    string s_vacancy = mass_name_vacancy_role[0];
                    string s_count_vacancy = mass_name_vacancy_role[1];
                    string s_idRole = mass_name_vacancy_role[2];
                    string s_vibor_id_proc = s_idRole + "=";
                    int int_pos_str = ("=" + s_ret_roll_proc_chain).IndexOf("=" + s_vibor_id_proc);
                    if (int_pos_str == -1)
                    {
                        // Такого ролика еще нет
                        i_N_r = i_N_r + 1;
                        s_ret_roll_proc_chain = s_ret_roll_proc_chain + s_idRole + "=";
                        //
                        long l_ID_ROLE = System.Convert.ToInt64(s_idRole);
                        //Формируем расчетные значения загрузки данной должности по данной последовательности
                        int int_zagruzka_rolic = GET_MODELING_ZAGRUZKA_ROLE_CHAIN(pConnectionString, pDATE_TIME_RUN, l_ID_ROLE, pSTART_EVENT, pFINISH_EVENT);
                        //
                        double d_empl_zagruzka_rolic = (s_count_vacancy == "0") ? 0 : (System.Convert.ToDouble(int_zagruzka_rolic) / (System.Convert.ToInt32(s_count_vacancy) * int_vremya_statica)) * 100;
                        // The fraction is multiplied by 100 before formatting: a load of 1800 for
                        // one unit over a span of 3600 gives 50, printed as "50%". Four decimals
                        // are kept, so 12.345678 prints as 12.3457.
                        string s_empl_zagruzka_rolic = String.Format("{0:0.####}", d_empl_zagruzka_rolic);
                        s_empl_zagruzka_rolic = s_empl_zagruzka_rolic + "%";
                        string s_text_row = Convert.ToString(i_N_r) + "=" + s_vacancy + "=" + s_count_vacancy + "=" + s_empl_zagruzka_rolic;
                        UnitedList.Add(s_text_row);
                    }
                }

            }
            catch (SqlException er)
            {
                // Only database errors are wrapped; a FormatException from parsing an id or a
                // count leaves the method unchanged.
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("CHAIN_MAKE_TABLE_ZAGRUZKA: " + s_N_OTCH + " error.>>" + er.Message);
            }
            /////////////////
            return UnitedList;
        }
        //
        public static List<string> CHAIN_MAKE_LIST_ZAGRUZKA_AUX(string pConnectionString, string pDATE_TIME_RUN, long pSTART_EVENT, long pFINISH_EVENT, string ROLL_PROC_CHAIN, int SPAN_STATIC_REGIM)
        {
            // Produces a plain role-to-load list rather than a display table. Each distinct role
            // gives "roleId=load", with the same unscaled fraction as
            // UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE and no row number or totals.
            int int_N_otch = 0;
            string s_ret_roll_proc_chain = "";
            int int_vremya_statica = SPAN_STATIC_REGIM;

            List<string> UnitedList = new List<string>();

            try
            {
                int_N_otch = 1;      // Получить список ресурсов
                //
                string[] arrProc = ROLL_PROC_CHAIN.Split('=');
                int i_N_r = 0;
                foreach (string s_id_proc in arrProc)
                {
                    long l_idProc = System.Convert.ToInt64(s_id_proc);
                    string s_name_vacancy_role = GET_NAME_VACANCY_ROLE_BY_ID_BP(pConnectionString, l_idProc);
                    //
                    string[] nRazd = { "#@$" };
                    string[] mass_name_vacancy_role = s_name_vacancy_role.Split(nRazd, StringSplitOptions.None);
                    //
                    string s_vacancy = mass_name_vacancy_role[0];
                    string s_count_vacancy = mass_name_vacancy_role[1];
                    string s_idRole = mass_name_vacancy_role[2];
                    string s_vibor_id_proc = s_idRole + "=";
                    // Role ids are wrapped in '=' for the test, as in GET_FULL_ROLL_PROC_CHAIN, so
                    // role 2 is still added after role 12.
                    int int_pos_str = ("=" + s_ret_roll_proc_chain).IndexOf("=" + s_vibor_id_proc);
                    if (int_pos_str == -1)
                    {
                        // Такого ролика еще нет
                        i_N_r = i_N_r + 1;
                        s_ret_roll_proc_chain = s_ret_roll_proc_chain + s_idRole + "=";
                        //
                        long l_ID_ROLE = System.Convert.ToInt64(s_idRole);
                        //Формируем расчетные значения загрузки данной должности по данной последовательности
                        int int_zagruzka_rolic = GET_MODELING_ZAGRUZKA_ROLE_CHAIN(pConnectionString, pDATE_TIME_RUN, l_ID_ROLE, pSTART_EVENT, pFINISH_EVENT);
                        //
                        double d_empl_zagruzka_rolic = (s_count_vacancy == "0") ? 0 : (System.Convert.ToDouble(int_zagruzka_rolic) / (System.Convert.ToInt32(s_count_vacancy) * int_vremya_statica));
                        // Four decimals in the current culture: a load of 5400 for 2 units over a
                        // span of 3600 gives 0.75.
                        string s_empl_zagruzka_rolic = String.Format("{0:0.####}", d_empl_zagruzka_rolic);
                        string s_text_row = s_idRole + "=" + s_empl_zagruzka_rolic;
                        UnitedList.Add(s_text_row);
                    }
                }

            }
            catch (SqlException er)
            {
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("CHAIN_MAKE_TABLE_ZAGRUZKA: " + s_N_OTCH + " error.>>" + er.Message);
            }
            /////////////////
            return UnitedList;
        }
        /////////////////////
        public static List<string> CHAIN_MAKE_TABLE_LABOR_COST(string pConnectionString, string pDATE_TIME_RUN, long pSTART_EVENT, long pFINISH_EVENT, string ROLL_PROC_CHAIN, List<Cl_List_IdRole_Loading_level> Roll_IdRole_Loading_level,
            long TIME_START_CHAIN, long TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN, long TIME_POINT_EXIT_FROM_STATIC_CHAIN, long TIME_FINISH_CHAIN)
        {
            // Computes labour hours and cost for each distinct role of the chain, then adds a
            // totals row. Hours come from the steady-state interval, the role's level in
            // Roll_IdRole_Loading_level, its unit count and the count from
            // GET_CHAIN_COUNT_VIX_EVENT_FOR_ROLE. Cost is hours times the mean of the two pay
            // fields divided by 164. Rows are "n=name=units=hours=cost".
            int int_N_otch = 0;
            string s_ret_roll_proc_chain = "";
            //
            long TIME_INTERVAL_JOB = TIME_POINT_EXIT_FROM_STATIC_CHAIN - TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN;


            List<string> UnitedList = new List<string>();

            try
            {
                int_N_otch = 1;      // Получить список ролей

                //
                string[] arrProc = ROLL_PROC_CHAIN.Split('=');
                int i_N_r = 0;
                // Totals accumulate only over kept roles and use the already rounded values, so
                // the totals row adds up to the printed rows.
                int int_sum_inzender = 0;
                double double_sum_stoimost = 0;
                double double_sum_trud = 0;
                foreach (string s_id_proc in arrProc)
                {
                    long l_idProc = System.Convert.ToInt64(s_id_proc);
                    string s_name_vacancy_role = GET_NAME_VACANCY_ROLE_BY_ID_BP(pConnectionString, l_idProc);
                    //
                    string[] nRazd = { "#@$" };
                    string[] mass_name_vacancy_role = s_name_vacancy_role.Split(nRazd, StringSplitOptions.None);
                    //
                    string s_vacancy = mass_name_vacancy_role[0];
                    string s_count_vacancy = mass_name_vacancy_role[1];
                    string s_idRole = mass_name_vacancy_role[2];
                    string s_Pay_from_position = mass_name_vacancy_role[3];
                    string s_Pay_from_position_up = mass_name_vacancy_role[4];
                    string s_vibor_id_proc = s_idRole + "=";
                    int int_pos_str = ("=" + s_ret_roll_proc_chain).IndexOf("=" + s_vibor_id_proc);
                    if (int_pos_str == -1)
                    {
                        // Такого ролика еще нет
                        i_N_r = i_N_r + 1;
                        s_ret_roll_proc_chain = s_ret_roll_proc_chain + s_idRole + "=";
                        //
                        long l_ID_ROLE = System.Convert.ToInt64(s_idRole);
                        //Получить число входов задачи за время ее выполения
                        int int_crabotali_zad = GET_CHAIN_COUNT_VIX_EVENT_FOR_ROLE(pConnectionString, pDATE_TIME_RUN, pSTART_EVENT, pFINISH_EVENT, l_ID_ROLE);
                        //
                        Cl_List_IdRole_Loading_level pItem = Roll_IdRole_Loading_level.Find(item => item.IdRole == l_ID_ROLE);
                        // Find returns null when no entry has this IdRole. Reading Loading_level
                        // then throws NullReferenceException, which the SqlException handler does
                        // not catch, so the list must hold every role of the chain.
                        double dbl_Loading_level = pItem.Loading_level;

                        //Формируем расчетные значения трудоемкости данной должности по данной последовательности
                        double double_jobtime_rolic = System.Convert.ToDouble(TIME_INTERVAL_JOB / System.Convert.ToDouble(3600)) * dbl_Loading_level * System.Convert.ToDouble(s_count_vacancy) / System.Convert.ToDouble(int_crabotali_zad);

                        // Hours = interval / 3600 × level × units / event count. Interval 7200,
                        // level 0.5, 2 units and 4 events give 2 × 0.5 × 2 / 4 = 0.5. The value is
                        // rounded to two decimals before it is printed and summed.
                        double_jobtime_rolic = Math.Round(double_jobtime_rolic, 2);
                        string s_jobtime_rolic = Convert.ToString(double_jobtime_rolic);
                        //
                        //
                        double dbl_FZP_sr = (System.Convert.ToDouble(s_Pay_from_position) + System.Convert.ToDouble(s_Pay_from_position_up)) / 2;
                        // Hourly rate: pay amounts 30000 and 40000 give a mean of 35000, and 35000
                        // / 164 ≈ 213.41.
                        double dbl_FZP_one_chas = dbl_FZP_sr / 164;
                        //
                        double double_stoi_rabot = double_jobtime_rolic * dbl_FZP_one_chas;
                        // Cost uses the rounded hours, 0.5 × 213.41 ≈ 106.71, and is rounded again
                        // to two decimals.
                        double_stoi_rabot = Math.Round(double_stoi_rabot, 2);
                        string s_stoi_rabot = Convert.ToString(double_stoi_rabot);
                        //
                        double_sum_trud = double_sum_trud + double_jobtime_rolic;
                        int_sum_inzender = int_sum_inzender + Convert.ToInt32(s_count_vacancy);
                        double_sum_stoimost = double_sum_stoimost + double_stoi_rabot;
                        //

                        string s_text_row = Convert.ToString(i_N_r) + "=" + s_vacancy + "=" + s_count_vacancy + "=" + s_jobtime_rolic + "=" + s_stoi_rabot;
                        UnitedList.Add(s_text_row);
                    }
                }

                string s_int_sum_inzender = Convert.ToString(int_sum_inzender);
                string s_double_sum_trud = Convert.ToString(double_sum_trud);
                string s_double_sum_stoimost = Convert.ToString(double_sum_stoimost);
                // The totals row is numbered with the count of roles rather than a dash. It keeps
                // the five-field layout of the data rows, and Convert.ToString prints the sums at
                // full precision in the current culture.
                string s_text_row_sum = Convert.ToString(i_N_r) + "=" + "Итого:" + "=" + s_int_sum_inzender + "=" + s_double_sum_trud + "=" + s_double_sum_stoimost;
                UnitedList.Add(s_text_row_sum);

            }
            catch (SqlException er)
            {
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("CHAIN_MAKE_TABLE_LABOR_COST: " + s_N_OTCH + " error.>>" + er.Message);
            }
            /////////////////
            return UnitedList;
        }
        ///
        public static List<string> CHAIN_MAKE_TABLE_LABOR_COST_NEW(string pConnectionString, string pDATE_TIME_RUN, long pFINISH_EVENT, List<string> United_List_ZAGRUZKA,
            long TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN, long TIME_POINT_EXIT_FROM_STATIC_CHAIN, double par_dbAVG_TIME_EXEC_CHAIN)
        {
            // Builds the labour-cost table from rows already in the six-field layout of
            // UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW_AUX, so the only database call per row
            // is the pay lookup. The payment label and the hours formula depend on whether the
            // role has exactly one unit. Cost is hours times the mean pay divided by 164. Rows are
            // "n=name=label=sumInz=hours=cost".
            int int_N_otch = 0;
            //
            List<string> tableLaborCost = new List<string>();
            int int_sum_inzender = 0;
            double double_sum_stoimost = 0;
            double double_sum_trud = 0;

            try
            {
                int_N_otch = 1;      // Получить зарплату
                //
                foreach (string item_United_List_ZAGRUZKA in United_List_ZAGRUZKA)
                {
                    // Fields are taken by position after splitting on '=', so every row needs at
                    // least six fields. A shorter row throws IndexOutOfRangeException, which the
                    // SqlException handler does not catch.
                    string[] arrItem = item_United_List_ZAGRUZKA.Split('=');
                    string ss_num = arrItem[0];
                    string s_id = arrItem[1];
                    string s_name = arrItem[2];
                    string s_COUNT_VACANCY = arrItem[3];
                    string s_COUNT_ROLL_Sum_INZ = arrItem[4];
                    string s_Zagruzka_End = arrItem[5];
                    //
                    long l_ID_ROLE = System.Convert.ToInt64(s_id);
                    // The pay reply is split on '=' and its first two fields are read as the two
                    // pay amounts; both must parse as doubles in the current culture.
                    string returnStr = Cl_REPORT_AUX_DOP.GET_PAY_ROLE(pConnectionString, l_ID_ROLE);
                    //
                    string[] ArrPay = returnStr.Split('=');
                    string money_pay_from_position = ArrPay[0];
                    string money_pay_from_position_up = ArrPay[1];
                    //
                    double dS_Zagruzka_End = System.Convert.ToDouble(s_Zagruzka_End);
                    //
                    // Вид оплаты зависит от числа штатных единиц
                    string s_type_pay = "";
                    int iCOUNT_VACANCY = System.Convert.ToInt32(s_COUNT_VACANCY);
                    double double_jobtime_rolic = 0;
                    // Exactly one unit gives the label "Повременная" and hours = average time /
                    // 3600 × sumInz. Any other count gives "Сдельная", and the load is multiplied
                    // in as well. With an average of 1800 and sumInz 4, one unit gives 2 hours;
                    // three units with load 0.25 give 0.5 × 0.25 × 4 = 0.5 hours.
                    if (iCOUNT_VACANCY == 1)
                    {
                        s_type_pay = "Повременная";
                        double_jobtime_rolic = par_dbAVG_TIME_EXEC_CHAIN / System.Convert.ToDouble(3600) * System.Convert.ToDouble(s_COUNT_ROLL_Sum_INZ);
                    }
                    else
                    {
                        s_type_pay = "Сдельная";
                        double_jobtime_rolic = par_dbAVG_TIME_EXEC_CHAIN / System.Convert.ToDouble(3600) * dS_Zagruzka_End * System.Convert.ToDouble(s_COUNT_ROLL_Sum_INZ);
                    }
                    // Hours and cost are rounded to six decimals, and those rounded values are
                    // what the totals add up.
                    double_jobtime_rolic = Math.Round(double_jobtime_rolic, 6);
                    string s_jobtime_rolic = String.Format("{0:0.######}", double_jobtime_rolic);

                    //                
                    double dbl_FZP_sr = (System.Convert.ToDouble(money_pay_from_position_up) + System.Convert.ToDouble(money_pay_from_position)) / 2;
                    // The hourly divisor 164 is the same as in the other labour-cost methods.
                    double dbl_FZP_one_chas = dbl_FZP_sr / 164;
                    //
                    double double_stoi_rabot = double_jobtime_rolic * dbl_FZP_one_chas;
                    double_stoi_rabot = Math.Round(double_stoi_rabot, 6);
                    string s_stoi_rabot = String.Format("{0:0.######}", double_stoi_rabot);

                    //
                    double_sum_trud = double_sum_trud + double_jobtime_rolic;
                    // The middle total sums the sumInz field (index 4), not the unit count.
                    int_sum_inzender = int_sum_inzender + Convert.ToInt32(s_COUNT_ROLL_Sum_INZ);
                    double_sum_stoimost = double_sum_stoimost + double_stoi_rabot;
                    //
                    string s_text_row = ss_num + "=" + s_name + "=" + s_type_pay + "=" + s_COUNT_ROLL_Sum_INZ + "=" + s_jobtime_rolic + "=" + s_stoi_rabot;
                    tableLaborCost.Add(s_text_row);
                }
                //
                string s_int_sum_inzender = Convert.ToString(int_sum_inzender);
                string s_double_sum_trud = Convert.ToString(double_sum_trud);
                string s_double_sum_stoimost = Convert.ToString(double_sum_stoimost);
                // The totals row has six fields like the data rows, with "-" in the number and
                // payment-label columns.
                string s_text_row_sum = "-" + "=" + "Итого:" + "=" + "-" + "=" + s_int_sum_inzender + "=" + s_double_sum_trud + "=" + s_double_sum_stoimost;
                tableLaborCost.Add(s_text_row_sum);
            }
            catch (SqlException er)
            {
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("CHAIN_MAKE_TABLE_LABOR_COST_NEW: " + s_N_OTCH + " error.>>" + er.Message);
            }

            return tableLaborCost;
        }
        //
        public static List<string> CHAIN_MAKE_TABLE_LABOR_COST_MINUS_FACTOR_OLD(string pConnectionString, string pDATE_TIME_RUN, long pSTART_EVENT, long pFINISH_EVENT, string ROLL_PROC_CHAIN)
        {
            // Measures its own timing through Cl_MODEL_AUXILIARY: the working interval is the
            // GET_SPAN_MODELING_CHAIN value minus the enter and exit spans. It then walks the
            // chain like CHAIN_MAKE_TABLE_LABOR_COST but without a loading level, so hours =
            // interval / 3600 × units / event count. Spans of 10800, 1800 and 1800 give 7200, and
            // 2 units with 4 events then give 2 × 2 / 4 = 1 hour.
            int int_N_otch = 0;
            string s_ret_roll_proc_chain = "";
            //
            int TIME_START_CHAIN = Cl_MODEL_AUXILIARY.GET_SPAN_MODELING_CHAIN(pConnectionString, pDATE_TIME_RUN, pSTART_EVENT, pFINISH_EVENT);
            // These span calls run before the try, so their failures reach the caller without this
            // method's prefix.
            int TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN = Cl_MODEL_AUXILIARY.GET_SPAN_ENTER_TO_STATIC_CHAIN(pConnectionString, pDATE_TIME_RUN, pSTART_EVENT, pFINISH_EVENT);
            int TIME_POINT_EXIT_FROM_STATIC_CHAIN = Cl_MODEL_AUXILIARY.GET_SPAN_EXIT_FROM_STATIC_CHAIN(pConnectionString, pDATE_TIME_RUN, pSTART_EVENT, pFINISH_EVENT);
            //
            int int_TIME_INTERVAL_JOB = TIME_START_CHAIN - TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN - TIME_POINT_EXIT_FROM_STATIC_CHAIN;


            List<string> UnitedList = new List<string>();

            try
            {
                int_N_otch = 1;      // Получить список ролей

                //
                string[] arrProc = ROLL_PROC_CHAIN.Split('=');
                int i_N_r = 0;
                int int_sum_inzender = 0;
                double double_sum_stoimost = 0;
                double double_sum_trud = 0;
                foreach (string s_id_proc in arrProc)
                {
                    long l_idProc = System.Convert.ToInt64(s_id_proc);
                    string s_name_vacancy_role = GET_NAME_VACANCY_ROLE_BY_ID_BP(pConnectionString, l_idProc);
                    //
                    string[] nRazd = { "#@$" };
                    string[] mass_name_vacancy_role = s_name_vacancy_role.Split(nRazd, StringSplitOptions.None);
                    //
                    string s_vacancy = mass_name_vacancy_role[0];
                    string s_count_vacancy = mass_name_vacancy_role[1];
                    string s_idRole = mass_name_vacancy_role[2];
                    string s_Pay_from_position = mass_name_vacancy_role[3];
                    string s_Pay_from_position_up = mass_name_vacancy_role[4];
                    string s_vibor_id_proc = s_idRole + "=";
                    // Role-level dedup with '='-wrapped ids, as in the other chain walks.
                    int int_pos_str = ("=" + s_ret_roll_proc_chain).IndexOf("=" + s_vibor_id_proc);
                    if (int_pos_str == -1)
                    {
                        // Такого ролика еще нет
                        i_N_r = i_N_r + 1;
                        s_ret_roll_proc_chain = s_ret_roll_proc_chain + s_idRole + "=";
                        //
                        long l_ID_ROLE = System.Convert.ToInt64(s_idRole);
                        //Получить число входов задачи за время ее выполения
                        int int_crabotali_zad = GET_CHAIN_COUNT_VIX_EVENT_FOR_ROLE(pConnectionString, pDATE_TIME_RUN, pSTART_EVENT, pFINISH_EVENT, l_ID_ROLE);

                        //Формируем расчетные значения трудоемкости данной должности по данной последовательности
                        double double_jobtime_rolic = System.Convert.ToDouble(int_TIME_INTERVAL_JOB / System.Convert.ToDouble(3600)) * System.Convert.ToDouble(s_count_vacancy) / System.Convert.ToDouble(int_crabotali_zad);
                        //

                        double_jobtime_rolic = Math.Round(double_jobtime_rolic, 2);
                        string s_jobtime_rolic = Convert.ToString(double_jobtime_rolic);
                        //
                        //
                        double dbl_FZP_sr = (System.Convert.ToDouble(s_Pay_from_position) + System.Convert.ToDouble(s_Pay_from_position_up)) / 2;
                        double dbl_FZP_one_chas = dbl_FZP_sr / 164;
                        //
                        double double_stoi_rabot = double_jobtime_rolic * dbl_FZP_one_chas;
                        // Cost is computed from hours already rounded to two decimals and is
                        // rounded again, matching CHAIN_MAKE_TABLE_LABOR_COST.
                        double_stoi_rabot = Math.Round(double_stoi_rabot, 2);
                        string s_stoi_rabot = Convert.ToString(double_stoi_rabot);
                        //
                        double_sum_trud = double_sum_trud + double_jobtime_rolic;
                        int_sum_inzender = int_sum_inzender + Convert.ToInt32(s_count_vacancy);
                        double_sum_stoimost = double_sum_stoimost + double_stoi_rabot;
                        //

                        string s_text_row = Convert.ToString(i_N_r) + "=" + s_vacancy + "=" + s_count_vacancy + "=" + s_jobtime_rolic + "=" + s_stoi_rabot;
                        UnitedList.Add(s_text_row);
                    }
                }

                string s_int_sum_inzender = Convert.ToString(int_sum_inzender);
                string s_double_sum_trud = Convert.ToString(double_sum_trud);
                string s_double_sum_stoimost = Convert.ToString(double_sum_stoimost);
                // Totals row in the same five-field layout as CHAIN_MAKE_TABLE_LABOR_COST,
                // numbered with the count of roles.
                string s_text_row_sum = Convert.ToString(i_N_r) + "=" + "Итого:" + "=" + s_int_sum_inzender + "=" + s_double_sum_trud + "=" + s_double_sum_stoimost;
                UnitedList.Add(s_text_row_sum);

            }
            catch (SqlException er)
            {
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("CHAIN_MAKE_TABLE_LABOR_COST_MINUS_FACTOR: " + s_N_OTCH + " error.>>" + er.Message);
            }
            /////////////////
            return UnitedList;
        }
        ///
        public static List<string> CHAIN_MAKE_TABLE_LABOR_COST_MINUS_FACTOR(string pConnectionString, string pDATE_TIME_RUN, long pFINISH_EVENT, List<string> United_List_ZAGRUZKA,
            long TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN, long TIME_POINT_EXIT_FROM_STATIC_CHAIN, double par_dbAVG_TIME_EXEC_CHAIN)
        {
            // Variant of CHAIN_MAKE_TABLE_LABOR_COST_NEW without the load factor and without the
            // payment-label column. Every role gets hours = average time / 3600 × unit count,
            // whatever the count. Rows are "n=name=units=hours=cost" and end with a
            // "-=Итого:=units=hours=cost" totals row.
            int int_N_otch = 0;
            //
            List<string> tableLaborCost = new List<string>();
            int int_sum_inzender = 0;
            double double_sum_stoimost = 0;
            double double_sum_trud = 0;

            try
            {
                int_N_otch = 1;      // Получить зарплату
                //
                foreach (string item_United_List_ZAGRUZKA in United_List_ZAGRUZKA)
                {
                    // Only the first five fields are read, so rows from
                    // UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW_AUX fit; a row with fewer than
                    // five fields throws an IndexOutOfRangeException that is not wrapped.
                    string[] arrItem = item_United_List_ZAGRUZKA.Split('=');
                    string ss_num = arrItem[0];
                    string s_id = arrItem[1];
                    string s_name = arrItem[2];
                    string s_COUNT_VACANCY = arrItem[3];
                    string s_COUNT_ROLL_Sum_INZ = arrItem[4];
                    //
                    long l_ID_ROLE = System.Convert.ToInt64(s_id);
                    // The pay reply must have at least two '='-separated numeric fields, as in
                    // CHAIN_MAKE_TABLE_LABOR_COST_NEW.
                    string returnStr = Cl_REPORT_AUX_DOP.GET_PAY_ROLE(pConnectionString, l_ID_ROLE);
                    //
                    string[] ArrPay = returnStr.Split('=');
                    string money_pay_from_position = ArrPay[0];
                    string money_pay_from_position_up = ArrPay[1];
                    //
                    double dbl_s_COUNT_ROLL_Sum_INZ = System.Convert.ToDouble(s_COUNT_ROLL_Sum_INZ);

                    //
                    //
                    double double_jobtime_rolic = (System.Convert.ToDouble(par_dbAVG_TIME_EXEC_CHAIN / (System.Convert.ToDouble(3600))) * System.Convert.ToDouble(s_COUNT_VACANCY));
                    // An average of 5400 with 2 units gives 5400 / 3600 × 2 = 3 hours, kept to six
                    // decimals.
                    double_jobtime_rolic = Math.Round(double_jobtime_rolic, 6);
                    string s_jobtime_rolic = String.Format("{0:0.######}", double_jobtime_rolic);

                    //                
                    double dbl_FZP_sr = (System.Convert.ToDouble(money_pay_from_position_up) + System.Convert.ToDouble(money_pay_from_position)) / 2;
                    double dbl_FZP_one_chas = dbl_FZP_sr / 164;
                    //
                    double double_stoi_rabot = double_jobtime_rolic * dbl_FZP_one_chas;
                    double_stoi_rabot = Math.Round(double_stoi_rabot, 6);
                    string s_stoi_rabot = String.Format("{0:0.######}", double_stoi_rabot);

                    //
                    double_sum_trud = double_sum_trud + double_jobtime_rolic;
                    // The units total sums the unit count (field 3), where the _NEW variant sums
                    // field 4.
                    int_sum_inzender = int_sum_inzender + Convert.ToInt32(s_COUNT_VACANCY);
                    double_sum_stoimost = double_sum_stoimost + double_stoi_rabot;
                    //
                    string s_text_row = ss_num + "=" + s_name + "=" + s_COUNT_VACANCY + "=" + s_jobtime_rolic + "=" + s_stoi_rabot;
                    tableLaborCost.Add(s_text_row);
                }
                //
                string s_int_sum_inzender = Convert.ToString(int_sum_inzender);
                string s_double_sum_trud = Convert.ToString(double_sum_trud);
                string s_double_sum_stoimost = Convert.ToString(double_sum_stoimost);
                string s_text_row_sum = "-" + "=" + "Итого:" + "=" + s_int_sum_inzender + "=" + s_double_sum_trud + "=" + s_double_sum_stoimost;
                tableLaborCost.Add(s_text_row_sum);
            }
            catch (SqlException er)
            {
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("CHAIN_MAKE_TABLE_LABOR_COST_MINUS_FACTOR: " + s_N_OTCH + " error.>>" + er.Message);
            }

            return tableLaborCost;
        }
        //
        public static List<string> CHAIN_MAKE_TABLE_COUNT_FIN_EVENT_FOR_REPORT(string pConnectionString, string pDATE_TIME_RUN)
        {
            // Lists the end points of the plan: output events (type "out") whose Name matches no
            // input event (type "in") anywhere in the plan XML. For each one it asks the database
            // how many times that event finished in the run and emits "n=name=count". A
            // "-=Итого:=sum" row follows.
            int int_N_otch = 0;
            //Число завершения событий         
            List<string> Table_count_fin_event = new List<string>();
            
            string s_text_name_process = "";
            //
            s_text_name_process = ReadBD.READ_PLAN_PROCESS_RUN_BY_DATE_TIME(pConnectionString, pDATE_TIME_RUN);
            // Parsing happens before the try, so malformed plan text throws XmlException to the
            // caller unwrapped.
            XElement s_xml_doc = XElement.Parse(s_text_name_process);
            IEnumerable<XElement> proc1;

            try
            {
                int_N_otch = 1;  //Получить все события
                //
                //
                int int_n = 0;
                int int_sum_N = 0;
                //Только события с вихода процессов
                proc1 = from elem_out_event in s_xml_doc.Descendants("event")
                        where (string)elem_out_event.Attribute("type") == "out"
                        select elem_out_event;
                foreach (var items in proc1)
                {
                    
                    // Attribute(...).Value throws NullReferenceException if an out event lacks
                    // Name or id, and the id must parse as a 64-bit integer.
                    string NameOutEvent = items.Attribute("Name").Value;
                    long l_idEventOut = System.Convert.ToInt64(items.Attribute("id").Value);
                    //Есть ли вход с таким наименованием
                    IEnumerable<XElement> proc2 = from elem_in_event in s_xml_doc.Descendants("event")
                                                  where (string)elem_in_event.Attribute("type") == "in" &&
                                                  (string)elem_in_event.Attribute("Name") == NameOutEvent
                                                  select elem_in_event;
                    // Matching is by exact Name text. The inner query rescans every event for each
                    // out event, so the work grows with the square of the event count.
                    if (proc2.Count() <= 0)
                    {
                        //Входа нет
                        int int_count_fin_events = GET_COUNT_FIN_EVENT_FOR_REPORT(pConnectionString, pDATE_TIME_RUN, l_idEventOut);
                        //
                        string str = Convert.ToString(int_count_fin_events);
                        //
                        int_n = int_n + 1;
                        string s_stroka = Convert.ToString(int_n) + "=" + NameOutEvent + "=" + str;
                        Table_count_fin_event.Add(s_stroka);                        
                        //
                        int_sum_N = int_sum_N + int_count_fin_events;                         
                        //
                    }
                }

                // The total adds the counts of the listed events only; with none listed the table
                // holds just the "-=Итого:=0" row.
                string s_int_sum_N = Convert.ToString(int_sum_N);
                string s_text_row_sum = "-" + "=" + "Итого:" + "=" + s_int_sum_N;
                Table_count_fin_event.Add(s_text_row_sum);
            }
            catch (SqlException er)
            {
                string s_n_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("CHAIN_MAKE_TABLE_COUNT_FIN_EVENT_FOR_REPORT: " + s_n_OTCH + " error.>>" + er.Message);
            }
            /////////////////
            return Table_count_fin_event;
        }
        /// <summary>
        /// ////////////////////////////////////////////////////////////////
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pDATE_TIME_RUN"></param>
        /// <param name="pSTART_EVENT"></param>
        /// <param name="pFINISH_EVENT"></param>
        /// <returns></returns>
        public static int GET_MODELING_CHAIN(string pConnectionString,
             string pDATE_TIME_RUN, long pSTART_EVENT, long pFINISH_EVENT)
        {
            // For each token of the finish event, this reads the token's event rows, locates the
            // process that owns pSTART_EVENT and builds a list of process marks from the plan XML,
            // the same steps SELECT_LIST_EVENT_PROC_BY_TOKEN takes.
            int int_ret = 0;
            int int_N_otch = 0;

            string s_text_name_process = "";
            s_text_name_process = ReadBD.READ_PLAN_PROCESS_RUN_BY_DATE_TIME(pConnectionString, pDATE_TIME_RUN);
            string str_vibor_id_proc = "";
            
            // The token list is read before the try, so its ApplicationException is not
            // re-prefixed by this method.
            List<int> List_tok = CHAIN_GET_LIST_TOKEN_ON_FINISH(pConnectionString, pDATE_TIME_RUN, pFINISH_EVENT);
            try
            {
                int_N_otch = 1;  //Получить все события
                XElement s_xml_doc = XElement.Parse(s_text_name_process);
                foreach (int int_tok in List_tok)
                {
                    //получим матрицу список событий список ролей
                    List<Cl_EventProcChain> listEP = CHAIN_GET_LIST_EVENT_PROC_ROLE_BY_TOKEN(pConnectionString, pDATE_TIME_RUN, int_tok);
                    
                    //Получить ID_PROC процесса определить с какого процесса начинать просчет
                    Cl_EventProcChain item_out_event = listEP.Where(elem_in => elem_in.propID_EVENT == pSTART_EVENT).Single();
                    // Single() above requires exactly one row for pSTART_EVENT in the token; none
                    // or several rows throw InvalidOperationException, which the catch wraps with
                    // step 1.
                    long lnID_PROC_start = item_out_event.propID_PROC;
                    string s_vibor_id_proc = Convert.ToString(lnID_PROC_start);

                    //
                    string s_vibor_id_proc1 = s_vibor_id_proc + "=";
                    int int_pos_str = str_vibor_id_proc.IndexOf(s_vibor_id_proc1);
                    if (int_pos_str == -1)
                    {
                        str_vibor_id_proc = str_vibor_id_proc + s_vibor_id_proc + "=";
                    }

                    IEnumerable<XElement> proc1 = from elEvent in s_xml_doc.Descendants("event")
                        where (string)elEvent.Attribute("idp") == s_vibor_id_proc &&
                        (string)elEvent.Attribute("type") == "out"
                        select elEvent;

                    foreach (var items in proc1)
                    {
                        long THIS_EVENT_ID = System.Convert.ToInt64(items.Attribute("id").Value);

                        if (THIS_EVENT_ID == pFINISH_EVENT)
                        {
                            break;
                        }
                    }


                    //Формируем метки для процессов
                    List<Cl_PROC_MARK> MarkProc = new List<Cl_PROC_MARK>();
                    foreach (Cl_EventProcChain itemEPC in listEP) 
                    {
                        long lnID_PROC = itemEPC.propID_PROC;
                        string sIdProcForEvent = Convert.ToString(lnID_PROC);

                        // Single() demands exactly one proc element with this id in the XML. The
                        // mark is the id attribute of that element's parent, parsed as an int.
                        var eventProcEoe = s_xml_doc.Descendants("proc").Where(elProc => (string)elProc.Attribute("id") == sIdProcForEvent).Single();

                        XElement common_part = null;
                        common_part = eventProcEoe.Parent;

                        string sMark = common_part.Attribute("id").Value;
                        int i_mark = Convert.ToInt32(sMark);

                        Cl_PROC_MARK pProcMark = new Cl_PROC_MARK();
                        pProcMark.Id_Proc = lnID_PROC;
                        pProcMark.mark = i_mark;
                        
                        MarkProc.Add(pProcMark);

                    }
                    //сортируем
                    MarkProc = MarkProc.OrderBy(x => x.mark).ToList();
                    //
                    //


                }
            }
            catch (Exception er)
            {
                string s_n_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("GET_MODELING_CHAIN: " + s_n_OTCH + " error.>>" + er.Message);
            }
            /////////////////
            return int_ret;
        }

        /// <summary>
        /// Returns the int tokens the database lists for pFINISH_EVENT in the run, in row order;
        /// column 0 must be a non-NULL int. An empty list makes the callers that loop over it
        /// produce nothing.
        /// </summary>
        public static List<int> CHAIN_GET_LIST_TOKEN_ON_FINISH(string pConnectionString,
           string pDATE_TIME_RUN, long pFINISH_EVENT)
        {
            int int_N_otch = 0;
            List<int> tble_tok = new List<int>();
            //
            try
            {

                int_N_otch = 1;  //Получить все маркеры для прицеленного события            
                //
                SqlConnection conn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_CHAIN_GET_LIST_TOKEN_ON_FINISH", conn);
                cmd.CommandType = CommandType.StoredProcedure;     //Указываем, что использовать будем хранимую процедуру
                
                // The run id is passed as VarChar(15), as in every procedure call in this class
                // that takes a run id.
                cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
                cmd.Parameters["@parID_RUN"].Value = pDATE_TIME_RUN;
                //
                cmd.Parameters.Add(new SqlParameter("@parID_EVENT_FIN", SqlDbType.BigInt, 8));   // Определеяем входящий параметр
                cmd.Parameters["@parID_EVENT_FIN"].Value = pFINISH_EVENT;


                using (conn)
                {
                    conn.Open();
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        //
                        int iTOK = reader.GetInt32(0);
                        tble_tok.Add(iTOK);
                    }
                    reader.Close();
                }
            }
            catch (SqlException er)
            {
                string sn_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("CHAIN_GET_LIST_TOKEN_ON_FINISH: " + sn_OTCH + " error.>>" + er.Message);
            }

            return tble_tok;
        }
        //////
        ///
        public static List<Cl_EventProcChain> CHAIN_GET_LIST_EVENT_PROC_ROLE_BY_TOKEN(string pConnectionString,
           string pDATE_TIME_RUN, int pToken)
        {
            // Loads one token's rows as Cl_EventProcChain objects: event id, process id and role
            // id as bigint, then the process name. Callers that build process lists deduplicate
            // the process ids taken from these rows.
            int int_N_otch = 0;
            List<Cl_EventProcChain> list_TblEPC = new List<Cl_EventProcChain>();
            //         
            try
            {
                int_N_otch = 1;  //Получить все события           
                //
                SqlConnection conn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_CHAIN_GET_LIST_EVENT_PROC_ROLE_BY_TOKEN", conn);
                cmd.CommandType = CommandType.StoredProcedure;     //Указываем, что использовать будем хранимую процедуру           
                cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
                cmd.Parameters["@parID_RUN"].Value = pDATE_TIME_RUN;
                //
                cmd.Parameters.Add(new SqlParameter("@parID_TOKEN", SqlDbType.Int, 4));   // Определеяем входящий параметр
                cmd.Parameters["@parID_TOKEN"].Value = pToken;


                using (conn)
                {
                    conn.Open();
                    SqlDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        //
                        Cl_EventProcChain pEventProcChain = new Cl_EventProcChain();
                        pEventProcChain.propID_EVENT = reader.GetInt64(0);
                        pEventProcChain.propID_PROC = reader.GetInt64(1);
                        pEventProcChain.propID_ROLE = reader.GetInt64(2);
                        // GetString throws on a NULL name, and that exception is not a
                        // SqlException, so it is not wrapped.
                        pEventProcChain.propNAME_PROC = reader.GetString(3);
                        //
                        list_TblEPC.Add(pEventProcChain);
                    }
                    reader.Close();
                }
            }
            catch (SqlException er)
            {
                string s_N_OTCH = Convert.ToString(int_N_otch);
                throw new System.ApplicationException("CHAIN_GET_LIST_EVENT_PROC_ROLE_BY_TOKEN: " + s_N_OTCH + " error.>>" + er.Message);
            }

            return list_TblEPC;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pDATE_TIME_RUN"></param>
        /// <param name="pSTART_EVENT"></param>
        /// <param name="pFINISH_EVENT"></param>
        /// <param name="pToken"></param>
        /// <returns></returns>
        public static string SELECT_LIST_EVENT_PROC_BY_TOKEN(string pConnectionString,
            string pDATE_TIME_RUN, long pSTART_EVENT, long pFINISH_EVENT, int pToken)
        {
            // Walks one token's processes in plan order. Each distinct process gets the mark of
            // its parent element in the plan XML, and the list is sorted by mark. Ids are then
            // appended from the start process onward until a process that contains the finish
            // event. Example: marks 10→1, 11→2 and 12→3, with the start in 11 and the finish in
            // 12, give "11=12". If no later process holds the finish event, every process from the
            // start to the end of the sorted list is included.
            string str_roll_proc = "";
            //
            string s_text_name_process = "";
            // Nothing here is inside try/catch, so XML, lookup and database errors reach the
            // caller as they are; GET_FULL_ROLL_PROC_CHAIN wraps them.
            s_text_name_process = ReadBD.READ_PLAN_PROCESS_RUN_BY_DATE_TIME(pConnectionString, pDATE_TIME_RUN);
            XElement s_xml_doc = XElement.Parse(s_text_name_process);
            //
            
            List<Cl_EventProcChain> list_TblEPC = CHAIN_GET_LIST_EVENT_PROC_ROLE_BY_TOKEN(pConnectionString, pDATE_TIME_RUN, pToken);
            //получим матрицу список событий список ролей
            //Получить ID_PROC процесса определить с какого процесса начинать просчет
            Cl_EventProcChain item_out_event = list_TblEPC.Where(elem_in => elem_in.propID_EVENT == pSTART_EVENT).Single();
            // Single() needs exactly one row for pSTART_EVENT in this token, otherwise it throws
            // InvalidOperationException.
            long lnID_PROC_start = item_out_event.propID_PROC;
            string s_vibor_id_proc = Convert.ToString(lnID_PROC_start);

            //Формируем метки для процессов
            List<Cl_PROC_MARK> MarkProc = new List<Cl_PROC_MARK>();
            string s_id_proc_m = "";
            foreach (Cl_EventProcChain itemEPC in list_TblEPC) 
            {
                long lnID_PROC = itemEPC.propID_PROC;
                string sIdProcForEvent = Convert.ToString(lnID_PROC);
                // Seen ids are kept in s_id_proc_m with ';' after each, and the search string is
                // prefixed with ';', so process 2 is not mistaken for the tail of 12: searching
                // for ";2;" in ";12;" fails.
                string sIdProcTTT = sIdProcForEvent + ";";
                //сформируем список встречающихся процессов раньше условия выбора чтоб не выбралась чаща встречающаясь дважды
                int pos_id_1 = (";" + s_id_proc_m).IndexOf(";" + sIdProcTTT);
                // Only the first row of each process produces a mark, so a process listed on
                // several rows appears once in the walk.
                if (pos_id_1 == -1)
                {
                    s_id_proc_m = s_id_proc_m + sIdProcForEvent + ";";
                    //
                    var eventProcEoe = s_xml_doc.Descendants("proc").Where(elProc => (string)elProc.Attribute("id") == sIdProcForEvent).Single();

                    XElement common_part = null;
                    // The proc id must occur exactly once in the XML (Single), and its parent must
                    // exist and carry an integer id attribute, which becomes the mark.
                    common_part = eventProcEoe.Parent;
                    //
                    string sMark = common_part.Attribute("id").Value;
                    int i_mark = Convert.ToInt32(sMark);
                    //
                    Cl_PROC_MARK pProcMark = new Cl_PROC_MARK();
                    pProcMark.Id_Proc = lnID_PROC;
                    pProcMark.mark = i_mark;
                    //
                    MarkProc.Add(pProcMark);
                }
            }
            //сортируем
            MarkProc = MarkProc.OrderBy(x => x.mark).ToList();
            
            //проверим успешен ли условный переход                
            int bln_vixod_if = 0;
            // OrderBy is stable, so processes with equal marks keep the order of their first rows.
            // Once the start process is met the flag stays 1, so every later process is appended
            // and those sorted before the start are skipped.
            foreach (Cl_PROC_MARK item in MarkProc)
            {                
                long lnID_PROC = item.Id_Proc;
                if (lnID_PROC_start == lnID_PROC)
                {
                    //Если ид процесса совпадает с начальным процессом теперь берем следующие процессы
                    bln_vixod_if = 1;
                }
                if (bln_vixod_if == 1)
                {
                    //
                    string sIdProcTTT = Convert.ToString(lnID_PROC);
                    str_roll_proc = str_roll_proc + sIdProcTTT + "=";
                    //
                    string sFINISH_EVENT = Convert.ToString(pFINISH_EVENT);
                    //ищем в процессе событие  и если так то выходим
                    var pProcRecord = s_xml_doc.Descendants("event").Where(elEvent =>(string)elEvent.Attribute("idp") == sIdProcTTT && (string)elEvent.Attribute("id") == sFINISH_EVENT);
                    int iCnt = pProcRecord.Count();
                    // The test matches an event whose idp is this process and whose id is
                    // pFINISH_EVENT. The process holding it has already been appended, so it
                    // becomes the last id of the chain.
                    if (iCnt > 0)
                    {
                        //Заканчиваем досрочно
                        break;
                    }
                }
            }
            //
            //Удаляем в конце строки разделитель
            str_roll_proc = str_roll_proc.TrimEnd('=');
            //

            return str_roll_proc;
        }
        /// <summary>
        /// Получить название должности и кол-во штатных единиц
        /// </summary>
        /// <param name="connectionString">строка выполнения запроса</param>
        /// <param name="ID_Proc">Идентификатор блока процесса</param>
        /// <returns></returns>                         

        public static string GET_NAME_VACANCY_ROLE_BY_ID_BP(string connectionString, long ID_Proc)
        {
            // Returns the role record of a process block as one string from an output parameter.
            // Callers split it on "#@$" and read position 0 as a name, 1 as a count, 2 as the role
            // id, and 3 and 4 as the two pay amounts.
            string s_ret_value = "";    

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_NAME_VACANCY_ROLE_BY_ID_BP", conn);
            
                cmd.CommandType = CommandType.StoredProcedure;     //Указываем, что использовать будем хранимую процедуру
                cmd.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));   // Определеяем входящий параметр
                cmd.Parameters["@parID_BP"].Value = ID_Proc;                // Присваиваем значения параметру процедуры
                //
                cmd.Parameters.Add(new SqlParameter("@parNAME_ROLE_VACANCY", SqlDbType.VarChar,500, ParameterDirection.Output,
                    false, 0, 0, "NAME_ROLE_VACANCY", DataRowVersion.Default, null)); //логический тип Output-означает что передается из процедуры наружу (если бы не указывали по умолчанию был бы Input)

                
                    // Only SqlException is wrapped; the finally closes the connection whether or
                    // not the call succeeded.
                    try
                     {
                         conn.Open();
                         cmd.ExecuteNonQuery();                      
                     }
                catch(SqlException er)
                {
                   throw new System.ApplicationException("GetNameCurrentRole error. " + er.Message);
                }
                 finally
                {
                    conn.Close();
                }
            
            // Output values are filled once ExecuteNonQuery returns, so they can be read after
            // Close. The cast to string throws InvalidCastException if the procedure leaves the
            // output as DBNull.
            s_ret_value = (string)cmd.Parameters["@parNAME_ROLE_VACANCY"].Value;                          


            return s_ret_value;
        }
        //////////////////////////////////////////////////////
        // получить загрузку роли для этой должности
        /// <summary>
        /// Возвращает загрузку ролик за данную задержку
        /// Возвращаем в секундах
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="pID_RUN"></param>
        /// <param name="ID_ROLE"></param>
        /// <param name="pID_EVENT_START"></param>
        /// <param name="pID_EVENT_FINISH"></param>
        public static int  GET_MODELING_ZAGRUZKA_ROLE_CHAIN(string connectionString, string pID_RUN, long ID_ROLE,
                                    long pID_EVENT_START, long pID_EVENT_FINISH)
        {
            // Runs the load procedure for one role between two events of a run and returns its int
            // output; the load-table builders divide this value by unit count and span.
            int ret = 0;    // Выходное значение - результат выполнения         		
            //  

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_MODELING_ZAGRUZKA_ROLE_CHAIN", conn);

            cmd.CommandType = CommandType.StoredProcedure;     //Указываем, что использовать будем хранимую процедуру
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
            cmd.Parameters["@parID_RUN"].Value = pID_RUN;

            cmd.Parameters.Add(new SqlParameter("@parID_ROLE", SqlDbType.BigInt, 8));   // Определеяем входящий параметр
            cmd.Parameters["@parID_ROLE"].Value = ID_ROLE;

            //
            cmd.Parameters.Add(new SqlParameter("@parID_EVENT_START", SqlDbType.BigInt, 8));   // Определеяем входящий параметр
            cmd.Parameters["@parID_EVENT_START"].Value = pID_EVENT_START;
           
            cmd.Parameters.Add(new SqlParameter("@parID_EVENT_FINISH", SqlDbType.BigInt, 8));   // Определеяем входящий параметр
            cmd.Parameters["@parID_EVENT_FINISH"].Value = pID_EVENT_FINISH;

            cmd.Parameters.Add(new SqlParameter("@parRETURN_ZAGRUZKA", SqlDbType.Int, 0, ParameterDirection.Output,
                false, 0, 0, "RETURN_ZAGRUZKA", DataRowVersion.Default, null)); //логический тип Output-означает что передается из процедуры наружу 

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException er)
            {
                throw new System.ApplicationException("GET_MODELING_WORKING_ROLE error. " + er.Message);
            }
            finally
            {
                conn.Close();
            }

            // The (int) cast throws InvalidCastException if the output comes back NULL, and that
            // exception is not wrapped.
            ret = (int)cmd.Parameters["@parRETURN_ZAGRUZKA"].Value;


            return ret;
        }
        ////////////////
        public static int GET_CHAIN_COUNT_VIX_EVENT_FOR_ROLE(string par_connectionString, string ID_RUN, long par_ID_START, long par_ID_FIN, long par_ID_ROLE)
        {
            // Returns the int event count the procedure reports for the run between the two
            // events; the labour-cost builders divide hours by this value.
            int ret = 0;    // Выходное значение - результат выполнения                   

            SqlConnection conn = new SqlConnection(par_connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_CHAIN_COUNT_VIX_EVENT", conn);

            cmd.CommandType = CommandType.StoredProcedure;     //Указываем, что использовать будем хранимую процедуру
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            //
            cmd.Parameters.Add(new SqlParameter("@parID_EVENT_START", SqlDbType.BigInt, 8));   // Определеяем входящий параметр
            cmd.Parameters["@parID_EVENT_START"].Value = par_ID_START;
            //
            cmd.Parameters.Add(new SqlParameter("@parID_EVENT_FIN", SqlDbType.BigInt, 8));   // Определеяем входящий параметр  
            cmd.Parameters["@parID_EVENT_FIN"].Value = par_ID_FIN;            
            //
            cmd.Parameters.Add(new SqlParameter("@parRETURN_COUNT_EVENT", SqlDbType.Int, 0, ParameterDirection.Output,
                false, 0, 0, "RETURN_COUNT_EVENT", DataRowVersion.Default, null)); //логический тип Output-означает что передается из процедуры наружу (если бы не указывали по умолчанию был бы Input)


            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException er)
            {
                throw new System.ApplicationException("valtavanSP_GET_CHAIN_COUNT_VIX_EVENT error. " + er.Message);
            }
            finally
            {
                conn.Close();
            }

            // Same NULL-output cast rule as the other scalar getters.
            ret = (int)cmd.Parameters["@parRETURN_COUNT_EVENT"].Value;


            return ret;
        }
        //
        //получить кол-во завершенных событий
        public static int GET_COUNT_FIN_EVENT_FOR_REPORT(string par_connectionString, string ID_RUN, long par_ID_EVENT)
        {
            // Returns how many completions of one event the procedure reports for the run;
            // CHAIN_MAKE_TABLE_COUNT_FIN_EVENT_FOR_REPORT sums these values into its totals row.
            int ret = 0;    // Выходное значение - результат выполнения                   

            SqlConnection conn = new SqlConnection(par_connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_COUNT_FIN_EVENT_FOR_REPORT", conn);

            cmd.CommandType = CommandType.StoredProcedure;     //Указываем, что использовать будем хранимую процедуру
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            //
            cmd.Parameters.Add(new SqlParameter("@parID_FIN_EVENT", SqlDbType.BigInt, 8));   // Определеяем входящий параметр
            cmd.Parameters["@parID_FIN_EVENT"].Value = par_ID_EVENT;
            //
            cmd.Parameters.Add(new SqlParameter("@parRETURN_COUNT", SqlDbType.Int, 0, ParameterDirection.Output,
                false, 0, 0, "RETURN_COUNT", DataRowVersion.Default, null)); //логический тип Output-означает что передается из процедуры наружу (если бы не указывали по умолчанию был бы Input)


            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException er)
            {
                throw new System.ApplicationException("valtavanSP_GET_COUNT_START_EVENT error. " + er.Message);
            }
            finally
            {
                conn.Close();
            }

            ret = (int)cmd.Parameters["@parRETURN_COUNT"].Value;


            return ret;
        }
        
        //
        //вернуть среднее время ожидания
        public static int GET_AVG_TIME_QUEUE_CHAIN(string par_connectionString, string ID_RUN)
        {
            // This getter and the five after it share one shape: run id in, one int output
            // @parRETURN_VALUE, the connection closed in finally, and an InvalidCastException if
            // the output is NULL. They differ only in the procedure called: chain or bunker, and
            // average, minimum or maximum.
            int ret = 0;    // Выходное значение - результат выполнения                   

            SqlConnection conn = new SqlConnection(par_connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_AVG_TIME_QUEUE_CHAIN", conn);

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            //
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Int, 0, ParameterDirection.Output,
                false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null)); 

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException er)
            {
                throw new System.ApplicationException("valtavanSP_GET_AVG_TIME_QUEUE_CHAIN error. " + er.Message);
            }
            finally
            {
                conn.Close();
            }

            ret = (int)cmd.Parameters["@parRETURN_VALUE"].Value;


            return ret;
        }
        //
        //вернуть мин время ожидания
        public static int GET_MIN_TIME_QUEUE_CHAIN(string par_connectionString, string ID_RUN)
        {
            // Minimum counterpart of GET_AVG_TIME_QUEUE_CHAIN; only the procedure differs.
            int ret = 0;    // Выходное значение - результат выполнения                   

            SqlConnection conn = new SqlConnection(par_connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_MIN_TIME_QUEUE_CHAIN", conn);

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            //
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Int, 0, ParameterDirection.Output,
                false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));  

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException er)
            {
                throw new System.ApplicationException("valtavanSP_GET_MIN_TIME_QUEUE_CHAIN error. " + er.Message);
            }
            finally
            {
                conn.Close();
            }

            ret = (int)cmd.Parameters["@parRETURN_VALUE"].Value;


            return ret;
        }
        //
        //вернуть max время ожидания
        public static int GET_MAX_TIME_QUEUE_CHAIN(string par_connectionString, string ID_RUN)
        {
            // Maximum counterpart of GET_AVG_TIME_QUEUE_CHAIN; only the procedure differs.
            int ret = 0;    // Выходное значение - результат выполнения                   

            SqlConnection conn = new SqlConnection(par_connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_MAX_TIME_QUEUE_CHAIN", conn);

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            //
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Int, 0, ParameterDirection.Output,
                false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null)); 

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException er)
            {
                throw new System.ApplicationException("valtavanSP_GET_MAX_TIME_QUEUE_CHAIN error. " + er.Message);
            }
            finally
            {
                conn.Close();
            }

            ret = (int)cmd.Parameters["@parRETURN_VALUE"].Value;


            return ret;
        }
        //
        // Бункера
        //вернуть среднее время ожидания
        public static int GET_AVG_TIME_QUEUE_BUNKER(string par_connectionString, string ID_RUN)
        {
            // Bunker counterpart of GET_AVG_TIME_QUEUE_CHAIN, with the same run id input and the
            // same int output.
            int ret = 0;    // Выходное значение - результат выполнения                   

            SqlConnection conn = new SqlConnection(par_connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_AVG_TIME_QUEUE_BUNKER", conn);

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            //
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Int, 0, ParameterDirection.Output,
                false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));  

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException er)
            {
                throw new System.ApplicationException("valtavanSP_GET_AVG_TIME_QUEUE_CHAIN error. " + er.Message);
            }
            finally
            {
                conn.Close();
            }

            ret = (int)cmd.Parameters["@parRETURN_VALUE"].Value;


            return ret;
        }
        //
        //вернуть мин время ожидания
        public static int GET_MIN_TIME_QUEUE_BUNKER(string par_connectionString, string ID_RUN)
        {
            // Minimum counterpart of GET_AVG_TIME_QUEUE_BUNKER; only the procedure differs.
            int ret = 0;    // Выходное значение - результат выполнения                   

            SqlConnection conn = new SqlConnection(par_connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_MIN_TIME_QUEUE_BUNKER", conn);

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            //
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Int, 0, ParameterDirection.Output,
                false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null)); 

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException er)
            {
                throw new System.ApplicationException("valtavanSP_GET_MIN_TIME_QUEUE_BUNKER error. " + er.Message);
            }
            finally
            {
                conn.Close();
            }

            ret = (int)cmd.Parameters["@parRETURN_VALUE"].Value;


            return ret;
        }
        //
        //вернуть max время ожидания
        public static int GET_MAX_TIME_QUEUE_BUNKER(string par_connectionString, string ID_RUN)
        {
            // Maximum counterpart of GET_AVG_TIME_QUEUE_BUNKER; only the procedure differs.
            int ret = 0;    // Выходное значение - результат выполнения                   

            SqlConnection conn = new SqlConnection(par_connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_MAX_TIME_QUEUE_BUNKER", conn);

            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));   // Определеяем входящий параметр
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            //
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Int, 0, ParameterDirection.Output,
                false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null)); 

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException er)
            {
                throw new System.ApplicationException("valtavanSP_GET_MAX_TIME_QUEUE_CHAIN error. " + er.Message);
            }
            finally
            {
                conn.Close();
            }

            ret = (int)cmd.Parameters["@parRETURN_VALUE"].Value;


            return ret;
        }

        //
        /// <summary>
        /// получить ид события начала общего процесса
        /// </summary>
        /// <param name="connectionString">строка подключения</param>
        /// <param name="pID_MODELING">ид моделирования</param>
        /// <returns></returns>                         
        public static long GET_ID_START_EVENT_TOTAL_PROCESS(string connectionString, long pID_MODELING)
        {
            // Unlike the other getters, this one is keyed by a long modeling id rather than the
            // VarChar run id, and it returns a bigint output. The (long) cast throws
            // InvalidCastException if the output is NULL.
            long l_ret_value = 0;   //  

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_ID_START_EVENT_TOTAL_PROCESS", conn);

            cmd.CommandType = CommandType.StoredProcedure;     //Указываем, что использовать будем хранимую процедуру
            cmd.Parameters.Add(new SqlParameter("@parID_MODELING", SqlDbType.BigInt, 8));   // Определеяем входящий параметр
            cmd.Parameters["@parID_MODELING"].Value = pID_MODELING;                // Присваиваем значения параметру процедуры
                                                                                   
            cmd.Parameters.Add(new SqlParameter("@parID_START_EVENT_TOTAL_PROCESS", SqlDbType.BigInt, 0, ParameterDirection.Output,
                false, 0, 0, "ID_START_EVENT_TOTAL_PROCESS", DataRowVersion.Default, null)); //логический тип Output-означает что передается из процедуры наружу (если бы не указывали по умолчанию был бы Input)

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException er)
            {
                throw new System.ApplicationException("GET_ID_START_EVENT_TOTAL_PROCESS error. " + er.Message);
            }
            finally
            {
                conn.Close();
            }

            l_ret_value = (long)cmd.Parameters["@parID_START_EVENT_TOTAL_PROCESS"].Value;

            return l_ret_value;
        }

    }
}

/*
 * Builds delimited lists of process identifiers and process events for one run by calling SQL
 * Server stored procedures and the subprocess graph helpers. The main path is
 * GET_FULL_ROLL_PROC_CHAIN_NEW. It parses the process tree as XML and asks
 * FIND_PROC_FOR_TOKEN_FINISH_EVENT_NEW which processes finish on the given event. It then replaces
 * each one marked as type "10" with the process list from FIND_PROC_FOR_SUBPROCESS. The other
 * methods each run one query or list call and flatten the returned rows into an '='-joined or
 * '$'-joined string. Nothing is shared between calls, and the methods that query the database open
 * and dispose their own connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;
using System.Runtime.InteropServices;      // for DllImport
using System.IO;                           // for MemoryStream
using System.Xml;                          // for XmlDocument
using System.Xml.Linq;

namespace GaldaZa
{
    /// <summary>
    /// The class holds only static methods and no fields, so each result depends only on the
    /// arguments and the database, and the methods can be called in any order.
    /// </summary>
    public class Cl_MODEL_GRAF_CHAIN_DOP
    {
        #region ФУНКЦИИ РАБОТЫ С ЦЕПОЧКАМИ (ROLL_CHAINS.dll)
        // БЕРЕТ СПИСОК ИЗ РОЛИ
        public static string GET_FULL_ROLL_PROC_CHAIN_NEW(string pConnectionString, string pDATE_TIME_RUN, long pID_START_PROCEDURE, long pSTART_EVENT, long pFINISH_EVENT)
        {
            // The step value goes into the exception message to locate a failure, but it is only
            // ever set to 1 here.
            int step = 0;
            string s_subproc_tree = "", str_res = "";
            XElement x_sub_tree = null;
            string s_proc_finish = "";

            List<string> List_VARS = new List<string>();
            string[] MM_list_row;
            XElement id_sp;
            string sub_type; string sub_name;
            List<string> updSubPRocr = new List<string>();
            string res = "";
            long rr; string resr; int resrr;
            string eve_id;

            try
            {
                // Парсинг XML
                step = 1;

                // Holds the subprocess identifiers already expanded, as strings, so that two
                // finishing elements naming the same subprocess add its processes only once. Plain
                // process ids are never checked against this list and can repeat.
                List_VARS = new List<string>();

                // ПЕРВОНАЧАЛЬНОЕ СОСТАВЛЕНИЕ ГРАФА ПРОЦЕССОВ
                // Получение графа
                s_subproc_tree = Cl_MAKE_GRAPH_WITH_SUBPROCESS.MAKE_PROCESS_FROM_EVENT(pConnectionString, pID_START_PROCEDURE, pSTART_EVENT);

                // Парсинг дерева подпроцессов
                x_sub_tree = XElement.Parse(s_subproc_tree);

                // разбор текущих процессов

                str_res = Convert.ToString(pFINISH_EVENT);
                // The tree is parsed before this lookup so that each returned id can be found in
                // it. The lookup gives ids joined by '=', or "0" when the query returns no rows.
                s_proc_finish = FIND_PROC_FOR_TOKEN_FINISH_EVENT_NEW(pConnectionString, pDATE_TIME_RUN, pFINISH_EVENT);

                // For example, "5=0=7" splits into "5", "0" and "7". The "0" entries come from
                // NULL rows or from an empty result and are skipped below. A lookup that returns
                // just "0" therefore makes this method return an empty string.
                MM_list_row = s_proc_finish.Split('=');

                // смотрим какие завершаются
                // для кажного из завершающихся
                foreach (string id_itemProc in MM_list_row)
                {

                    // проверяем подпроцесс или нет
                    if (id_itemProc == "0") continue;
                    // First takes the first proc element anywhere in the tree whose id attribute
                    // equals the id. If no element matches, or if the type or Name attribute read
                    // next is absent, the exception reaches the catch below and is rethrown with
                    // step 1.
                    id_sp = x_sub_tree.Descendants("proc").Where(el_procSP => (string)el_procSP.Attribute("id") == id_itemProc).First();

                        sub_type = id_sp.Attribute("type").Value;
                        sub_name = id_sp.Attribute("Name").Value;

                        // если подпроцесс
                        if (sub_type == "10")
                        {
                            // знаем имя	берем код имя разложение
                            rr = Cl_MAKE_GRAPH_WITH_SUBPROCESS.GET_ID_SUBPROCESS_BY_NAME(pConnectionString, sub_name);

                                // The subprocess id is compared as text against ids already
                                // expanded, so the same subprocess met a second time is skipped.
                                resr = Convert.ToString(rr);
                                resrr = List_VARS.IndexOf(resr);
                                if (resrr == -1)
                                {
                                    List_VARS.Add(resr);

                                    // The expanded list is itself '='-joined and is appended
                                    // whole. When the subprocess has no nonzero process ids it is
                                    // "0", and that "0" then appears in the result.
                                    eve_id = FIND_PROC_FOR_SUBPROCESS(pConnectionString, rr);

                                    res = res + eve_id + "=";
                                }
                        }
                        else
                        {
                            // Если не подпроцесс - просто добавляем в список
                            res = res + id_itemProc + "=";
                        }
                }

                // чистим строку
                res = res.TrimEnd('=');

                // Worked example: for "5=7", where 5 has type "10" and its subprocess yields "3=4"
                // and 7 is plain, res grows to "3=4=" and then "3=4=7=". It is trimmed to "3=4=7"
                // before being returned.
                str_res = res;

                return str_res;

            }
            catch (System.Exception b)
            {
                // Any exception from the graph build, XML parse, lookups or queries lands here.
                // The original message is kept after '>>', but the exception is not attached as
                // the inner exception, so its type and stack trace are lost.
                resr = Convert.ToString(step);
                throw new System.ApplicationException("GET_FULL_ROLL_PROC_CHAIN_NEW: " + resr + " error." + ">>" + b.Message);
            }
        }

        /// <summary>
        /// Сформировать список процессов для заданной цепочки пршедшие через один токен
        /// </summary>
        /// <param name="pConnectionString">строка соединения</param>
        /// <param name="pDATE_TIME_RUN">Дата запуска</param>
        /// <param name="pSTART_EVENT">START EVENT</param>
        /// <param name="pFINISH_EVENT">END EVENT</param>
        /// <param name="pToken">Код токена</param>
        /// <returns>список процессов</returns>
        public static string SELECT_LIST_EVENT_PROC_BY_TOKEN_DOP(string pConnectionString, string pDATE_TIME_RUN, long pSTART_EVENT, long pFINISH_EVENT, int pToken)
        {
            string RETURN = "";
            // Rows come from the role-chain query for the given run and token, and only each row's
            // process id is used.
            List<Cl_EventProcChain> LIST_EVENT_PROC = Cl_MODEL_GRAF_CHAIN.CHAIN_GET_LIST_EVENT_PROC_ROLE_BY_TOKEN(pConnectionString, pDATE_TIME_RUN, pToken);

            string sr = "";
            long id_proc;
            string s_id_proc;
            string s_id_search_proc;
            int el_proc;

            // добавляем процессы
            foreach (Cl_EventProcChain item in LIST_EVENT_PROC)
            {
                // запись процесса
                id_proc = item.propID_PROC;
                s_id_proc = Convert.ToString(id_proc);

                s_id_search_proc = (s_id_proc + "=");
                // Prefixing both the searched text and sr with '=' forces a whole-id match. With
                // sr "12=" and id 2, "=2=" is not found in "=12=", so 2 is added. A bare search
                // for "2=" would wrongly match inside "12=".
                el_proc = (("=" + sr).IndexOf("=" + s_id_search_proc));

                if ((el_proc == -1))
                {
                    // Ids keep the order of their first occurrence, and later duplicates are
                    // dropped.
                    sr = (sr + (s_id_proc + "="));
                }
            }

            // Unlike the query methods below, an empty row list gives an empty string here rather
            // than "0".
            RETURN = sr.TrimEnd('=');
            return RETURN;
        }

				// НАХОДИТ ПРОЦЕССЫ ДЛЯ ТОКЕНОВ ЗАПУЩЕННЫХ НА ФИНИШЕ
				public static string FIND_PROC_FOR_TOKEN_FINISH_EVENT(string pConnectionString, string ID_RUN, List<string> List_Proc, long pFINISH_EVENT)
				{
						int step = 0;
						string st_sql = "";

						string RETURN = "";
						string ss_res = "";

						// Every row of the table parameter gets this same value in its H_KOD
						// column.
						const int pID_KONTR = 1;

						step = 1;

						/// создаем выходную таблицу
						DataTable ProvRules = new DataTable();
						///Передаем типы
						ProvRules.Columns.Add("ID_PROC", typeof(Int64));
						// Table-valued parameter columns are matched to the server type by
						// position. The order and types must therefore agree with dbo.ProcRunType:
						// a 64-bit ID_PROC first, then a 32-bit H_KOD.
						ProvRules.Columns.Add("H_KOD", typeof(Int32));
						ProvRules.Clear();

						Int64 currID_PROC;

						foreach (string proc in List_Proc)
						{
								// Each entry must parse as a 64-bit integer. A bad entry throws
								// FormatException here, before the try block, so it is not wrapped
								// the way SQL errors are.
								currID_PROC = Convert.ToInt64(proc);
								ProvRules.Rows.Add(currID_PROC, pID_KONTR);
						}

						try
						{
								step = 1;

								using (SqlConnection connection = new SqlConnection(pConnectionString))
								{
										SqlCommand command = new SqlCommand("valtavanSP_GET_LIST_PROC_FOR_LIST_TOKEN_ON_FINISH", connection);
										command.CommandType = CommandType.StoredProcedure; //указываем, что команда - процедура
										command.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15)); //параметр @parID_RUN, тип - varchar
										command.Parameters["@parID_RUN"].Value = ID_RUN; // добавляем значение в параметр
										command.Parameters.Add(new SqlParameter("@parID_EVENT_FINISH", SqlDbType.BigInt, 8)); //параметр @parID_EVENT_FINISH, тип - bigint
										command.Parameters["@parID_EVENT_FINISH"].Value = pFINISH_EVENT; // добавляем значение в параметр
										// The DataTable is sent as a structured parameter, so the
										// whole process list reaches the procedure in one call.
										command.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
										command.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
										command.Parameters["@ProcRun"].Value = ProvRules;

										connection.Open();
										SqlDataReader reader = command.ExecuteReader();
										while (reader.Read())
										{
												// A NULL first column becomes "0", the same text
												// returned for an empty result, so a caller cannot
												// tell the two apart.
												if (reader.IsDBNull(0))
												{
														ss_res = "0";
												}
												else
												{
														ss_res = Convert.ToString(reader.GetInt64(0));
												}
												RETURN = RETURN + ss_res + "=";
										}
										reader.Close();
								}

								// The result is the ids in reader order joined by '=', or "0" when
								// no rows came back.
								if (String.IsNullOrEmpty(RETURN))
								{
										RETURN = "0";
								}
								else
								{
										RETURN = RETURN.TrimEnd('=');
								}

								return RETURN;
						}
						catch (SqlException b)
						{
								// Only SqlException is wrapped. Other failures, such as a cast
								// error from GetInt64, propagate unchanged.
								st_sql = Convert.ToString(step);
								throw new System.ApplicationException("FIND_PROC_FOR_TOKEN_FINISH_EVENT: " + st_sql + " error." + ">>" + b.Message);
						}
				}

        public static string FIND_PROC_FOR_TOKEN_FINISH_EVENT_NEW(string pConnectionString, string ID_RUN, long pFINISH_EVENT)
        {
            int step = 0;
            string st_sql = "";
            string s_proc = "";

            string RETURN = "";

            step = 1;
            
            try
            {
                step = 1;

                using (SqlConnection connection = new SqlConnection(pConnectionString))
                {
                    // This has the same result contract as FIND_PROC_FOR_TOKEN_FINISH_EVENT, but
                    // sends no process table: the procedure gets only the run id and the finish
                    // event.
                    SqlCommand command = new SqlCommand("valtavanSP_GET_LIST_PROC_FOR_LIST_TOKEN_ON_FINISH_NEW", connection);
                    command.CommandType = CommandType.StoredProcedure; //указываем, что команда - процедура
                    command.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15)); //параметр @parID_RUN, тип - varchar
                    command.Parameters["@parID_RUN"].Value = ID_RUN; // добавляем значение в параметр
                    command.Parameters.Add(new SqlParameter("@parID_EVENT_FINISH", SqlDbType.BigInt, 8)); //параметр @parID_EVENT_FINISH, тип - bigint
                    command.Parameters["@parID_EVENT_FINISH"].Value = pFINISH_EVENT; // добавляем значение в параметр
                    
                    connection.Open();
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        if (reader.IsDBNull(0))
                        {
                            s_proc = "0";
                        }
                        else
                        {
                            // GetInt64 requires the first column to be bigint. Any other type
                            // throws InvalidCastException, which the SqlException handler does not
                            // catch.
                            s_proc = Convert.ToString(reader.GetInt64(0));
                        }

                        RETURN = RETURN + s_proc + "=";
                    }
                    reader.Close();
                }

                // Returning "0" rather than an empty string lets GET_FULL_ROLL_PROC_CHAIN_NEW
                // split the result and skip the "0" in the same way as a NULL row.
                if (String.IsNullOrEmpty(RETURN))
                {
                    RETURN = "0";
                }
                else
                {
                    RETURN = RETURN.TrimEnd('=');
                }

                return RETURN;
            }
            catch (SqlException b)
            {
                st_sql = Convert.ToString(step);
                throw new System.ApplicationException("FIND_PROC_FOR_TOKEN_FINISH_EVENT: " + st_sql + " error." + ">>" + b.Message);
            }
        }

        /// <summary>
        /// ПОЛУЧИТЬ СПИСОК ПРОЦЕССОВ ДЛЯ ПОДПРОЦЕССА
        /// </summary>
        /// <param name="pConnectionString">строка соединения</param>
        /// <param name="pID_SUBPROCESS">id подпроцесса</param>
        /// <returns>список процессов</returns>
        public static string FIND_PROC_FOR_SUBPROCESS(string pConnectionString, long pID_SUBPROCESS)
        {
            int step = 0;
            string st_sql = "", RETURN = "";

            step = 1;
            try
            {
                // знаем id подпроцесса получаем список процессов
                step = 1;

                // The list call does its own data access. Only a SqlException thrown from it is
                // wrapped below.
                List<Cl_RowNameId> list_result = Cl_SUBPROCESS.GET_LIST_BP_FOR_SUBPROCESS(pConnectionString, pID_SUBPROCESS);

                foreach (Cl_RowNameId el in list_result)
                {
                    // идентификатор процесса
                    long id_proc = el.propIdObj;

                    // Zero ids are left out so that the "0" result keeps meaning "no processes".
                    if (id_proc != 0)
                    {
                        string s_id_proc = Convert.ToString(id_proc);
                        RETURN = (RETURN + (s_id_proc + "="));
                    }
                }
                // чистим строку
                if ((String.IsNullOrEmpty(RETURN)))
                {
                    // For example, a subprocess whose list holds ids 0 and 0 yields "0", while one
                    // holding 3, 0 and 4 yields "3=4".
                    RETURN = "0";
                }
                else
                {
                    RETURN = RETURN.TrimEnd('=');
                }

                return RETURN;
            }
            catch (SqlException b)
            {
                st_sql = Convert.ToString(step);

                throw new System.ApplicationException("FIND_PROC_FOR_SUBPROCESS: " + st_sql + " error." + ">>" + b.Message);
            }
        }


        // СПИСОК ВХОДНЫХ СОБЫТИЙ ДЛЯ ПРОЦЕССА ИЗ ГРАФА
        public static string ListInputEventProcOnGraf(string pConnectionString, string ID_RUN,
        long pId_Proc)
        {
            int step = 0;
            string st_sql = "";
            string s_res = "";
            string RETURN = "";
            int s_Priority;

            step = 1;

            try
            {
                step = 1;
                using (SqlConnection connection = new SqlConnection(pConnectionString))
                {
                    // Each row is read as an event identifier plus a priority, and the rows are
                    // packed into one string.
                    SqlCommand command = new SqlCommand("GET_LIST_INPUT_EVENT_FOR_PROC_ON_GRAF", connection);
                    command.CommandType = CommandType.StoredProcedure; //указываем, что команда - процедура
                    command.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15)); //параметр @parID_RUN, тип - varchar
                    command.Parameters["@parID_RUN"].Value = ID_RUN; // добавляем значение в параметр
                    command.Parameters.Add(new SqlParameter("@parID_PROC_ON_GRAF", SqlDbType.BigInt, 8)); //параметр @parID_PROC_ON_GRAF, тип - bigint
                    command.Parameters["@parID_PROC_ON_GRAF"].Value = pId_Proc; // добавляем значение в параметр


                    connection.Open();
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // идентификатор события
                        if (reader.IsDBNull(0))
                        {
                            // A NULL event id is written as '-' so that the entry still appears
                            // with its priority.
                            s_res = "-";
                        }
                        else
                        {
                            // The first column is read with GetString and the second with
                            // GetInt32. The procedure must therefore return character data and an
                            // int; other types throw InvalidCastException, which is not wrapped.
                            s_res = reader.GetString(0);
                        }

                        // Приоритет события
                        if (reader.IsDBNull(1))
                        {
                            s_Priority = 0;
                        }
                        else
                        {
                            s_Priority = reader.GetInt32(1);
                        }

                        // Entries take the form event@priority and are joined by '$'. For example,
                        // rows ("E1", 2) and (NULL, NULL) give "E1@2$-@0" after the trailing '$'
                        // is trimmed.
                        RETURN = RETURN + s_res + "@" + s_Priority + "$";
                    }
                    reader.Close();
                }

                // чистим строку
                RETURN = RETURN.TrimEnd('$');
                // With no rows the result is an empty string, not the "0" used by the process-list
                // methods.
                return RETURN;
            }
            catch (SqlException b)
            {
                st_sql = Convert.ToString(step);
                throw new System.ApplicationException("GET_LIST_INPUT_EVENT_FOR_PROC_ON_GRAF: " + st_sql + " error." + ">>" + b.Message);
            }
        }

        // СПИСОК ВЫХОДНЫХ СОБЫТИЙ ДЛЯ ПРОЦЕССА ИЗ ГРАФА
        public static string ListOutputEventProcOnGraf(string pConnectionString, string ID_RUN,
        long  pId_Proc)
        {
            int step = 0;
            string st_sql = "";
            string s_res = "";
            string RETURN = "";
            int s_Priority;

            step = 1;

            try
            {
                step = 1;
                using (SqlConnection connection = new SqlConnection(pConnectionString))
                {
                    // This mirrors ListInputEventProcOnGraf and differs only in the procedure
                    // called, so both results can be parsed by the same '$' and '@' splitting.
                    SqlCommand command = new SqlCommand("GET_LIST_OUTPUT_EVENT_FOR_PROC_ON_GRAF", connection);
                    command.CommandType = CommandType.StoredProcedure; //указываем, что команда - процедура
                    command.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15)); //параметр @parID_RUN, тип - varchar
                    command.Parameters["@parID_RUN"].Value = ID_RUN; // добавляем значение в параметр
                    command.Parameters.Add(new SqlParameter("@parID_PROC_ON_GRAF", SqlDbType.BigInt, 8)); //параметр @parID_PROC_ON_GRAF, тип - bigint
                    command.Parameters["@parID_PROC_ON_GRAF"].Value = pId_Proc; // добавляем значение в параметр

                    connection.Open();
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // идентификатор события
                        if (reader.IsDBNull(0))
                        {
                            s_res = "-";
                        }
                        else
                        {
                            s_res = reader.GetString(0);
                        }

                        // Приоритет события
                        if (reader.IsDBNull(1))
                        {
                            // A NULL priority is written as 0, so every entry carries a number
                            // after '@'.
                            s_Priority = 0;
                        }
                        else
                        {
                            s_Priority = reader.GetInt32(1);
                        }

                        // The same event@priority$ format is used as for input events, so a caller
                        // splits on '$' and then on '@'.
                        RETURN = RETURN + s_res + "@" + s_Priority + "$";
                    }
                    reader.Close();
                }

                // чистим строку
                RETURN = RETURN.TrimEnd('$');

                // The result is empty when the procedure returns no rows.
                return RETURN;
            }
            catch (SqlException b)
            {
                st_sql = Convert.ToString(step);
                // The message names the stored procedure rather than the method, and the step is
                // always 1.
                throw new System.ApplicationException("GET_LIST_OUTPUT_EVENT_FOR_PROC_ON_GRAF: " + st_sql + " error." + ">>" + b.Message);
            }
        }

        #endregion
               

    }
}

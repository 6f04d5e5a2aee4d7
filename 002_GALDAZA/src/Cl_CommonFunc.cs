/*
 * Static helpers for a web application built on stored procedures: login checks, per-login session
 * values, name and status lookups, checks over an organization plan kept as XML, input validators
 * and text log writers. The single-procedure methods each open their own connection, run one
 * procedure, close the connection in finally and rethrow SqlException as ApplicationException;
 * most return an Output parameter. The plan checks start from an id, either passed in or resolved
 * through ReadBD, load plan 1, find that element by its id attribute and inspect its parent,
 * siblings or subtree. After that first lookup they catch every exception and return minus a
 * progress counter k, so -1 to -5 show the failing stage.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using System.Data.SqlClient;

namespace GaldaZa
{
    /// <summary>
    /// Every member is static and the class has no fields, so calls share no state here and may
    /// come in any order; each call reaches the database only through the connection string it is
    /// given.
    /// </summary>
    public class Cl_CommonFunc
    {
        /// <summary>
        /// Loads an XML plan from InputFile, gives every element below the root a fresh id from
        /// GetIdentifier, and records each new id with father 1. It then stores the rewritten XML
        /// as plan 1 and the id list through ClWriteRootClass. Returns 0 on success or -k on any
        /// exception: -1 file load, -2 renumbering or row building (a GetIdentifier failure
        /// included), -3 serialization, -4 plan write, -5 relation write. The plan is written
        /// before the relations, so a -5 means WritePlanOrg had already returned.
        /// </summary>
        public static int InsertRootClassFromFile(string rConnectionString, string InputFile)
        {
            int rezult = 0;
            // Progress marker that the catch turns into the return code, so it must be raised
            // before each stage it names; for example, if InsertRelateClass throws, k is 5 and the
            // method returns -5.
            int k = 0;
            Int64 p_Id_INSERT_ROOT_CLASS = 0;
            try
            {
                k = 1;
                // XElement.Load reads the whole file at once; a missing file or malformed XML
                // throws here while k is 1, giving -1.
                XElement doc = XElement.Load(InputFile);

                // Fixed at 1 and used twice: as the id passed to WritePlanOrg for the plan, and as
                // the father of every relation row. The plan checks below also load plan 1 through
                // @parID_ORG.
                p_Id_INSERT_ROOT_CLASS = 1;

                // Берем все имеющиеся классы. Генерируем новые идентификаторы
                // и выполняем их замену.

                k = 2;

                // Descendants() excludes doc itself, so the root keeps the id it had in the file
                // while every element at any depth below it is renumbered. The query is deferred
                // and walks the tree as the loop runs; changing attribute values does not change
                // the structure being walked.
                var xElements = from el in doc.Descendants()
                                select el;

                foreach (XElement el in xElements)
                {
                    string strIdentifier;

                    UInt64 nId;
                    // One stored-procedure call per element, each on a fresh connection, so a plan
                    // with N descendants costs N round trips. If an element has no id attribute,
                    // Attribute returns null, the assignment throws and the method returns -2
                    // after the earlier ids were already drawn.
                    nId = GetIdentifier(rConnectionString);
                    strIdentifier = Convert.ToString(nId);

                    el.Attribute("id").Value = strIdentifier;
                }

                // Заполняем таблицу отношений "предки - потомки"
                // для этой модели ROOT.

                List<Cl_RowRollRelate> COLL_RELATE_ROW = new List<Cl_RowRollRelate>();

                // Walks the same elements again after renumbering, so the rows built below read
                // the new ids and not the ones from the file; building the rows before the first
                // loop would record the old ids.
                var xElements2 = from el in doc.Descendants()
                                 select el;

                foreach (XElement el in xElements2)
                {
                    string strIdentifier;
                    Int64 nIdentifier;

                    strIdentifier = el.Attribute("id").Value;
                    // The id was written as the decimal text of a UInt64; parsing it back as Int64
                    // throws OverflowException, and so returns -2, if the text exceeds
                    // Int64.MaxValue.
                    nIdentifier = Convert.ToInt64(strIdentifier);

                    Cl_RowRollRelate obj_RowRollRelate = new Cl_RowRollRelate();
                    obj_RowRollRelate.propId = nIdentifier;
                    // Every row gets the same father, 1, however deep the element sits; the
                    // nesting itself is kept only in the XML that is stored as the plan.
                    obj_RowRollRelate.propId_Father = p_Id_INSERT_ROOT_CLASS;

                    COLL_RELATE_ROW.Add(obj_RowRollRelate);
                }

                k = 3;

                string rOrgPlanXml;
                // Serialized after renumbering, so the stored XML carries the same ids as the
                // relation rows.
                rOrgPlanXml = doc.ToString();

                k = 4;

                // 1. Пишем сам организационный план.

                ClWriteRootClass.WritePlanOrg(rConnectionString, p_Id_INSERT_ROOT_CLASS, rOrgPlanXml);

                k = 5;

                // 2. Пишем таблицу "предки - потомки".

                ClWriteRootClass.InsertRelateClass(rConnectionString, COLL_RELATE_ROW);
            }
            catch (Exception ex)
            {
                // Any exception, including the ApplicationException from GetIdentifier, is reduced
                // to this code and its message is dropped; the caller learns only which stage
                // failed.
                rezult = (-1) * k;
            }

            return rezult;
        }

        /// <summary>
        /// Asks valtavanSP_Get_ID_CLASS for the next id and returns it as UInt64. It reads at most
        /// one row and takes column 0; with no row the loop never runs and 0 is returned. The Int64
        /// is cast in an unchecked context, so a negative value would wrap to a large unsigned
        /// number. A NULL column makes GetInt64 throw a non-SQL exception, which is not wrapped and
        /// reaches the caller as is.
        /// </summary>
        public static UInt64 GetIdentifier(string rConnectionString)
        {
            UInt64 Identifier = 0;
            SqlConnection tmpconn = new SqlConnection(rConnectionString);

            SqlCommand cmd = new SqlCommand("valtavanSP_Get_ID_CLASS", tmpconn);
            cmd.CommandType = CommandType.StoredProcedure;
            try
            {
                tmpconn.Open();
                // SingleRow lets the provider stop after the first row, so at most one value is
                // assigned in the loop below.
                SqlDataReader myReader = cmd.ExecuteReader(CommandBehavior.SingleRow);
                while (myReader.Read())
                {
                    Identifier = (UInt64)myReader.GetInt64(0);
                }
                myReader.Close();
                // Returning from inside try still runs the finally, so the connection is closed
                // before the caller receives the id.
                return Identifier;
            }
            catch (SqlException myerror)
            {
                // Only the message text of the SqlException is carried over; it is not attached as
                // InnerException, so its error number and stack trace are not available to
                // callers. Every wrapper in this class follows the same pattern.
                throw new System.ApplicationException("Ошибка GetIdentifier > " + myerror.Message);
            }
            finally
            {
                tmpconn.Close();
            }
        }

        // Проверка логина-пароля
        public static bool AuthUser(string connectionString, string userlogin, string pswd)
        {
            // Returns true when the output count from valtavanSP_Check_LoginPassword_User is above
            // zero, so a count of 2 also passes and 0 fails. The output parameter is read only
            // after the finally has closed the connection, which works because ExecuteNonQuery
            // fills in output values before it returns.
            int res = 0;

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_Check_LoginPassword_User", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 100));
            // A VarChar parameter with Size 100 sends at most 100 characters, so a longer login or
            // password is cut before the procedure sees it.
            cmd.Parameters["@parLOGIN"].Value = userlogin;
            cmd.Parameters.Add(new SqlParameter("@parPSWD", SqlDbType.VarChar, 100));
            cmd.Parameters["@parPSWD"].Value = pswd;

            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parCountUser", SqlDbType.Int, 0, System.Data.ParameterDirection.Output, false, 0, 0, "CountUser", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                // Only SqlException is converted; any other failure, such as an invalid connection
                // string passed to Open, leaves the method unchanged.
                throw new System.ApplicationException("AuthUser error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (int)cmd.Parameters["@parCountUser"].Value;

            // Возвращаем пользователя
            return (res > 0);
        }

        // Проверка логина-пароля
        public static int AuthUserNew(string connectionString, string userlogin, string pswd, int limit_user, int time_pause)
        {
            // Same call shape as AuthUser with two extra Int inputs, limit_user and time_pause,
            // passed through unchanged; instead of a yes or no it returns the raw output count and
            // leaves its reading to the caller. If the procedure leaves @parCountUser NULL, Value
            // holds DBNull and the int cast throws InvalidCastException after the connection is
            // closed.
            int res = 0;

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_Check_LoginPassword_User_New", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 100));
            cmd.Parameters["@parLOGIN"].Value = userlogin;
            cmd.Parameters.Add(new SqlParameter("@parPSWD", SqlDbType.VarChar, 100));
            cmd.Parameters["@parPSWD"].Value = pswd;
            cmd.Parameters.Add(new SqlParameter("@parLIMIT_USER", SqlDbType.Int, 4));
            cmd.Parameters["@parLIMIT_USER"].Value = limit_user;
            cmd.Parameters.Add(new SqlParameter("@parTIME_PAUSE", SqlDbType.Int, 4));
            cmd.Parameters["@parTIME_PAUSE"].Value = time_pause;

            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parCountUser", SqlDbType.Int, 0, System.Data.ParameterDirection.Output, false, 0, 0, "CountUser", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("AuthUser error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (int)cmd.Parameters["@parCountUser"].Value;

            // Возвращаем пользователя
            return res;
        }

        // Проверка логина-пароля и удаление
        public static int Check_LoginPassword_User_And_Delete(string connectionString, string userlogin, string pswd, int limit_user, int time_pause)
        {
            // Takes the same parameters as AuthUserNew and handles the result the same way, but
            // runs valtavanSP_Check_LoginPassword_User_And_Delete; whatever that procedure
            // changes, this method only relays its output count.
            int res = 0;

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_Check_LoginPassword_User_And_Delete", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 100));
            cmd.Parameters["@parLOGIN"].Value = userlogin;
            cmd.Parameters.Add(new SqlParameter("@parPSWD", SqlDbType.VarChar, 100));
            cmd.Parameters["@parPSWD"].Value = pswd;
            cmd.Parameters.Add(new SqlParameter("@parLIMIT_USER", SqlDbType.Int, 4));
            cmd.Parameters["@parLIMIT_USER"].Value = limit_user;
            cmd.Parameters.Add(new SqlParameter("@parTIME_PAUSE", SqlDbType.Int, 4));
            cmd.Parameters["@parTIME_PAUSE"].Value = time_pause;
            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parCountUser", SqlDbType.Int, 0, System.Data.ParameterDirection.Output, false, 0, 0, "CountUser", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("AuthUser error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (int)cmd.Parameters["@parCountUser"].Value;

            // Возвращаем пользователя
            return res;
        }

        /// <summary>
        /// True when the output count for this login and role id is above zero. The login is sent
        /// as VarChar(150) here, wider than the 100 characters used by the login checks above.
        /// </summary>
        public static bool CHECK_ACCESS_USER_TO_ROLE(string connectionString, string Userlogin, Int64 IdCurrentRole)
        {
            int res = 0;

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_CHECK_ACCESS_USER_TO_ROLE", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 150));
            cmd.Parameters["@parLOGIN"].Value = Userlogin;
            cmd.Parameters.Add(new SqlParameter("@parCURRENT_ROLE", SqlDbType.BigInt, 8));
            // The BigInt parameter takes the Int64 role id unchanged, so any id in the full Int64
            // range can be sent.
            cmd.Parameters["@parCURRENT_ROLE"].Value = IdCurrentRole;

            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parCountUser", SqlDbType.Int, 0, System.Data.ParameterDirection.Output, false, 0, 0, "CountUser", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("CHECK_ACCESS_USER_TO_ROLE error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (int)cmd.Parameters["@parCountUser"].Value;

            // Возвращаем пользователя
            return (res > 0);
        }

        /// <summary>
        /// Returns the Int output for the role id exactly as the procedure sets it; no range is
        /// enforced here, so callers must handle every value the procedure can produce.
        /// </summary>
        public static int GET_STATUS_ROLE(string connectionString, Int64 IdRole)
        {
            int res = 0;

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_STATUS_ROLE", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parROLE", SqlDbType.BigInt, 8));
            cmd.Parameters["@parROLE"].Value = IdRole;

            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parSTATUS_ROLE", SqlDbType.Int, 0, System.Data.ParameterDirection.Output, false, 0, 0, "STATUS_ROLE", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_STATUS_ROLE error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (int)cmd.Parameters["@parSTATUS_ROLE"].Value;

            // Возвращаем признак блокировки роли
            return res;
        }

        /// <summary>
        /// Sends a login and a process id to valtavanSP_WRITE_CURRENT_PROC and returns nothing;
        /// GetCurrentProcedure queries valtavanSP_GET_CURRENT_PROC with a login and returns an id.
        /// Failure shows up only as an ApplicationException, since there is no return code to
        /// check.
        /// </summary>
        public static void WriteCurrentProc(string connectionString, string userlogin, Int64 IdCurrentProc)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_WRITE_CURRENT_PROC", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 150));
            cmd.Parameters["@parLOGIN"].Value = userlogin;
            cmd.Parameters.Add(new SqlParameter("@parCURRENT_PROC", SqlDbType.BigInt, 8));
            cmd.Parameters["@parCURRENT_PROC"].Value = IdCurrentProc;

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("WriteCurrentProc error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

        }

        /// <summary>
        /// Role counterpart of WriteCurrentProc, paired with GetCurrentRole; same parameter types
        /// and the same throw-only failure path.
        /// </summary>
        public static void WriteCurrentRole(string connectionString, string userlogin, Int64 IdCurrentRole)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_WRITE_CURRENT_ROLE", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 150));
            cmd.Parameters["@parLOGIN"].Value = userlogin;
            cmd.Parameters.Add(new SqlParameter("@parCURRENT_ROLE", SqlDbType.BigInt, 8));
            cmd.Parameters["@parCURRENT_ROLE"].Value = IdCurrentRole;

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("WriteCurrentRole error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

        }

        public static Int64 GetCurrentProcedure(string connectionString, string userlogin)
        {
            Int64 res = 0;

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_CURRENT_PROC", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 150));
            cmd.Parameters["@parLOGIN"].Value = userlogin;

            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parCURRENT_PROC", SqlDbType.BigInt, 0, System.Data.ParameterDirection.Output, false, 0, 0, "CURRENT_PROC", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GetCurrentProcedure error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (Int64)cmd.Parameters["@parCURRENT_PROC"].Value;

            // Возвращаем пользователя
            return res;
        }

        public static Int64 GetCurrentRole(string connectionString, string userlogin)
        {
            Int64 res = 0;

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_CURRENT_ROLE", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 150));
            cmd.Parameters["@parLOGIN"].Value = userlogin;
            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parCURRENT_ROLE", SqlDbType.BigInt, 0, System.Data.ParameterDirection.Output, false, 0, 0, "CURRENT_ROLE", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GetCurrentProcedure error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (Int64)cmd.Parameters["@parCURRENT_ROLE"].Value;

            // Возвращаем пользователя
            return res;
        }

        public static Int64 GET_ID_POST_BY_LOGIN(string connectionString, string userlogin)
        {
            Int64 res = 0;

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_ID_POST_BY_LOGIN", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 150));
            cmd.Parameters["@parLOGIN"].Value = userlogin;

            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parID_ROLE", SqlDbType.BigInt, 0, System.Data.ParameterDirection.Output, false, 0, 0, "ID_ROLE", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_ID_POST_BY_LOGIN error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (Int64)cmd.Parameters["@parID_ROLE"].Value;

            // Возвращаем пользователя
            return res;
        }

        /// <summary>
        /// Passes a post id and returns the Int output as given; zero or negative counts are passed
        /// through without any check.
        /// </summary>
        public static int GetNumberVacancyRole(string connectionString, Int64 pId_Post)
        {
            int res = 0;

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_NUMBER_VACANCY_ROLE", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parID_POST", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_POST"].Value = pId_Post;

            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parNUMBER_VACANCY_ROLE", SqlDbType.Int, 0, System.Data.ParameterDirection.Output, false, 0, 0, "NUMBER_VACANCY_ROLE", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GetNumberVacancyRole error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (int)cmd.Parameters["@parNUMBER_VACANCY_ROLE"].Value;

            // Возвращаем количество вакантных позиций
            return res;
        }

        /// <summary>
        /// Reads a VarChar(500) output for a process id. A NULL output arrives as DBNull and makes
        /// the string cast throw InvalidCastException, so the initial empty string is never what
        /// the caller gets back.
        /// </summary>
        public static string GetNameCurrentProcedure(string connectionString, Int64 ID_CurrentProc)
        {
            string res = "";

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_NAME_CURRENT_PROC", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BP"].Value = ID_CurrentProc;

            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parNAME_CURRENT_PROC", SqlDbType.VarChar, 500, System.Data.ParameterDirection.Output, false, 0, 0, "NAME_CURRENT_PROC", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GetCurrentProcedure error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (string)cmd.Parameters["@parNAME_CURRENT_PROC"].Value;

            // Возвращаем пользователя
            return res;
        }

        public static string GetNameCurrentRole(string connectionString, Int64 ID_CurrentRole)
        {
            string res = "";

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_NAME_CURRENT_ROLE", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parID_POST", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_POST"].Value = ID_CurrentRole;

            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parNAME_CURRENT_ROLE", SqlDbType.VarChar, 500, System.Data.ParameterDirection.Output, false, 0, 0, "NAME_CURRENT_ROLE", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GetNameCurrentRole error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (string)cmd.Parameters["@parNAME_CURRENT_ROLE"].Value;

            // Возвращаем пользователя
            return res;
        }

        public static string GET_NAME_ROLE_BY_ID_BP(string connectionString, Int64 ID_Proc)
        {
            string res = "";

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_NAME_ROLE_BY_ID_BP", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BP"].Value = ID_Proc;

            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parNAME_ROLE", SqlDbType.VarChar, 500, System.Data.ParameterDirection.Output, false, 0, 0, "NAME_ROLE", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GetNameCurrentRole error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (string)cmd.Parameters["@parNAME_ROLE"].Value;

            // Возвращаем пользователя
            return res;
        }

        /// <summary>
        /// Differs from GET_NAME_ROLE_BY_ID_BP only in the stored procedure it runs; parameters,
        /// sizes and NULL behaviour are the same.
        /// </summary>
        public static string GET_NAME_ROLE_BY_ID_BP_FOR_SUBPROCESS(string connectionString, Int64 ID_Proc)
        {
            string res = "";

            SqlConnection conn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_NAME_ROLE_BY_ID_BP_FOR_SUBPROCESS", conn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BP"].Value = ID_Proc;

            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parNAME_ROLE", SqlDbType.VarChar, 500, System.Data.ParameterDirection.Output, false, 0, 0, "NAME_ROLE", DataRowVersion.Default, null));

            try
            {
                conn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GetNameCurrentRole error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }

            // Получаем значение выходного параметра
            res = (string)cmd.Parameters["@parNAME_ROLE"].Value;

            // Возвращаем пользователя
            return res;
        }

        /// <summary>
        /// Returns 1 when lnIdPost is a post anywhere under the element holding the post id that
        /// ReadBD.GET_ID_POST_CURRENT_USER gives for the login. It returns 0 when it is not, or
        /// when that id is 0, and -1 to -5 on failure. Example: post 12 sits in unit 5, whose
        /// subtree holds posts 12 and 13 and, inside a nested unit, post 20. Asking about 20 gives
        /// 1, and asking about 40 gives 0.
        /// </summary>
        public static int AccessCurrentUserToPost(string connectionString, string LoginCurrentUser, Int64 lnIdPost)
        {
            int retVal = 0;
            int k = 0;
            XElement vdoc = null;
            XElement parentPost = null;
            // Called outside the try, so an exception here reaches the caller instead of becoming
            // a negative code; a result of 0 ends the check before the plan is loaded.
            Int64 ID_POST_CURRENT_USER = ReadBD.GET_ID_POST_CURRENT_USER(connectionString, LoginCurrentUser);
            if (ID_POST_CURRENT_USER == 0)
            {
                retVal = 0;
                return retVal;
            }
            // From here on every exception is caught. k stays 1 until ExecuteReader returns, so a
            // failed Open or procedure call gives -1.
            k = 1;
            // 1. Читаем организационный план из БД.
            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_ORG"].Value = 1;

                // using disposes the connection even when reading throws, and the catch below
                // still sees the k reached so far.
                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    k = 2;
                    // With no row, vdoc stays null and the later Descendants call throws, which
                    // gives -5 rather than a code of its own; malformed XML throws inside this
                    // loop and gives -2.
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmlOrgPlan = myReader.GetSqlXml(0);
                        System.Xml.XmlReader xr = xmlOrgPlan.CreateReader();
                        vdoc = XElement.Load(xr);
                    }
                    k = 3;
                    myReader.Close();
                }
                k = 4;
                // Точка входа в цикл.
                string sID_POST_CURRENT_USER = Convert.ToString(ID_POST_CURRENT_USER);
                k = 5;
                // First() throws when no vroot carries the post id, so a plan that lacks the post
                // yields -5, not 0. The lookup compares strings exactly, so an id attribute
                // written with leading zeros or spaces will not match.
                XElement curREPort = (from elem in vdoc.Descendants("vroot")
                                      where (string)elem.Attribute("id") == sID_POST_CURRENT_USER
                                      select elem).First();
                // The parent is taken as the containing unit; if the matched element is the root,
                // Parent is null and the next query throws, again giving -5.
                parentPost = curREPort.Parent;

                retVal = 0;
                // Descendants, not Elements: posts inside nested units count too, and the starting
                // post itself is included, so asking about one's own post returns 1.
                var posts = from elPost in parentPost.Descendants("vroot")
                            where (string)elPost.Attribute("type") == "post"
                            select elPost;

                foreach (XElement itemPost in posts)
                {
                    string strIdPost;
                    Int64 IndIdPost;
                    strIdPost = itemPost.Attribute("id").Value;
                    IndIdPost = Convert.ToInt64(strIdPost);
                    // Compared as numbers, so an id attribute written as 007 matches 7 here even
                    // though the string lookup above would not match it; a post element without an
                    // id makes the loop throw and gives -5.
                    if (IndIdPost == lnIdPost)
                    {
                        retVal = 1;
                        break;
                    }
                }
            }
            catch (Exception myerror)
            {
                retVal = k * (-1);
            }

            return retVal;
        }

        /// <summary>
        /// Same walk and return codes as AccessCurrentUserToPost; only the starting post comes from
        /// ReadBD.GET_ID_POST_CURRENT_USER_AS_SU.
        /// </summary>
        public static int AccessCurrentUserToPostAsSu(string connectionString, string LoginCurrentUser, Int64 lnIdPost)
        {
            int retVal = 0;
            int k = 0;
            XElement vdoc = null;
            XElement parentPost = null;
            Int64 ID_POST_CURRENT_USER = ReadBD.GET_ID_POST_CURRENT_USER_AS_SU(connectionString, LoginCurrentUser);
            if (ID_POST_CURRENT_USER == 0)
            {
                retVal = 0;
                return retVal;
            }
            k = 1;
            // 1. Читаем организационный план из БД.
            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_ORG"].Value = 1;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    k = 2;
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmlOrgPlan = myReader.GetSqlXml(0);
                        System.Xml.XmlReader xr = xmlOrgPlan.CreateReader();
                        vdoc = XElement.Load(xr);
                    }
                    k = 3;
                    myReader.Close();
                }
                k = 4;
                // Точка входа в цикл.
                string sID_POST_CURRENT_USER = Convert.ToString(ID_POST_CURRENT_USER);
                k = 5;
                XElement curREPort = (from elem in vdoc.Descendants("vroot")
                                      where (string)elem.Attribute("id") == sID_POST_CURRENT_USER
                                      select elem).First();
                parentPost = curREPort.Parent;

                retVal = 0;
                var posts = from elPost in parentPost.Descendants("vroot")
                            where (string)elPost.Attribute("type") == "post"
                            select elPost;

                foreach (XElement itemPost in posts)
                {
                    string strIdPost;
                    Int64 IndIdPost;
                    strIdPost = itemPost.Attribute("id").Value;
                    IndIdPost = Convert.ToInt64(strIdPost);
                    if (IndIdPost == lnIdPost)
                    {
                        retVal = 1;
                        break;
                    }
                }
            }
            catch (Exception myerror)
            {
                retVal = k * (-1);
            }

            return retVal;
        }


        /// <summary>
        /// Looks at the posts that are direct children of lnIdPost's parent, in document order, and
        /// fetches each one's status from the database. The first post with status 1 decides: 0 if
        /// it is lnIdPost itself, 1 if it is another post. A status of -1 met first returns 99;
        /// other statuses are skipped, and 0 is returned if the loop ends without a match. Example:
        /// siblings A(0), B(1), C(1) give 1 for lnIdPost A and 0 for lnIdPost B.
        /// </summary>
        public static int CheckChiefDepartment(string connectionString, Int64 lnIdPost)
        {
            int retVal = 0;
            int k = 0;
            XElement vdoc = null;
            XElement parentPost = null;

            k = 1;
            // 1. Читаем организационный план из БД.
            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_ORG"].Value = 1;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    k = 2;
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmlOrgPlan = myReader.GetSqlXml(0);
                        System.Xml.XmlReader xr = xmlOrgPlan.CreateReader();
                        vdoc = XElement.Load(xr);
                    }
                    k = 3;
                    myReader.Close();
                }
                k = 4;
                // Точка входа в цикл.
                string sID_POST = Convert.ToString(lnIdPost);
                k = 5;
                // The starting element is lnIdPost itself, so no ReadBD lookup is made; an id
                // missing from the plan makes First() throw and gives -5.
                XElement el = (from elem in vdoc.Descendants("vroot")
                               where (string)elem.Attribute("id") == sID_POST
                               select elem).First();

                parentPost = el.Parent;

                retVal = 0;
                // Elements limits the search to direct children, so posts inside nested units are
                // never examined here.
                var posts = from elPost in parentPost.Elements("vroot")
                            where (string)elPost.Attribute("type") == "post"
                            select elPost;

                foreach (XElement itemPost in posts)
                {
                    string strIdPost;
                    Int64 IdPost;
                    Int32 nStatusPost;
                    strIdPost = itemPost.Attribute("id").Value;
                    IdPost = Convert.ToInt64(strIdPost);
                    // One database round trip per sibling until the loop breaks; GetStatusPost
                    // rethrows SqlException as ApplicationException, which the catch turns into
                    // -5.
                    nStatusPost = GetStatusPost(connectionString, IdPost);
                    // This test must come before the plain status-1 test: reversed, lnIdPost's own
                    // post would report 1 instead of 0.
                    if (nStatusPost == 1 && lnIdPost == IdPost)
                    {
                        retVal = 0;
                        break;
                    }
                    if (nStatusPost == 1)
                    {
                        retVal = 1;
                        break;
                    }
                    // Reached only for a post whose status is not 1, so -1 ends the walk with 99
                    // only when no earlier sibling had status 1.
                    if (nStatusPost == -1)
                    {
                        retVal = 99;
                        break;
                    }
                }
            }
            catch (Exception myerror)
            {
                retVal = k * (-1);
            }

            return retVal;

        }

        /// <summary>
        /// Same sibling walk as CheckChiefDepartment with status 9 in place of 1: 0 if the first
        /// status-9 sibling is lnIdPost, 1 if it is another post, 99 if a -1 comes first, otherwise
        /// 0.
        /// </summary>
        public static int CheckSuperUser(string connectionString, Int64 lnIdPost)
        {
            int retVal = 0;
            int k = 0;
            XElement vdoc = null;
            XElement parentPost = null;

            k = 1;
            // 1. Читаем организационный план из БД.
            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_ORG"].Value = 1;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    k = 2;
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmlOrgPlan = myReader.GetSqlXml(0);
                        System.Xml.XmlReader xr = xmlOrgPlan.CreateReader();
                        vdoc = XElement.Load(xr);
                    }
                    k = 3;
                    myReader.Close();
                }
                k = 4;
                // Точка входа в цикл.
                string sID_POST = Convert.ToString(lnIdPost);
                k = 5;
                XElement el = (from elem in vdoc.Descendants("vroot")
                               where (string)elem.Attribute("id") == sID_POST
                               select elem).First();

                parentPost = el.Parent;

                retVal = 0;
                var posts = from elPost in parentPost.Elements("vroot")
                            where (string)elPost.Attribute("type") == "post"
                            select elPost;

                foreach (XElement itemPost in posts)
                {
                    string strIdPost;
                    Int64 IdPost;
                    Int32 nStatusPost;
                    strIdPost = itemPost.Attribute("id").Value;
                    IdPost = Convert.ToInt64(strIdPost);
                    nStatusPost = GetStatusPost(connectionString, IdPost);
                    if (nStatusPost == 9 && lnIdPost == IdPost)
                    {
                        retVal = 0;
                        break;
                    }
                    if (nStatusPost == 9)
                    {
                        retVal = 1;
                        break;
                    }
                    if (nStatusPost == -1)
                    {
                        retVal = 99;
                        break;
                    }
                }
            }
            catch (Exception myerror)
            {
                retVal = k * (-1);
            }

            return retVal;

        }

        /// <summary>
        /// Returns 1 when lnIdUnit is the element directly holding the login's post or any unit
        /// nested below it. It returns 0 otherwise, or when the login has no post, and -1 to -5 on
        /// failure. Example: post 12 in unit 5, with child unit 8 and grandchild unit 9: units 5, 8
        /// and 9 give 1, and a sibling unit 6 gives 0.
        /// </summary>
        public static int AccessCurrentUserToUnit(string connectionString, string LoginCurrentUser, Int64 lnIdUnit)
        {
            int retVal = 0;
            int k = 0;
            XElement vdoc = null;
            XElement parentPost = null;
            Int64 ID_POST_CURRENT_USER = ReadBD.GET_ID_POST_CURRENT_USER(connectionString, LoginCurrentUser);
            if (ID_POST_CURRENT_USER == 0)
            {
                retVal = 0;
                return retVal;
            }
            k = 1;
            // 1. Читаем организационный план из БД.
            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_ORG"].Value = 1;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    k = 2;
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmlOrgPlan = myReader.GetSqlXml(0);
                        System.Xml.XmlReader xr = xmlOrgPlan.CreateReader();
                        vdoc = XElement.Load(xr);
                    }
                    k = 3;
                    myReader.Close();
                }
                k = 4;
                // Точка входа в цикл.
                string sID_POST_CURRENT_USER = Convert.ToString(ID_POST_CURRENT_USER);
                k = 5;
                XElement el = (from elem in vdoc.Descendants("vroot")
                               where (string)elem.Attribute("id") == sID_POST_CURRENT_USER
                               select elem).First();

                parentPost = el.Parent;

                // Requires the parent to carry a numeric id attribute; a missing or non-numeric id
                // throws and returns -5.
                Int64 nIdUnit = Convert.ToInt64(parentPost.Attribute("id").Value);

                // The parent is checked on its own because the Descendants query below never
                // includes the element it starts from.
                if (lnIdUnit == nIdUnit)
                {
                    retVal = 1;
                    // Returning inside try skips nothing, because there is no finally here and the
                    // plan connection was already disposed by the using block.
                    return retVal;
                }

                retVal = 0;

                // Descendants again, so units at any depth below the containing element match, not
                // only its direct child units.
                var posts = from elUnit in parentPost.Descendants("vroot")
                                     where (string)elUnit.Attribute("type") == "unit"
                                     select elUnit;

                foreach (XElement itemUnit in posts)
                {
                    string strIdUnit;
                    Int64 IndIdUnit;
                    strIdUnit = itemUnit.Attribute("id").Value;
                    IndIdUnit = Convert.ToInt64(strIdUnit);
                    if (IndIdUnit == lnIdUnit)
                    {
                        retVal = 1;
                        break;
                    }
                }
            }
            catch (Exception myerror)
            {
                retVal = k * (-1);
            }

            return retVal;

        }

        /// <summary>
        /// Same walk and return codes as AccessCurrentUserToUnit; only the starting post comes from
        /// ReadBD.GET_ID_POST_CURRENT_USER_AS_SU.
        /// </summary>
        public static int AccessCurrentUserToUnitAsSu(string connectionString, string LoginCurrentUser, Int64 lnIdUnit)
        {
            int retVal = 0;
            int k = 0;
            XElement vdoc = null;
            XElement parentPost = null;
            Int64 ID_POST_CURRENT_USER = ReadBD.GET_ID_POST_CURRENT_USER_AS_SU(connectionString, LoginCurrentUser);
            if (ID_POST_CURRENT_USER == 0)
            {
                retVal = 0;
                return retVal;
            }
            k = 1;
            // 1. Читаем организационный план из БД.
            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_ORG"].Value = 1;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    k = 2;
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmlOrgPlan = myReader.GetSqlXml(0);
                        System.Xml.XmlReader xr = xmlOrgPlan.CreateReader();
                        vdoc = XElement.Load(xr);
                    }
                    k = 3;
                    myReader.Close();
                }
                k = 4;
                // Точка входа в цикл.
                string sID_POST_CURRENT_USER = Convert.ToString(ID_POST_CURRENT_USER);
                k = 5;
                XElement el = (from elem in vdoc.Descendants("vroot")
                               where (string)elem.Attribute("id") == sID_POST_CURRENT_USER
                               select elem).First();

                parentPost = el.Parent;

                Int64 nIdUnit = Convert.ToInt64(parentPost.Attribute("id").Value);

                if (lnIdUnit == nIdUnit)
                {
                    retVal = 1;
                    return retVal;
                }

                retVal = 0;

                var posts = from elUnit in parentPost.Descendants("vroot")
                            where (string)elUnit.Attribute("type") == "unit"
                            select elUnit;

                foreach (XElement itemUnit in posts)
                {
                    string strIdUnit;
                    Int64 IndIdUnit;
                    strIdUnit = itemUnit.Attribute("id").Value;
                    IndIdUnit = Convert.ToInt64(strIdUnit);
                    if (IndIdUnit == lnIdUnit)
                    {
                        retVal = 1;
                        break;
                    }
                }
            }
            catch (Exception myerror)
            {
                retVal = k * (-1);
            }

            return retVal;

        }

        /// <summary>
        /// Returns 1 when the element two levels above the login's post, its parent's parent, has
        /// type org, and otherwise 0; -1 to -5 on failure. Example: org &gt; unit 5 &gt; post 12
        /// gives 1. Post 12 placed directly under org gives 0, since the test looks one level
        /// higher than org.
        /// </summary>
        public static int CheckDirectorOrganization(string connectionString, string LoginCurrentUser)
        {
            int retVal = 0;
            int k = 0;
            XElement vdoc = null;
            XElement parentPost = null;
            Int64 ID_POST_CURRENT_USER = ReadBD.GET_ID_POST_CURRENT_USER(connectionString, LoginCurrentUser);
            if (ID_POST_CURRENT_USER == 0)
            {
                retVal = 0;
                return retVal;
            }
            k = 1;
            // 1. Читаем организационный план из БД.
            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_ORG"].Value = 1;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    k = 2;
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmlOrgPlan = myReader.GetSqlXml(0);
                        System.Xml.XmlReader xr = xmlOrgPlan.CreateReader();
                        vdoc = XElement.Load(xr);
                    }
                    k = 3;
                    myReader.Close();
                }
                k = 4;
                // Точка входа в цикл.
                string sID_POST_CURRENT_USER = Convert.ToString(ID_POST_CURRENT_USER);
                k = 5;
                XElement el = (from elem in vdoc.Descendants("vroot")
                               where (string)elem.Attribute("id") == sID_POST_CURRENT_USER
                               select elem).First();

                // If the post element is the root, Parent is null and the next line throws, giving
                // -5.
                parentPost = el.Parent;

                XElement elParentUnit = parentPost.Parent;

                // The null guard and the string cast turn a missing grandparent or a missing type
                // attribute into null, which fails the comparison and leaves 0 instead of
                // throwing.
                string strTypeElParentUnit = (elParentUnit == null) ? null : (string)elParentUnit.Attribute("type");

                
                // Exact, case-sensitive comparison; a type of Org would not count.
                if(strTypeElParentUnit == "org")
                {
                    retVal = 1;
                }

            }
            catch (Exception myerror)
            {
                retVal = k * (-1);
            }

            return retVal;

        }

        /// <summary>
        /// Returns 1 when the login's post sits directly under an element of type org. It returns 0
        /// when it does not, when the login has no post or when the post is absent from the plan,
        /// and -1 to -5 on failure. Unlike CheckDirectorOrganization it tests the parent, not the
        /// grandparent, and it counts matches first so that a missing post gives 0 instead of -5.
        /// </summary>
        public static int CheckDirectorCompany(string connectionString, string LoginCurrentUser)
        {
            int retVal = 0;
            int k = 0;
            XElement vdoc = null;
            XElement parentPost = null;
            Int64 ID_POST_CURRENT_USER = ReadBD.GET_ID_POST_CURRENT_USER(connectionString, LoginCurrentUser);
            if (ID_POST_CURRENT_USER == 0)
            {
                retVal = 0;
                return retVal;
            }
            k = 1;
            // 1. Читаем организационный план из БД.
            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_ORG"].Value = 1;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    k = 2;
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmlOrgPlan = myReader.GetSqlXml(0);
                        System.Xml.XmlReader xr = xmlOrgPlan.CreateReader();
                        vdoc = XElement.Load(xr);
                    }
                    k = 3;
                    myReader.Close();
                }
                k = 4;
                // Точка входа в цикл.
                string sID_POST_CURRENT_USER = Convert.ToString(ID_POST_CURRENT_USER);
                k = 5;

                int qqq;
                qqq = 0;
                // Count() walks the whole plan once and First() below walks it again; the count
                // chooses between 0 and the parent test without relying on an exception.
                qqq = (from elemP in vdoc.Descendants("vroot")
                                         where (string)elemP.Attribute("id") == sID_POST_CURRENT_USER
                                         select elemP).Count();
                if( qqq > 0 )
                {
                    XElement el2 = (from elem in vdoc.Descendants("vroot")
                                    where (string)elem.Attribute("id") == sID_POST_CURRENT_USER
                                    select elem).First();

                    parentPost = el2.Parent;

                    // Attribute("type").Value needs the parent to have a type attribute; without
                    // one the access throws and the method returns -5.
                    string typeParent = parentPost.Attribute("type").Value;

                    if( typeParent == "org")
                    {
                        retVal = 1;
                    }

                } else
                {
                    retVal = 0;
                }
            }
            catch (Exception myerror)
            {
                retVal = k * (-1);
            }

            return retVal;
        }

        /// <summary>
        /// Records lnIdUnit and every unit nested below it, at any depth, as selected for the
        /// login's user through WriteBD.INSERT_USER_UNIT_TO_TSELECT_UNIT, one call per unit.
        /// Returns 0 on success, -11 when the login maps to user id 0, and -1 to -5 on failure.
        /// Example: unit 5 with child unit 8 and grandchild 9 under 8 triggers inserts for 5, 8 and
        /// 9, in that order.
        /// </summary>
        public static int WriteSelectUnit(string connectionString, string LoginCurrentUser, Int64 lnIdUnit)
        {
            int retVal = 0;
            int k = 0;
            XElement vdoc = null;
            Int64 ID_USER = ReadBD.GET_ID_USER_BY_LOGIN(connectionString, LoginCurrentUser);
            if (ID_USER == 0)
            {
                // -11 lies outside the -1 to -5 range produced by the catch, so callers can tell a
                // missing user apart from a failed plan walk.
                retVal = -11;
                return retVal;
            }
            // 1. Пишем выбранное подразделение (ID_UNIT_VIB).
            WriteBD.INSERT_USER_UNIT_TO_TSELECT_UNIT(connectionString, ID_USER, lnIdUnit);

            // The selected unit was inserted just before this, outside the try, so its exceptions
            // propagate; a later failure such as -5 for a unit absent from the plan still leaves
            // that first row written.
            k = 1;
            // 2. Читаем организационный план из БД.
            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_ORG", SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_ORG"].Value = 1;

                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    k = 2;
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml xmlOrgPlan = myReader.GetSqlXml(0);
                        System.Xml.XmlReader xr = xmlOrgPlan.CreateReader();
                        vdoc = XElement.Load(xr);
                    }
                    k = 3;
                    myReader.Close();
                }
                k = 4;
                // Точка входа в цикл.
                string sID_UNIT_VIB = Convert.ToString(lnIdUnit);
                k = 5;
                // The starting element is the selected unit, not the login's post; First() throws,
                // giving -5, when no vroot has that id.
                XElement el = (from elem in vdoc.Descendants("vroot")
                               where (string)elem.Attribute("id") == sID_UNIT_VIB
                               select elem).First();
                retVal = 0;
                // Заполнение таблицы выбранных пользователем подразделений.
                var posts = from elUnit in el.Descendants("vroot")
                                     where (string)elUnit.Attribute("type") == "unit"
                                     select elUnit;

                // Descendants excludes el itself, so lnIdUnit is not inserted a second time; an
                // exception partway through leaves the rows inserted so far and returns -5.
                foreach (XElement itemUnit in posts)
                {
                    string strIdUnit;
                    Int64 nIdUnit;
                    strIdUnit = itemUnit.Attribute("id").Value;
                    nIdUnit = Convert.ToInt64(strIdUnit);
                    WriteBD.INSERT_USER_UNIT_TO_TSELECT_UNIT(connectionString, ID_USER, nIdUnit);
                }

            }
            catch (Exception myerror)
            {
                retVal = k * (-1);
            }

            return retVal;

        }

        public static int GetStatusPost(string connectionString, Int64 lnIdPost)
        {
            int retVal = 0;
            SqlConnection tmpconn = new SqlConnection(connectionString);

            SqlCommand cmd = new SqlCommand("valtavanSP_GET_STATUS_POST", tmpconn);
            cmd.CommandType = CommandType.StoredProcedure;

            // Входящие параметры
            cmd.Parameters.Add(new SqlParameter("@parID_POST", SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_POST"].Value = lnIdPost;
            // Выходной параметр
            cmd.Parameters.Add(new SqlParameter("@parRETURN_STATUS", SqlDbType.Int, 0, System.Data.ParameterDirection.Output, false, 0, 0, "RETURN_STATUS", DataRowVersion.Default, null));

            try
            {
                tmpconn.Open();

                // Выполняем процедуру
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_STATUS_POST error. " + ex.Message);
            }
            finally
            {
                tmpconn.Close();
            }

            // Получаем значение выходного параметра
            retVal = (int)cmd.Parameters["@parRETURN_STATUS"].Value;
            string str_mess;
            str_mess = Convert.ToString(retVal);

            return retVal;
        }

        // Функция производит проверку введенного времени, разделенного двоеточиями. Контроль идет, что вводилось именно время.
        // результат возвращаем 0 -- ошибок нет, номер ошибки > 0.
        public static int CheckTime(string strokaTime)
        {
            // Returns 0 for text of the exact form dd:dd:dd with minutes and seconds at most 59, 2
            // when minutes exceed 59, 3 when seconds do, and 4 when the pattern fails. Examples:
            // 08:30:15 gives 0, 08:75:00 gives 2, and 8:30:15 gives 4 because each field needs two
            // digits.
            int rez = 0;
            string rt = strokaTime;
            // The anchors and fixed groups require exactly three two-character fields joined by
            // colons, so Split always yields three parts for matching input; a null argument makes
            // IsMatch throw ArgumentNullException.
            System.Text.RegularExpressions.Regex MyRegex = new System.Text.RegularExpressions.Regex(@"^\d{2}:\d{2}:\d{2}$");
            if (MyRegex.IsMatch(rt))
            {
                string[] ArrStr;
                ArrStr = rt.Split(new char[] { ':' });
                Int32 VarHour = Convert.ToInt32(ArrStr[0]);
                Int32 VarMinute = Convert.ToInt32(ArrStr[1]);
                Int32 VarSecond = Convert.ToInt32(ArrStr[2]);
                if (VarMinute > 59)
                {
                    rez = 2;
                    return rez;
                }
                if (VarSecond > 59)
                {
                    rez = 3;
                    return rez;
                }

            }
            else
            {
                rez = 4;
                return rez;
            }

            return rez;
        }

        // Функция производит проверку введенного времени, разделенного двоеточиями. Контроль идет, что вводилось именно время.
        // результат возвращаем 0 -- ошибок нет, номер ошибки > 0.
        public static int CheckTimeT(string strokaTime)
        {
            // Two-field variant for dd:dd: 1 when the first field exceeds 59, 2 when the second
            // does, 3 when the pattern fails, otherwise 0. Examples: 45:10 gives 0, 60:10 gives 1,
            // 10:60 gives 2 and 10:5 gives 3. Its codes differ from CheckTime, where 3 means bad
            // seconds and 4 means bad format, so the two results cannot share one lookup table.
            int rez = 0;
            string rt = strokaTime;
            System.Text.RegularExpressions.Regex MyRegex = new System.Text.RegularExpressions.Regex(@"^\d{2}:\d{2}$");
            if (MyRegex.IsMatch(rt))
            {
                string[] ArrStr;
                ArrStr = rt.Split(new char[] { ':' });
                Int32 VarHour = Convert.ToInt32(ArrStr[0]);
                Int32 VarMinute = Convert.ToInt32(ArrStr[1]);
                if (VarHour > 59)
                {
                    rez = 1;
                    return rez;
                }
                if (VarMinute > 59)
                {
                    rez = 2;
                    return rez;
                }

            }
            else
            {
                rez = 3;
                return rez;
            }

            return rez;
        }

        // Функция производит проверку введенной даты, на http://msdn.microsoft.com/en-us/library/7h9bszxx%28v=VS.110%29.aspx
        // результат возвращаем 0 -- ошибок нет, номер ошибки > 0.
        public static int CheckDate(string strokaDate)
        {
            // Accepts whatever DateTime.TryParse accepts under the current culture, so the same
            // text can pass under one server culture and fail under another. Returns 1 for
            // unparsable, null or empty input, otherwise 0; the parsed value is discarded.
            int rez = 0;
            DateTime myDateTime;
            if (!DateTime.TryParse(strokaDate, out myDateTime))
            {
                rez = 1;
            }
            return rez;
        }

        /// <summary>
        /// Appends strokaText and a line break to Path_file, creating the file if it does not
        /// exist. Returns 0, or -1 when anything throws, such as a missing directory, a locked file
        /// or a bad path. The using block closes the file before returning, so each call opens it
        /// again.
        /// </summary>
        public static int WriteTextLine(string strokaText, string Path_file)
        {
            int rez=0;
            try
            {
            using (System.IO.StreamWriter file = System.IO.File.AppendText(Path_file))
            {
                file.WriteLine(strokaText);
            }
            }
            catch (Exception e)
            {
                rez = -1;
            }
            return rez;
        }

        /// <summary>
        /// Same behaviour and return codes as WriteTextLine.
        /// </summary>
        public static int WriteLogLine(string strokaText, string Path_file)
        {
            int rez = 0;
            try
            {
                using (System.IO.StreamWriter file = System.IO.File.AppendText(Path_file))
                {
                    file.WriteLine(strokaText);
                }
            }
            catch (Exception e)
            {
                rez = -1;
            }

            return rez;
        }

        /// <summary>
        /// Writes one fixed-width table row: nine fields from par_strokaLog, each padded or cut to
        /// a set width and framed by | characters, appended to Path_file. The widths are 30 for the
        /// event, process, subprocess and role names, 22 for the event type, 20 for the time and
        /// both resource counts, and 7 for the token. Returns 0, or -1 if the append throws.
        /// </summary>
        public static int WriteLogModeling(Cl_LogModeling par_strokaLog, string Path_file)
        {
            int rez=0;
            string strNameEv = par_strokaLog.name_ev;
            string strNameProc = par_strokaLog.name_proc;
            string strNameSubDiagr = par_strokaLog.name_subprocess;
            string strTypeEv = par_strokaLog.type_event;
            string strTimeOnScale = par_strokaLog.time_on_scale;
            string strRole = par_strokaLog.role;
            string strNumHoldResources = par_strokaLog.num_hold_resources;
            string strCountFreeResources = par_strokaLog.count_free_resources;
            string strToken = par_strokaLog.token;

            // Padding to one more than the width and then taking that width makes every field
            // exactly that wide: a 5-character name gets 25 trailing spaces, and a 40-character
            // name loses its last 10. A null field throws NullReferenceException here, before the
            // try, so it reaches the caller.
            strNameEv = strNameEv.PadRight(31);
            strNameEv = strNameEv.Substring(0, 30);
            strNameProc = strNameProc.PadRight(31);
            strNameProc = strNameProc.Substring(0, 30);
            strNameSubDiagr = strNameSubDiagr.PadRight(31);
            strNameSubDiagr = strNameSubDiagr.Substring(0, 30);
            strTypeEv = strTypeEv.PadRight(23);
            strTypeEv = strTypeEv.Substring(0, 22);
            strTimeOnScale = strTimeOnScale.PadRight(21);
            strTimeOnScale = strTimeOnScale.Substring(0, 20);
            strRole = strRole.PadRight(31);
            strRole = strRole.Substring(0, 30);
            strNumHoldResources = strNumHoldResources.PadRight(21);
            strNumHoldResources = strNumHoldResources.Substring(0, 20);
            strCountFreeResources = strCountFreeResources.PadRight(21);
            strCountFreeResources = strCountFreeResources.Substring(0, 20);

            // The token column is 7 wide, by the same pad-then-cut rule.
            strToken = strToken.PadRight(8);
            strToken = strToken.Substring(0, 7);


            // Fields total 30*4 + 22 + 20*3 + 7 = 209 characters; with the 10 separators every row
            // is 219 characters long, so the columns line up from one line to the next.
            string strokaText = "|" + strNameEv + "|" + strNameProc + "|" + strNameSubDiagr + "|" + strTypeEv + "|" + strTimeOnScale + "|" + strRole + "|" + strNumHoldResources + "|" + strCountFreeResources + "|" + strToken + "|";
            
            try
                {
                    using (System.IO.StreamWriter file = System.IO.File.AppendText(Path_file))
                    {
                        file.WriteLine(strokaText);
                    }
                }
            catch (Exception e)
                {
                    rez = -1;
                }
            return rez;
        }

        /// <summary>
        /// Appends a timestamped line to Logbook\log_register.txt under the application's physical
        /// root. HttpContext.Current is dereferenced outside the try, so the method must run inside
        /// an HTTP request; elsewhere Current is null and the property access throws to the caller
        /// instead of returning -1.
        /// </summary>
        public static int WriteLogbook(string logstring)
        {
            int rez = 0;
            HttpContext ctx = HttpContext.Current;
            string strCurrentPath = ctx.Request.PhysicalApplicationPath;
            // The folder name is appended directly, so the path relies on PhysicalApplicationPath
            // ending with a separator. File.AppendText creates the file but not the Logbook
            // folder, and a missing folder makes this method return -1.
            string strLogPath = strCurrentPath + "Logbook";

            DateTime myDateTime = DateTime.Now;
            // MMMM gives the full month name in the current culture, so the prefix is the day, the
            // month name, the four-digit year, a bar and the 24-hour time, and its wording changes
            // with the server culture.
            string dtsample = myDateTime.ToString("dd MMMM yyyy | HH:mm:ss");

            string filename = "\\log_register.txt";
            string strLogFile = strLogPath + filename;
            try
            {
                using (System.IO.StreamWriter file = System.IO.File.AppendText(strLogFile))
                {
                    file.WriteLine(dtsample + " ### " + logstring);
                }
            }
            catch (Exception e)
            {
                rez = -1;
            }
            return rez;
        }

        /// <summary>
        /// Same line format as WriteLogbook, written to DirRootSite\Logbook\log_error.txt. The path
        /// comes wholly from DirRootSite, so a missing request context does not stop the write; a
        /// missing folder returns -1.
        /// </summary>
        public static int WriteErrorLogbook(string ErrorString, string DirRootSite)
        {
            int rez = 0;
            HttpContext ctx = HttpContext.Current;
            string strLogPath = DirRootSite + "\\Logbook";

            DateTime myDateTime = DateTime.Now;
            string dtsample = myDateTime.ToString("dd MMMM yyyy | HH:mm:ss");

            string filename = "\\log_error.txt";
            string strLogFile = strLogPath + filename;
            try
            {
                using (System.IO.StreamWriter file = System.IO.File.AppendText(strLogFile))
                {
                    file.WriteLine(dtsample + " ### " + ErrorString);
                }
            }
            catch (Exception e)
            {
                rez = -1;
            }
            return rez;
        }

        /// <summary>
        /// Appends a timestamped line to debug.txt inside DirDEBUG, in the same format as the other
        /// logbooks. Returns -1 if the folder is missing or the append fails for any other reason.
        /// </summary>
        public static int WriteDebugLogbook(string DebugString, string DirDEBUG)
        {
            int rez = 0;
            HttpContext ctx = HttpContext.Current;
            string strLogPath = DirDEBUG;

            DateTime myDateTime = DateTime.Now;
            string dtsample = myDateTime.ToString("dd MMMM yyyy | HH:mm:ss");

            string filename = "\\debug.txt";
            string strLogFile = strLogPath + filename;
            try
            {
                using (System.IO.StreamWriter file = System.IO.File.AppendText(strLogFile))
                {
                    file.WriteLine(dtsample + " ### " + DebugString);
                }
            }
            catch (Exception e)
            {
                rez = -1;
            }
            return rez;
        }

    }
}

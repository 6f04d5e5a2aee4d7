/*
 * Reads planning data from SQL Server for the static ReadBD helpers. Each method opens its own
 * SqlConnection from the connection string it receives, calls one stored procedure and closes the
 * connection before returning; no state is shared between calls. Results come back in four shapes:
 * an XML column serialized to a string, lists of name/identifier rows, a scalar taken from an
 * output parameter, and attribute or status values read from a single row. Errors follow three
 * conventions. The XML readers wrap any exception with a numeric progress code, the list and
 * scalar readers wrap SqlException with a method or procedure name, and the attribute and status
 * readers catch SqlException and put a negative progress code into the value they return.
 */
using System;
using System.Xml.Linq;
using System.Xml;


using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Collections.Generic;

namespace GaldaZa
{
    public partial class ReadBD
    {
        public static string READ_PLAN_PROCESS_MODEL(string pConnectionString)
        {
            int kod = 1;
            XElement xele1 = null;
            string p_xele1 = "";

            // kod is 2 from here until the reader exists, so a failure while building the command,
            // opening the connection or executing the procedure is reported as 2. The value 1 set
            // above is always overwritten before the try, so it never appears in a message.
            kod = 2;
            try
            {

                SqlConnection myConnection = new SqlConnection(pConnectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES_MODEL", myConnection);
                myCommand.CommandType = System.Data.CommandType.StoredProcedure;

                myCommand.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_PROCESS", System.Data.SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_PROCESS"].Value = 1;

                // The using block disposes the connection when the block ends, including when XML
                // parsing throws, so the error path does not leave the connection open.
                using (myConnection)
                {
                    myConnection.Open();

                    // SingleRow lets the provider stop after one row; if more rows did come back,
                    // the loop would keep only the last XElement.
                    SqlDataReader myReader1 = myCommand.ExecuteReader(CommandBehavior.SingleRow);

                    // From here on, a failure while reading or parsing the XML column, such as
                    // content XElement.Load cannot parse, reports code 4.
                    kod = 4;

                    while (myReader1.Read())
                    {
                        SqlXml xml1 = myReader1.GetSqlXml(0);
                        System.Xml.XmlReader xmlReader = xml1.CreateReader();
                        xele1 = XElement.Load(xmlReader);
                    };
                    // Code 5 covers everything after the loop, including the ToString below.
                    kod = 5;
                    myReader1.Close();
                }
                // When the procedure returns no row, xele1 is still null here. The call then
                // throws NullReferenceException, and the caller sees "READ_PLAN_PROCESS_MODEL: 5
                // error.>>" followed by that exception's message rather than an empty string.
                p_xele1 = xele1.ToString();

            }
            catch (System.Exception e)
            {
                // Only e.Message is copied into the new exception; the original is not attached as
                // InnerException, so its type and stack trace do not reach the caller.
                throw new ApplicationException("READ_PLAN_PROCESS_MODEL: " + Convert.ToString(kod) + " error.>>" + e.Message);
            }
            return p_xele1;

        }
        public static string READ_PLAN_PROCESS_RUN(string pConnectionString, long IdRun)
        {
            int kod = 1;
            XElement xele1 = null;
            string p_xele1 = "";
            kod = 2;
            try
            {

                SqlConnection myConnection = new SqlConnection(pConnectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES_RUN", myConnection);
                myCommand.CommandType = System.Data.CommandType.StoredProcedure;

                myCommand.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_MODELING", System.Data.SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_MODELING"].Value = IdRun;

                using (myConnection)
                {
                    myConnection.Open();

                    SqlDataReader myReader1 = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    kod = 4;
                    while (myReader1.Read())
                    {
                        SqlXml xml1 = myReader1.GetSqlXml(0);
                        System.Xml.XmlReader xmlReader = xml1.CreateReader();
                        xele1 = XElement.Load(xmlReader);
                    };
                    kod = 5;
                    myReader1.Close();
                }
                p_xele1 = xele1.ToString();

            }
            catch (System.Exception e)
            {
                throw new ApplicationException("READ_PLAN_PROCESS_RUN: " + Convert.ToString(kod) + " error.>>" + e.Message);
            }
            return p_xele1;

        }
        /// <summary>
        /// Selects the run by a date-time string instead of an identifier. The string is sent
        /// unchanged as VarChar, and the method does no parsing or checking of its own, so its
        /// format must be whatever the procedure expects. Error handling and the empty-result
        /// behaviour match READ_PLAN_PROCESS_RUN.
        /// </summary>
        public static string READ_PLAN_PROCESS_RUN_BY_DATE_TIME(string pConnectionString, string DATE_TIME_RUN)
        {
            int kod = 1;
            XElement xele1 = null;
            string p_xele1 = "";
            kod = 2;
            try
            {

                SqlConnection myConnection = new SqlConnection(pConnectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES_RUN_BY_DATE_TIME", myConnection);
                myCommand.CommandType = System.Data.CommandType.StoredProcedure;

                // The declared size 15 bounds the value sent for this parameter.
                // GET_RATE_TIME_FOR_RUN_PAR_STRING and GetNameUnitTime declare @parDATE_TIME with
                // the same size, so one string can be passed to all three methods.
                myCommand.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parDATE_TIME", System.Data.SqlDbType.VarChar, 15));
                myCommand.Parameters["@parDATE_TIME"].Value = DATE_TIME_RUN;

                using (myConnection)
                {
                    myConnection.Open();

                    SqlDataReader myReader1 = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    kod = 4;
                    while (myReader1.Read())
                    {
                        SqlXml xml1 = myReader1.GetSqlXml(0);
                        System.Xml.XmlReader xmlReader = xml1.CreateReader();
                        xele1 = XElement.Load(xmlReader);
                    };
                    kod = 5;
                    myReader1.Close();
                }
                p_xele1 = xele1.ToString();

            }
            catch (System.Exception e)
            {
                throw new ApplicationException("READ_PLAN_PROCESS_RUN_BY_DATE_TIME: " + Convert.ToString(kod) + " error.>>" + e.Message);
            }
            return p_xele1;

        }

        /// <summary>
        /// Returns the unit's XML from valtavanSP_GET_GRAF_UNIT keyed by Id_UNIT, following the
        /// same pattern and progress codes as READ_PLAN_PROCESS_MODEL.
        /// </summary>
        public static string READ_PLAN_UNIT(string pConnectionString, long Id_UNIT)
        {
            int kod = 1;
            XElement xele1 = null;
            string p_xele1 = "";
            kod = 2;
            try
            {

                SqlConnection myConnection = new SqlConnection(pConnectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_GET_GRAF_UNIT", myConnection);
                myCommand.CommandType = System.Data.CommandType.StoredProcedure;

                myCommand.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_UNIT", System.Data.SqlDbType.BigInt, 8));
                myCommand.Parameters["@parID_UNIT"].Value = Id_UNIT;
                using (myConnection)
                {
                    myConnection.Open();
                    SqlDataReader myReader1 = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    kod = 4;
                    while (myReader1.Read())
                    {
                        SqlXml xml1 = myReader1.GetSqlXml(0);
                        System.Xml.XmlReader xmlReader = xml1.CreateReader();
                        xele1 = XElement.Load(xmlReader);
                    };
                    kod = 5;
                    myReader1.Close();
                }
                p_xele1 = xele1.ToString();

            }
            catch (System.Exception e)
            {
                throw new ApplicationException("READ_PLAN_UNIT: " + Convert.ToString(kod) + " error.>>" + e.Message);
            }
            return p_xele1;

        }


        /// <summary>
        /// Builds a list of name/identifier pairs, one per row that valtavanSP_Read_Roll_BP returns
        /// for the given post. The post identifier arrives as a string and goes through
        /// Convert.ToInt64. Null becomes 0, while non-numeric text throws FormatException outside
        /// the SqlException handler and reaches the caller unwrapped. An empty result set yields an
        /// empty list, not null.
        /// </summary>
        public static System.Collections.Generic.List<Cl_RowNameId> ReadRollBPForReport(string pConnectionString, string pID_POST)
        {
            //Получить строки Корпоративных Ролей (регламентов) для указанного автора
            int kod = 0;
            try
            {
                // kod is set to 1 before any database work and never changes again, so every
                // wrapped SqlException reports code 1.
                kod = 1;
                Int64 nID_POST = Convert.ToInt64(pID_POST);

                List<Cl_RowNameId> LIST_OF_ROLL_BP = new List<Cl_RowNameId>();
                SqlConnection con = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Read_Roll_BP", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parFK_ID_POST", System.Data.SqlDbType.BigInt, 8));
                cmd.Parameters["@parFK_ID_POST"].Value = nID_POST;
                using (con)
                {
                    con.Open();
                    SqlDataReader reader = cmd.ExecuteReader();
                    // Call Read before accessing data.
                    while (reader.Read())
                    {
                        Cl_RowNameId NEW_ROW_NAME_ID = new Cl_RowNameId();
                        // Column 0 must be a non-null string and column 1 a non-null bigint. A
                        // NULL in either makes the typed getter throw an exception that is not a
                        // SqlException, so it is not wrapped.
                        NEW_ROW_NAME_ID.propNameObj = reader.GetString(0);
                        NEW_ROW_NAME_ID.propIdObj = reader.GetInt64(1);
                        LIST_OF_ROLL_BP.Add(NEW_ROW_NAME_ID);
                    };
                    reader.Close();
                }


                return LIST_OF_ROLL_BP;

            }
            catch (SqlException SQL_Err_001)
            {
                string p_kod = Convert.ToString(kod);
                throw new System.ApplicationException("ReadRollBP: " + p_kod + " error.>>" + SQL_Err_001.Message);

            }
        }

        /// <summary>
        /// Returns name, identifier and integer-code triples from valtavanSP_Read_Roll_BO_TYPE_4_5
        /// for one regulation. Unlike ReadRollBPForReport, the identifier text goes through
        /// TryParse, so bad input never throws. For example, "42" queries 42, while "abc", "" or
        /// null query 0 and get whatever rows the procedure returns for 0.
        /// </summary>
        public static System.Collections.Generic.List<Cl_RowNameIdKod> ReadRollBO_TYPE_4_5_ForReport(string pConnectionString, string sId_BP)
        {
            //Получить строки Типовых Бизнес Операций типов 4 и 5 (REPORT, OLAP) данного регламента.
            int kod = 0;
            Int64 nId_BP = 0;
            try
            {
                kod = 1;
                // TryParse already leaves 0 in nId_BP when it fails; the assignment below only
                // makes that fallback explicit.
                if (!Int64.TryParse(sId_BP, out nId_BP))
                {
                    nId_BP = 0;
                }
                List<Cl_RowNameIdKod> LIST_OF_ROLL_BO = new List<Cl_RowNameIdKod>();
                SqlConnection con = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("valtavanSP_Read_Roll_BO_TYPE_4_5", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parFK_ID_BP", System.Data.SqlDbType.BigInt, 8));
                cmd.Parameters["@parFK_ID_BP"].Value = nId_BP;
                using (con)
                {
                    con.Open();
                    SqlDataReader reader = cmd.ExecuteReader();
                    // Call Read before accessing data.
                    while (reader.Read())
                    {
                        string sName_BO;
                        Int64 nId_BO;
                        Int32 nKod_Vid_Prosesa;
                        sName_BO = reader.GetString(0);
                        nId_BO = reader.GetInt64(1);
                        // Column 2 is read as a 32-bit int, so the procedure must return int for
                        // it; bigint or smallint would make GetInt32 throw InvalidCastException.
                        nKod_Vid_Prosesa = reader.GetInt32(2);
                        Cl_RowNameIdKod NEW_ROW_NAME_ID_KOD = new Cl_RowNameIdKod(); ;
                        NEW_ROW_NAME_ID_KOD.propNameObj = sName_BO;
                        NEW_ROW_NAME_ID_KOD.propIdObj = nId_BO;
                        NEW_ROW_NAME_ID_KOD.propKodObj = nKod_Vid_Prosesa;
                        LIST_OF_ROLL_BO.Add(NEW_ROW_NAME_ID_KOD);
                    };
                    reader.Close();
                }


                return LIST_OF_ROLL_BO;

            }
            catch (SqlException SQL_Err_001)
            {
                string p_kod = Convert.ToString(kod);
                throw new System.ApplicationException("ReadRollBO_TYPE_4_5: " + p_kod + " error.>>" + SQL_Err_001.Message);

            }
        }
        /// <summary>
        /// Reads one integer type code for a business operation through an output parameter rather
        /// than a result set. ExecuteNonQuery runs the procedure, the finally block closes the
        /// connection, and only then is the output value read; it stays in the parameter after
        /// Close. If the procedure leaves the output NULL, Value holds DBNull, and the cast below
        /// throws InvalidCastException outside the try, unwrapped.
        /// </summary>
        public static int GET_KOD_TYPE_BO(string pConnectionString, long pID_BO)
        {
            int Kod_Type_BO = 0;
            SqlConnection con = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_KOD_TYPE_BO", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BO"].Value = pID_BO;
            // The arguments give size 0, not nullable, precision and scale 0, a source column name
            // that matters only to data adapters, and a null starting value.
            // ParameterDirection.Output is what makes the procedure's value appear in Value after
            // execution.
            cmd.Parameters.Add(new SqlParameter("@parRETURN_TYPE_BO", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_TYPE_BO", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();   //выполняем все,что в cmd
            }
            catch (SqlException e) { throw new System.ApplicationException("valtavanSP_GET_KOD_TYPE_BO error. " + e.Message); }
            finally { con.Close(); }   //соединение закрыли 
            Kod_Type_BO = (int)cmd.Parameters["@parRETURN_TYPE_BO"].Value;
            return Kod_Type_BO;
        }
        /// <summary>
        /// Returns the time-unit code for the run identified by ID_MODELING; the comment below
        /// gives 0, 1 and 2 as hours, seconds and minutes. TAKE_ATTRIB_BO_TIME converts durations
        /// only for 1 and 2, so a code of 0 passed there gives "0-0". The output-parameter and
        /// error pattern is the same as in GET_KOD_TYPE_BO.
        /// </summary>
        public static int GET_RATE_TIME_FOR_RUN(string pConnectionString, long ID_MODELING)
        {
            int Rate_Time = 0; //0 - часы, 1 - секунды, 2 - минуты
            SqlConnection con = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_RATE_TIME_FOR_RUN", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_MODELING", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_MODELING"].Value = ID_MODELING;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_RATE_TIME", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_RATE_TIME", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();   //выполняем все,что в cmd
            }
            catch (SqlException e) { throw new System.ApplicationException("valtavanSP_GET_RATE_TIME_FOR_RUN error. " + e.Message); }
            finally { con.Close(); }   //соединение закрыли 
            Rate_Time = (int)cmd.Parameters["@parRETURN_RATE_TIME"].Value;
            return Rate_Time;
        }

        /// <summary>
        /// Same as GET_RATE_TIME_FOR_RUN, but the run is selected by the date-time string that
        /// READ_PLAN_PROCESS_RUN_BY_DATE_TIME also takes, sent as VarChar 15.
        /// </summary>
        public static int GET_RATE_TIME_FOR_RUN_PAR_STRING(string pConnectionString, string DATE_TIME_RUN)
        {
            int Rate_Time = 0; //0 - часы, 1 - секунды, 2 - минуты
            SqlConnection con = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_RATE_TIME_FOR_RUN_PAR_STRING", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
            cmd.Parameters["@parDATE_TIME"].Value = DATE_TIME_RUN;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_RATE_TIME", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_RATE_TIME", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();   //выполняем все,что в cmd
            }
            catch (SqlException e) { throw new System.ApplicationException("valtavanSP_GET_RATE_TIME_FOR_RUN_PAR_STRING error. " + e.Message); }
            finally { con.Close(); }   //соединение закрыли 
            Rate_Time = (int)cmd.Parameters["@parRETURN_RATE_TIME"].Value;
            return Rate_Time;
        }

        /// <summary>
        /// Returns the display name of the run's time unit from an output parameter declared
        /// VarChar 10, so at most 10 characters come back. A NULL output makes the string cast
        /// throw InvalidCastException after the connection is closed, outside the handler.
        /// </summary>
        public static string GetNameUnitTime(string connectionString, string DATE_TIME_RUN)
        {
            string Name_Unit_Time = "";
            SqlConnection con = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_NAME_CURRENT_UNIT_TIME", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
            cmd.Parameters["@parDATE_TIME"].Value = DATE_TIME_RUN;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_NAME_TIME", SqlDbType.VarChar, 10, ParameterDirection.Output, false, 0, 0, "NAME_CURRENT_TIME", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();   //выполняем все,что в cmd
            }
            catch (SqlException e) { throw new System.ApplicationException("GetNameUnitTime error. " + e.Message); }
            finally { con.Close(); }   //соединение закрыли 
            Name_Unit_Time = (string)cmd.Parameters["@parRETURN_NAME_TIME"].Value;
            return Name_Unit_Time;
        }

        /// <summary>
        /// Returns the vacancy count for a post through an output parameter. It follows the same
        /// open, execute, close, then read order as GET_KOD_TYPE_BO, and a NULL output breaks the
        /// cast the same way.
        /// </summary>
        public static int GET_NUMBER_VACANCY_POST(string pConnectionString, long pID_POST)
        {
            int Number_Vacancy = 0;
            SqlConnection con = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_NUMBER_VACANCY_POST", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_POST", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_POST"].Value = pID_POST;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_NUMBER", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_NUMBER", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();   //выполняем все,что в cmd
            }
            catch (SqlException e) { throw new System.ApplicationException("valtavanSP_GET_NUMBER_VACANCY_POST error. " + e.Message); }
            finally { con.Close(); }   //соединение закрыли 
            Number_Vacancy = (int)cmd.Parameters["@parRETURN_NUMBER"].Value;
            return Number_Vacancy;
        }

        //GET_ID_POST_CURRENT_USER получить по логину указанного пользователя в таблице T_POST должность и ее код
        public static Int64 GET_ID_POST_CURRENT_USER(string pConnectionString, string pLOG_USER)
        {
            // The login goes in as VarChar 150, and the post identifier comes back as bigint in
            // @parRETURN_ID_POST. The 0 assigned here is always replaced by the output value, and
            // a NULL output makes the Int64 cast throw InvalidCastException unwrapped.
            Int64 ID_POST_LOG_USER = 0;
            SqlConnection con = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_ID_POST_CURRENT_USER", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parLOG_USER", SqlDbType.VarChar, 150));
            cmd.Parameters["@parLOG_USER"].Value = pLOG_USER;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_ID_POST", SqlDbType.BigInt, 8, ParameterDirection.Output, false, 0, 0, "RETURN_ID_POST", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();   //выполняем все,что в cmd
            }
            catch (SqlException e) { throw new System.ApplicationException("valtavanSP_GET_KOD_TYPE_BO error. " + e.Message); }
            finally { con.Close(); }   //соединение закрыли 
            ID_POST_LOG_USER = (Int64)cmd.Parameters["@parRETURN_ID_POST"].Value;
            return ID_POST_LOG_USER;
        }

        // Возвращается Id_POST пользователя SU  в Таблице T_POST
        public static Int64 GET_ID_POST_CURRENT_USER_AS_SU(string pConnectionString, string pLOG_USER)
        {
            // Same call shape as GET_ID_POST_CURRENT_USER but against
            // valtavanSP_GET_ID_POST_CURRENT_USER_AS_SU. The two methods differ only in the
            // procedure they run, so any difference in their results comes from the database side.
            Int64 ID_POST_LOG_USER = 0;
            SqlConnection con = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_ID_POST_CURRENT_USER_AS_SU", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parLOG_USER", SqlDbType.VarChar, 150));
            cmd.Parameters["@parLOG_USER"].Value = pLOG_USER;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_ID_POST", SqlDbType.BigInt, 8, ParameterDirection.Output, false, 0, 0, "RETURN_ID_POST", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();   //выполняем все,что в cmd
            }
            catch (SqlException e) { throw new System.ApplicationException("valtavanSP_GET_KOD_TYPE_BO error. " + e.Message); }
            finally { con.Close(); }   //соединение закрыли 
            ID_POST_LOG_USER = (Int64)cmd.Parameters["@parRETURN_ID_POST"].Value;
            return ID_POST_LOG_USER;
        }

        // Получить ID TABLE T_User  для пользователя из таблицы T_POST
        public static Int64 GET_ID_USER_BY_LOGIN(string pConnectionString, string pLOG_USER)
        {
            // The result arrives in the output parameter @parID_USER. As in the other scalar
            // readers, a SqlException is wrapped with the method's name in the message, while a
            // NULL output throws an unwrapped InvalidCastException at the cast.
            Int64 ID_USER = 0;
            SqlConnection con = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_Get_IDuser_By_Login", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parLOGIN_USER", SqlDbType.VarChar, 150));
            cmd.Parameters["@parLOGIN_USER"].Value = pLOG_USER;
            cmd.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8, ParameterDirection.Output, false, 0, 0, "ID_USER", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();   //выполняем все,что в cmd
            }
            catch (SqlException e) { throw new System.ApplicationException("GET_ID_USER_BY_LOGIN error. " + e.Message); }
            finally { con.Close(); }   //соединение закрыли 
            ID_USER = (Int64)cmd.Parameters["@parID_USER"].Value;
            return ID_USER;
        }

        public static int GET_FONT_SIZE(string pConnectionString)
        {
            int FONT_SIZE = 0;
            SqlConnection con = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_FONT_SIZE", con);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_FONT_SIZE", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_FONT_SIZE", DataRowVersion.Default, null));
            try
            {
                con.Open();
                cmd.ExecuteNonQuery();   //выполняем все,что в cmd
            }
            catch (SqlException e) { throw new System.ApplicationException("valtavanSP_GET_FONT_SIZE error. " + e.Message); }
            finally { con.Close(); }   //соединение закрыли 
            FONT_SIZE = (int)cmd.Parameters["@parRETURN_FONT_SIZE"].Value;
            return FONT_SIZE;
        }

        /// <summary>
        /// Fills a CL_ATTR_BO from the single row of valtavanSP_TAKE_ATTRIB_BO. SqlException never
        /// escapes: the handler stores the negated progress code in propID_BO. A value of 0 means a
        /// row was read, -1 means the failure came while opening or executing, and -2 means it came
        /// while reading row values. If no row comes back, propID_BO and the other properties keep
        /// whatever the CL_ATTR_BO constructor gave them.
        /// </summary>
        public static CL_ATTR_BO TAKE_ATTRIB_BO(string pConnectionString, Int64 pID_BO)
        {
            //Получить из БД указанные аттрибуты для указанной бизнес-операции
            int Kod = 0;
            CL_ATTR_BO MyObj = new CL_ATTR_BO();
            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_TAKE_ATTRIB_BO", myConnection);
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BO"].Value = pID_BO;


            try
            {
                Kod = 1;
                myConnection.Open();

                SqlDataReader myReader1 = cmd.ExecuteReader(CommandBehavior.SingleRow);
                while (myReader1.Read())
                {
                    Kod = 2;
                    // propID_BO serves here as a status flag, not as the operation's identifier;
                    // pID_BO is never copied into it.
                    MyObj.propID_BO = 0;
                    // Columns 0 to 3 are read without null checks. A NULL there throws
                    // SqlNullValueException, which the SqlException handler does not catch; the
                    // finally block still closes the connection before the exception propagates.
                    MyObj.propNAME_BO = myReader1.GetString(0);
                    MyObj.propSHORT_NAME_BO = myReader1.GetString(1);
                    MyObj.propKOD_BO = myReader1.GetString(2);
                    MyObj.propNUMBER_OPERATION = myReader1.GetInt32(3);
                    // The nullable columns get defaults instead: the description falls back to the
                    // placeholder text, and a missing min or max time becomes TimeSpan.Zero, so
                    // callers never see null in these properties after a row is read.
                    if (myReader1.IsDBNull(4))
                    {
                        MyObj.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        MyObj.propDESCRIPTION = myReader1.GetString(4);
                    }
                    if (myReader1.IsDBNull(5))
                    {
                        MyObj.propMIN_TIME = TimeSpan.Parse("0:0:0");
                    }
                    else
                    {
                        MyObj.propMIN_TIME = myReader1.GetTimeSpan(5);
                    }
                    if (myReader1.IsDBNull(6))
                    {
                        MyObj.propMAX_TIME = TimeSpan.Parse("0:0:0");
                    }
                    else
                    {
                        MyObj.propMAX_TIME = myReader1.GetTimeSpan(6);
                    }

                }
                myReader1.Close();



            }
            catch (SqlException)
            {
                // Kod is 1 or 2 at this point, giving -1 or -2.
                MyObj.propID_BO = -1 * Kod;
            }
            finally   //в любом случае выполняем
            {
                // This Close runs on success and on every error path, including the uncaught
                // null-column exception from the typed getters.
                myConnection.Close();   //закрываем соединение и освобождаем ресурсы
            }
            return MyObj;
        }

        /// <summary>
        /// Returns an operation's minimum and maximum duration as "min-max" in the unit chosen by
        /// Rate_Time. A value of 1 converts to whole seconds, 2 to whole minutes, and any other
        /// value leaves both numbers at 0. For example, min 00:01:30 and max 00:05:00 give "90-300"
        /// for 1 and "2-5" for 2. On SqlException the result is "-1" or "-2", following the same
        /// progress codes as TAKE_ATTRIB_BO.
        /// </summary>
        public static string TAKE_ATTRIB_BO_TIME(string pConnectionString, Int64 pID_BO, int Rate_Time)
        {
            int Kod = 0;

            string RETURN_TIME = "";
            TimeSpan SetMIN_TIME = TimeSpan.Parse("0:0:0");
            TimeSpan SetMAX_TIME = TimeSpan.Parse("0:0:0");

            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_TAKE_ATTRIB_BO_TIME", myConnection);
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BO"].Value = pID_BO;


            try
            {
                Kod = 1;
                myConnection.Open();

                SqlDataReader myReader1 = cmd.ExecuteReader(CommandBehavior.SingleRow);
                while (myReader1.Read())
                {
                    Kod = 2;

                    if (myReader1.IsDBNull(0))
                    {
                        SetMIN_TIME = TimeSpan.Parse("0:0:0");
                    }
                    else
                    {
                        SetMIN_TIME = myReader1.GetTimeSpan(0);
                    }
                    if (myReader1.IsDBNull(1))
                    {
                        SetMAX_TIME = TimeSpan.Parse("0:0:0");
                    }
                    else
                    {
                        SetMAX_TIME = myReader1.GetTimeSpan(1);
                    }

                }
                myReader1.Close();
                int SetMIN = 0;
                int SetMax = 0;
                // Rate_Time 0, which the rate readers' comment calls hours, has no branch, so it
                // yields "0-0" whatever the stored times are.
                if (Rate_Time == 1)
                {
                    SetMIN = Convert.ToInt32(SetMIN_TIME.TotalSeconds);
                    // Convert.ToInt32 rounds halves to the nearest even number: 90.5 seconds
                    // becomes 90, 1.5 minutes becomes 2, and 2.5 minutes also becomes 2.
                    SetMax = Convert.ToInt32(SetMAX_TIME.TotalSeconds);
                }
                if (Rate_Time == 2)
                {
                    SetMIN = Convert.ToInt32(SetMIN_TIME.TotalMinutes);
                    SetMax = Convert.ToInt32(SetMAX_TIME.TotalMinutes);
                }
                // When both durations are non-negative, a successful result starts with a digit,
                // which sets it apart from the "-1" and "-2" error strings.
                RETURN_TIME = Convert.ToString(SetMIN) + "-" + Convert.ToString(SetMax);


            }
            catch (SqlException)
            {
                RETURN_TIME = Convert.ToString(-1 * Kod);
            }
            finally   //в любом случае выполняем
            {
                myConnection.Close();   //закрываем соединение и освобождаем ресурсы
            }
            return RETURN_TIME;
        }

        /// <summary>
        /// Runs the same procedure, valtavanSP_TAKE_ATTRIB_BO_TIME, with the same conversion and
        /// error handling as TAKE_ATTRIB_BO_TIME, so equal arguments give equal strings. The bodies
        /// are separate copies, so a change to one does not carry over to the other.
        /// </summary>
        public static string TAKE_ATTRIB_BO_TIME_SUBPROCESS(string pConnectionString, Int64 pID_BO, int Rate_Time)
        {
            int Kod = 0;

            string RETURN_TIME = "";
            TimeSpan SetMIN_TIME = TimeSpan.Parse("0:0:0");
            TimeSpan SetMAX_TIME = TimeSpan.Parse("0:0:0");

            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_TAKE_ATTRIB_BO_TIME", myConnection);
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_BO"].Value = pID_BO;


            try
            {
                Kod = 1;
                myConnection.Open();

                SqlDataReader myReader1 = cmd.ExecuteReader(CommandBehavior.SingleRow);
                while (myReader1.Read())
                {
                    Kod = 2;

                    if (myReader1.IsDBNull(0))
                    {
                        SetMIN_TIME = TimeSpan.Parse("0:0:0");
                    }
                    else
                    {
                        SetMIN_TIME = myReader1.GetTimeSpan(0);
                    }
                    if (myReader1.IsDBNull(1))
                    {
                        SetMAX_TIME = TimeSpan.Parse("0:0:0");
                    }
                    else
                    {
                        SetMAX_TIME = myReader1.GetTimeSpan(1);
                    }

                }
                myReader1.Close();
                int SetMIN = 0;
                int SetMax = 0;
                if (Rate_Time == 1)
                {
                    SetMIN = Convert.ToInt32(SetMIN_TIME.TotalSeconds);
                    SetMax = Convert.ToInt32(SetMAX_TIME.TotalSeconds);
                }
                if (Rate_Time == 2)
                {
                    SetMIN = Convert.ToInt32(SetMIN_TIME.TotalMinutes);
                    SetMax = Convert.ToInt32(SetMAX_TIME.TotalMinutes);
                }
                RETURN_TIME = Convert.ToString(SetMIN) + "-" + Convert.ToString(SetMax);


            }
            catch (SqlException)
            {
                RETURN_TIME = Convert.ToString(-1 * Kod);
            }
            finally   //в любом случае выполняем
            {
                myConnection.Close();   //закрываем соединение и освобождаем ресурсы
            }
            return RETURN_TIME;
        }

        /// <summary>
        /// Looks up a status name by identifier and always returns a string. The result is the name
        /// when present, the placeholder text when the column is NULL, and an empty string when no
        /// row is returned. On SqlException it is "ErrorKod-#-1" or "ErrorKod-#-2", depending on
        /// whether the failure came before or during reading.
        /// </summary>
        public static string TAKE_STATUS_ELEMENT(string pConnectionString, Int64 ID_STATUS)
        {

            int Kod = 0;
            string NAME_STATUS = "";

            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_TAKE_STATUS_ELEMENT", myConnection);
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_STATUS", System.Data.SqlDbType.BigInt, 8));
            cmd.Parameters["@parID_STATUS"].Value = ID_STATUS;


            try
            {
                Kod = 1;
                myConnection.Open();

                SqlDataReader myReader1 = cmd.ExecuteReader(CommandBehavior.SingleRow);

                while (myReader1.Read())
                {
                    Kod = 2;

                    if (myReader1.IsDBNull(0))
                    {
                        NAME_STATUS = "Отсутствует";
                    }
                    else
                    {
                        NAME_STATUS = myReader1.GetString(0);
                    }
                }
                myReader1.Close();
            }
            catch (SqlException)
            {
                // Kod is negated before formatting, so the text holds both the hyphen of the
                // prefix and a minus sign, e.g. "ErrorKod-#-2".
                string kod = Convert.ToString(-1 * Kod);

                NAME_STATUS = "ErrorKod-#" + kod;
            }
            finally   //в любом случае выполняем
            {
                myConnection.Close();   //закрываем соединение и освобождаем ресурсы
            }
            return NAME_STATUS;
        }

        public static string GET_GRAF_POST_FROM_UNIT(string pConnectionString, string ID_UNIT)
        {
            int Kod = 0;
            string NAME_POST = "";

            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_GRAF_POST_FROM_UNIT", myConnection);
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@parID_UNIT", System.Data.SqlDbType.VarChar, 10));
            cmd.Parameters["@parID_UNIT"].Value = ID_UNIT;


            try
            {
                Kod = 1;
                myConnection.Open();

                SqlDataReader myReader1 = cmd.ExecuteReader(CommandBehavior.SingleRow);

                while (myReader1.Read())
                {
                    Kod = 2;

                    if (myReader1.IsDBNull(0))
                    {
                        NAME_POST = "Отсутствует";
                    }
                    else
                    {
                        NAME_POST = myReader1.GetString(0);
                    }
                }
                myReader1.Close();
            }
            catch (SqlException)
            {
                string kod = Convert.ToString(-1 * Kod);

                // As in TAKE_STATUS_ELEMENT, the failure is returned as text rather than thrown,
                // so a caller that displays NAME_POST directly shows the "ErrorKod-#" string.
                NAME_POST = "ErrorKod-#" + kod;
            }
            finally   //в любом случае выполняем
            {
                myConnection.Close();   //закрываем соединение и освобождаем ресурсы
            }
            return NAME_POST;
        }



    }
}

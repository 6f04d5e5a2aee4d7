/*
 * Reads business-process data from SQL Server stored procedures, plus one report XML file, and
 * turns it into lists for combo boxes and trees or into delimited strings. Each method that
 * queries the database builds its own SqlConnection from the given connection string and runs one
 * stored procedure. It reads the rows in the order they arrive and closes the reader inside a
 * using block that then disposes the connection. String results put ':' between fields and '#'
 * between records. ReadRollProcForProcess splits the '#'-joined pair from GetInformProcedure while
 * building its own records, so these formats have to change together. Errors are rethrown as
 * ApplicationException holding a method label, the step counter i and the inner message; most
 * methods catch only SqlException, so other exceptions pass through unwrapped, and the shown
 * methods keep no fields between calls.
 */
namespace GaldaZa
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    //
    public partial class ReadBD
    {
        #region СЧИТАТЬ_КОМПОНЕНТЫ_БО
        // Чтение компонентов для глав.операций, для заполнения ComboBox согласно маршрута,
        // нет фильтрации, пропускаются и параметры для scrap
        public static List<Cl_RowNameId> ReadRollBO_TYPE_1(string sId_BP, string ConnectionString)
        {
            // ********************************************************
            // ******   ЧИТАЕМ ЗАВИСИМОЕ СЫРЬЕ МАРШРУТА С ШАБЛОНА  *******
            // ********************************************************
                int i = 0;
                // ik receives the parsed route id; it is declared outside the try so that it
                // exists before parsing starts.
                long ik = 0;
                try
                {
                    // Inside this try the step counter is only ever 1, so every error message from
                    // this method reports step 1.
                    i = 1;
                    // A null, empty or non-numeric id, or one outside the Int64 range, becomes 0
                    // instead of raising an error, so the procedure is then called with
                    // @parFK_ID_BP = 0. For example, "abc" and "" both send 0, while "125" sends
                    // 125.
                    if (!(Int64.TryParse(sId_BP, out ik))) ik = 0; 
                    
                    List<Cl_RowNameId> cl_list = new List<Cl_RowNameId>();

                    // The connection is created here but wrapped by using (con) below, so it is
                    // disposed, and therefore closed, when that block ends, including when reading
                    // throws.
                    SqlConnection con = new SqlConnection(ConnectionString);
                    SqlCommand command = new SqlCommand("valtavanSP_Read_Roll_BO_TYPE_1", con);
                    command.CommandType = CommandType.StoredProcedure;

                    // BigInt with size 8 matches the 64-bit ik. The parameter name must match the
                    // one declared by the stored procedure.
                    command.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                    command.Parameters["@parFK_ID_BP"].Value = ik;

                    using (con)
                    {
                        con.Open();
                        // Rows are added in the order the procedure returns them, so any ordering
                        // seen in the combo box comes from the procedure.
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            // Column 0 must be a non-NULL string and column 1 a bigint. GetString
                            // throws on NULL, and GetInt64 does not convert an int column. Those
                            // errors are not SqlException, so they leave the method unwrapped.
                            String strField1 = reader.GetString(0);
                            Int64 int64Field2 = reader.GetInt64(1);
                            Cl_RowNameId cl_row1 = new Cl_RowNameId();
                            cl_row1.propNameObj = strField1;
                            cl_row1.propIdObj = int64Field2;
                            cl_list.Add(cl_row1);
                        }
                        //
                        reader.Close();
                    }
                    // When the procedure yields no rows, an empty list is returned; unlike
                    // ReadRollFirmForCombobox, no placeholder entry is added here.
                    return cl_list;
                }
                catch (SqlException ex)
                {
                    // The message is the label, then the step number, then the SQL error text, for
                    // example "ReadRollBO_TYPE_1: 1 error.>>" followed by ex.Message.
                    String obj_str11 = System.Convert.ToString(i);
                    throw new ApplicationException("ReadRollBO_TYPE_1: " + obj_str11 + 
                                                    " error.>>" + ex.Message);
                }
        }
        //
        public static List<Cl_RowNameId> ReadRollBO_TYPE_2_3(string sId_BP, string ConnectionString)
        {
            // ********************************************************
            // ******   ЧИТАЕМ ЗАВИСИМОЕ СЫРЬЕ МАРШРУТА С ШАБЛОНА  *******
            // ********************************************************
                int i = 0;
                long ik = 0;
                try
                {
                    i = 1;
                    // Same id rule as ReadRollBO_TYPE_1: anything that does not parse as Int64 is
                    // sent as 0.
                    if (!(Int64.TryParse(sId_BP, out ik))) ik = 0;
                    
                    List<Cl_RowNameId> cl_list = new List<Cl_RowNameId>();

                    SqlConnection con = new SqlConnection(ConnectionString);
                    // Only the procedure name differs from ReadRollBO_TYPE_1. The parameter, the
                    // two-column layout (string name, bigint id) and the result shape are the
                    // same.
                    SqlCommand command = new SqlCommand("valtavanSP_Read_Roll_BO_TYPE_2_3", con);
                    command.CommandType = CommandType.StoredProcedure;

                    command.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                    command.Parameters["@parFK_ID_BP"].Value = ik;

                    using (con)
                    {
                        con.Open();
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            String strField1 = reader.GetString(0);
                            Int64 int64Field2 = reader.GetInt64(1);
                            Cl_RowNameId cl_row1 = new Cl_RowNameId();
                            cl_row1.propNameObj = strField1;
                            cl_row1.propIdObj = int64Field2;
                            cl_list.Add(cl_row1);
                        }
                        // The reader is closed before leaving the using block, so it is released
                        // before the connection is disposed.
                        reader.Close();
                    }
                    return cl_list;
                }
                catch (SqlException ex)
                {
                    String obj_str11 = System.Convert.ToString(i);
                    throw new ApplicationException("ReadRollBO_TYPE_1: " + obj_str11 +
                                                    " error.>>" + ex.Message);
                }
        }
        //
        public static List<Cl_RowNameId> ReadRollBO_TYPE_4_5(string sId_BP, string ConnectionString)
        {
            // ********************************************************
            // ******   ЧИТАЕМ ЗАВИСИМОЕ СЫРЬЕ МАРШРУТА С ШАБЛОНА  *******
            // ********************************************************
                int i = 0;
                long ik = 0;
                try
                {
                    i = 1;
                    // Non-numeric input again falls back to id 0 rather than failing.
                    if (!(Int64.TryParse(sId_BP, out ik))) ik = 0;
                    
                    List<Cl_RowNameId> cl_list = new List<Cl_RowNameId>();

                    SqlConnection con = new SqlConnection(ConnectionString);
                    // Same shape as the other ReadRollBO_TYPE_* readers; only this procedure name
                    // differs.
                    SqlCommand command = new SqlCommand("valtavanSP_Read_Roll_BO_TYPE_4_5", con);
                    command.CommandType = CommandType.StoredProcedure;

                    command.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                    command.Parameters["@parFK_ID_BP"].Value = ik;

                    using (con)
                    {
                        con.Open();
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            String strField1 = reader.GetString(0);
                            Int64 int64Field2 = reader.GetInt64(1);
                            Cl_RowNameId cl_row1 = new Cl_RowNameId();
                            cl_row1.propNameObj = strField1;
                            cl_row1.propIdObj = int64Field2;
                            cl_list.Add(cl_row1);
                        }
                        reader.Close();
                    }
                    // A new list is built on every call, so callers may change it without
                    // affecting later calls.
                    return cl_list;
                }
                catch (SqlException ex)
                {
                    String obj_str11 = System.Convert.ToString(i);
                    throw new ApplicationException("ReadRollBO_TYPE_1: " + obj_str11 +
                                                    " error.>>" + ex.Message);
                }
        }
        //
        public static List<Cl_RowNameId> ReadRollBO_TYPE_6_7(string sId_BP, string ConnectionString)
        {
            // ********************************************************
            // ******   ЧИТАЕМ ЗАВИСИМОЕ СЫРЬЕ МАРШРУТА С ШАБЛОНА  *******
            // ********************************************************
                int i = 0;
                long ik = 0;
                try
                {
                    i = 1;
                    // As in the readers above, a failed parse sends 0 to the procedure.
                    if (!(Int64.TryParse(sId_BP, out ik))) ik = 0;

                    List<Cl_RowNameId> cl_list = new List<Cl_RowNameId>();

                    SqlConnection con = new SqlConnection(ConnectionString);
                    // Same parameter and two-column layout as the other ReadRollBO_TYPE_* readers,
                    // with this procedure name.
                    SqlCommand command = new SqlCommand("valtavanSP_Read_Roll_BO_TYPE_6_7", con);
                    command.CommandType = CommandType.StoredProcedure;

                    command.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                    command.Parameters["@parFK_ID_BP"].Value = ik;

                    using (con)
                    {
                        con.Open();
                        SqlDataReader reader = command.ExecuteReader();
                        while (reader.Read())
                        {
                            String strField1 = reader.GetString(0);
                            Int64 int64Field2 = reader.GetInt64(1);
                            Cl_RowNameId cl_row1 = new Cl_RowNameId();
                            cl_row1.propNameObj = strField1;
                            cl_row1.propIdObj = int64Field2;
                            cl_list.Add(cl_row1);
                        }
                        reader.Close();
                    }
                    return cl_list;
                }
                catch (SqlException ex)
                {
                    String obj_str11 = System.Convert.ToString(i);
                    throw new ApplicationException("ReadRollBO_TYPE_1: " + obj_str11 +
                                                    " error.>>" + ex.Message);
                }
        }
        #endregion
        //
        #region СЧИТАТЬ_ФИРМУ_ДЛЯ_COMBOBOX
        //
        // Чтение списка фирм
        public static List<Cl_Name_Id> ReadRollFirmForCombobox(String pConnectionString)
        {
            int i = 0;
            try
            {
                i = 1;
                // The list starts with an entry whose id is 0, added before any database row, so
                // the first combo box item always stands for all firms. A firm row with id 0 could
                // not be told apart from it.
                List<Cl_Name_Id> cl_list = new List<Cl_Name_Id>();
                    Cl_Name_Id cl_x1 = new Cl_Name_Id();
                    cl_x1.propNameObj = "Все фирмы";
                    cl_x1.propIdObj = 0;
                cl_list.Add(cl_x1);
                //
                SqlConnection con = new SqlConnection(pConnectionString);
                // This procedure takes no parameters and returns the whole firm list.
                SqlCommand command = new SqlCommand("valtavanSP_Read_List_Firm_Common", con);
                command.CommandType = CommandType.StoredProcedure;
                //
                using (con)
                {
                    con.Open();
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        Cl_Name_Id cl_row1 = new Cl_Name_Id();
                        cl_row1.propNameObj = reader.GetString(0);
                        // Firm ids are read with GetInt32, so this column must be int, not bigint
                        // as in the BO readers above.
                        cl_row1.propIdObj = reader.GetInt32(1);
                        cl_list.Add(cl_row1);
                    }
                    reader.Close();
                }
                return cl_list;
            }
            catch (SqlException obj_exc7)
            {
                String obj_str7 = System.Convert.ToString(i);
                throw new ApplicationException("ReadRollFirmForCombobox: " + obj_str7 + 
                                                " error.>>" + obj_exc7.Message);
            }
        }
        //
        #endregion
        //
        #region СЧИТАТЬ_ОТЧЕТЫ_ДЛЯ_COMBOBOX
        //
        // Чтение списка отчетов
        public static List<Cl_Name_Id> ReadRollReportForCombobox(String pConnectionString, 
                                                                 String pDirRootSite, String pIdProc)
        {
            int i = 1;
            XElement xeRootx = null;
            XDocument docTemplate = null;
            // pDirRootSite is joined by plain concatenation, so it must end with a path separator.
            // With a root of C:\Site\ the file read is C:\Site\ReportPatterns\Patterns.xml.
            String patch_file2 = pDirRootSite + "ReportPatterns\\";
            String filename2 = patch_file2 + "Patterns.xml";
            List<Cl_Name_Id> cl_list = new List<Cl_Name_Id>();
                // As with the firm list, a first entry with id 0 is placed before the report
                // patterns read from the file.
                Cl_Name_Id cl_x1 = new Cl_Name_Id();
                cl_x1.propNameObj = "Выбор отчета";
                cl_x1.propIdObj = 0;
            cl_list.Add(cl_x1);
            //
            try
            {
                // Steps 2, 3 and 4 mark loading the file, taking its root, and reading the Pattern
                // elements; the error message shows which one was reached.
                i = 2;
                XmlTextReader reader = new XmlTextReader(filename2);
                // Whitespace-only nodes are dropped while the file is read.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // With no resolver, the reader does not fetch external DTDs or entities that the
                // file refers to.
                reader.XmlResolver = null;
                docTemplate = XDocument.Load(reader);
                reader.Close();
                //
                i = 3;
                xeRootx = docTemplate.Root;
                //
                // Считать все параметры шаблона и переменной
                i = 4;
                // Descendants finds Pattern elements at any depth under the root, in document
                // order, and the list keeps that order.
                var drossParam = from el 
                                 in xeRootx.Descendants("Pattern")
                                 select el;
                //
                foreach (var xso in drossParam)
                {
                    Cl_Name_Id obj_x = new Cl_Name_Id();
                    // Each Pattern needs both a Name and an id attribute. A missing attribute
                    // gives a NullReferenceException and a non-integer id a FormatException, and
                    // both are wrapped below with step 4.
                    obj_x.propNameObj = xso.Attribute("Name").Value;
                    obj_x.propIdObj = System.Convert.ToInt32(xso.Attribute("id").Value);
                    //
                    cl_list.Add(obj_x);
                }
                return cl_list;
            }
            catch (Exception obj_exc7)
            {
                // Unlike the database readers, this catches every exception, so a missing file or
                // malformed XML also reaches the caller as ApplicationException with the step
                // reached.
                String obj_str7 = System.Convert.ToString(i);
                throw new ApplicationException("ReadRollTemplate: " + obj_str7 + 
                                                " error.>>" + obj_exc7.Message);
            }
        }
        //
        #endregion
        //
        #region ПРОЧИТАТЬ_ПРОЦЕДУРЫ_ДЛЯ_ОБРАБОТКИ
        //
        public static String GetDataProcedure(String connectionString, Int64 IdCurrentProc)
        {
            int i = 0;
            // prop_Str holds one record, prop_Str2 gathers all records, and prop_Int2 counts the
            // rows read.
            String prop_Str = "";
            String prop_Str2 = "";
            int prop_Int2 = 0;
            try
            {
                i = 1;
                SqlConnection con = new SqlConnection(connectionString);
                SqlCommand command = new SqlCommand("valtavanSP_READ_DATA_PROCEDURE", con);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                command.Parameters["@parID_BP"].Value = IdCurrentProc;

                using (con)
                {
                    String obj_s1;
                    String obj_s2;
                    String obj_s3;
                    String obj_s4;
                    String obj_s5;
                    String obj_s6;
                    con.Open();
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Column layout is bigint, string, then four int columns. Each value is
                        // turned into text in that order to form one six-field record.
                        obj_s1 = System.Convert.ToString((Int64)reader.GetInt64(0));
                        // The name is inserted as it is, so it must contain neither ':' nor '#'
                        // for callers that split the result on those characters.
                        obj_s2 = reader.GetString(1);
                        obj_s3 = System.Convert.ToString(reader.GetInt32(2));
                        obj_s4 = System.Convert.ToString(reader.GetInt32(3));
                        obj_s5 = System.Convert.ToString(reader.GetInt32(4));
                        obj_s6 = System.Convert.ToString(reader.GetInt32(5));
                        // ----------------------------------------------------------------------
                        prop_Str = obj_s1 + ":" + obj_s2 + ":" + obj_s3 + ":" + obj_s4 + ":" + obj_s5 + ":" + obj_s6;
                        // Each record is appended with a trailing '#'. Two rows build
                        // "12:Name:1:0:3:4#" and then "12:Name:1:0:3:4#13:Next:0:0:1:5#".
                        prop_Str2 = prop_Str2 + prop_Str + "#";
                        prop_Int2 = prop_Int2 + 1;
                    }
                    reader.Close();
                }
                // i2 is taken before the check, but the trailing '#' is removed only when at least
                // one row was read. For no rows prop_Str2 is "", Remove(-1, 1) would throw, and ""
                // is returned as it is.
                Int32 i2 = prop_Str2.Length;
                if (prop_Int2 != 0)
                    prop_Str2 = prop_Str2.Remove(i2 - 1, 1);
                return prop_Str2;
            }
            catch (SqlException ex)
            {
                String obj_str5 = System.Convert.ToString(i);
                throw new ApplicationException("GetDataProcedure: " + obj_str5 + 
                                                " error.>>" + ex.Message);
            }
        }
        //
        #endregion
        //
        #region ПРОЧИТАТЬ_ПАРАМЕТРЫ_СВЯЗЕЙ
        //
        public static String GetDataConnection(String connectionString, Int64 IdCurrentProc)
        {
            int i = 0;
            String prop_Str = "";
            String prop_Str2 = "";
            int prop_Int2 = 0;
            try
            {
                i = 1;
                // Same pattern as GetDataProcedure, but it reads the connection records of the
                // given process id.
                SqlConnection con = new SqlConnection(connectionString);
                SqlCommand command = new SqlCommand("valtavanSP_READ_DATA_CONNECTION", con);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                command.Parameters["@parID_BP"].Value = IdCurrentProc;

                using (con)
                {
                    String obj_s1;
                    String obj_s2;
                    String obj_s3;
                    String obj_s4;
                    String obj_s5;
                    String obj_s6;
                    //
                    con.Open();
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Column layout here is bigint, int, bigint, bigint, int, then a string
                        // last, so the free-text field ends each six-field record.
                        obj_s1 = System.Convert.ToString((Int64)reader.GetInt64(0));
                        obj_s2 = System.Convert.ToString(reader.GetInt32(1));
                        obj_s3 = System.Convert.ToString((Int64)reader.GetInt64(2));
                        obj_s4 = System.Convert.ToString((Int64)reader.GetInt64(3));
                        obj_s5 = System.Convert.ToString(reader.GetInt32(4));
                        //
                        obj_s6 = reader.GetString(5);
                        //
                        prop_Str = obj_s1 + ":" + obj_s2 + ":" + obj_s3 + ":" + obj_s4 + ":" + obj_s5 + ":" + obj_s6;
                        // Records are joined with '#', the same as in GetDataProcedure.
                        prop_Str2 = prop_Str2 + prop_Str + "#";
                        prop_Int2 = prop_Int2 + 1;
                    }
                    reader.Close();
                }
                // The row count guards the trim, so an empty result returns "" instead of throwing
                // from Remove(-1, 1).
                Int32 i2 = prop_Str2.Length;
                if (prop_Int2 != 0)
                    prop_Str2 = prop_Str2.Remove(i2 - 1, 1);
                return prop_Str2;
            }
            catch (SqlException ex)
            {
                String obj_str5 = System.Convert.ToString(i);
                throw new ApplicationException("GetDataConnection: " + obj_str5 + 
                                                " error.>>" + ex.Message);
            }
        }
        //
        #endregion
        //
        #region ПРОЧИТАТЬ_СПИСКИ_ДЛЯ_TREE
        //
        //
        /// <summary>
        ///Чтение по ID операции списка ссылок на метод
        ///</summary>  
        /// 4,5,6,7 идентификаторы типов БО
        public static List<CL_ID1_ID2> ReadRoll_ID_ID(String pConnectionString, Int64 pID_BP)
        {
            int i = 0;

            try
            {
                i = 1;
                // Each row becomes one pair of ids. The list is empty when the procedure returns
                // nothing.
                List<CL_ID1_ID2> cl_list = new List<CL_ID1_ID2>();
                SqlConnection con = new SqlConnection(pConnectionString);
                SqlCommand command = new SqlCommand("valtavanSP_GET_MATCH_TYPE_BO", con);
                command.CommandType = CommandType.StoredProcedure;

                // The process id is passed as given, with no parsing fallback as in the
                // ReadRollBO_TYPE_* readers.
                command.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                command.Parameters["@parFK_ID_BP"].Value = pID_BP;
                // ----------------------------------------------------------------------
                using (con)
                {
                    con.Open();
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        CL_ID1_ID2 cl_row1 = new CL_ID1_ID2();
                        cl_row1.propID1 = reader.GetInt64(0);
                        // The second column is read as int here, while ReadRoll_NOT_ACTIVE_BO
                        // fills the same property from a bigint column. The int value is widened
                        // when it is stored.
                        cl_row1.propID2 = reader.GetInt32(1);
                        cl_list.Add(cl_row1);
                    }
                    reader.Close();
                }
                return cl_list;
            }
            catch (SqlException ex)
            {
                String obj_str5 = System.Convert.ToString(i);
                throw new ApplicationException("ReadRoll_ID_ID: " + obj_str5 + 
                                                " error.>>" + ex.Message);
            }
        }
        //
        #endregion
        //
        #region ПРОЧИТАТЬ_НЕ_АКТИВНЫЕ_СВЯЗИ_В_ГРАФЫ
        //
        //
        /// <summary>
        /// Чтение связей сырья, возвращает ProxyID 
        ///</summary>
        // Считать Id шаблон не активных процессов
        public static List<CL_ID1_ID2> ReadRoll_NOT_ACTIVE_BO(String pConnectionString, Int64 pID_BP)
        {
            int i = 0;
            try
            {
                i = 1;
                // Built fresh on every call and filled in the procedure's row order.
                List<CL_ID1_ID2> cl_list = new List<CL_ID1_ID2>();
                SqlConnection con = new SqlConnection(pConnectionString);
                SqlCommand command = new SqlCommand("valtavanSP_GET_LIST_NOT_ACTIVE_BO", con);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                // The process id goes straight into the BigInt parameter.
                command.Parameters["@parFK_ID_BP"].Value = pID_BP;

                using (con)
                {
                    con.Open();
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        CL_ID1_ID2 cl_row1 = new CL_ID1_ID2();
                        cl_row1.propID1 = reader.GetInt64(0);
                        // Both columns must be bigint here; an int column would make GetInt64
                        // throw.
                        cl_row1.propID2 = reader.GetInt64(1);
                        cl_list.Add(cl_row1);
                    }
                    reader.Close();
                }
                return cl_list;
            }
            catch (SqlException ex)
            {
                String obj_str5 = System.Convert.ToString(i);
                throw new ApplicationException("ReadRoll_NOT_ACTIVE_BO: " + obj_str5 + 
                                                " error.>>" + ex.Message);
            }
        }
        //
        #endregion
        //
        #region ПРОЧИТАТЬ_СПИСКА_ДЛЯ_ИСПОЛНЯЕМОГО_ПРОЦЕССА
        //
        public static String GetListProcForProcess(String connectionString)
        {
            //
            int i = 0;
            // The result is built from three fixed entries without a database call.
            String prop_Str = "";
            String prop_Str2 = "";
            String prop_Str3 = "";
            String all_Str = "";
            String prop_Str5 = "";
            int iLen;
            try
            {
                i = 1;
                // ----------------------------------------------------------------------
                prop_Str = "Начальник участка";
                prop_Str2 = "Обработка накладной";
                prop_Str3 = "315";
                //
                prop_Str5 = prop_Str + ":" + prop_Str2 + ":" + prop_Str3;
                all_Str = all_Str + prop_Str5 + "#";
                // ----------------------------------------------------------------------
                prop_Str = "Менеджер";
                prop_Str2 = "Архивация";
                prop_Str3 = "383";
                //
                prop_Str5 = prop_Str + ":" + prop_Str2 + ":" + prop_Str3;
                all_Str = all_Str + prop_Str5 + "#";
                // ----------------------------------------------------------------------
                prop_Str = "Начальник цеха №1";
                prop_Str2 = "Складирование";
                prop_Str3 = "392";
                //
                prop_Str5 = prop_Str + ":" + prop_Str2 + ":" + prop_Str3;
                all_Str = all_Str + prop_Str5 + "#";
                //
                iLen = all_Str.Length;
                // all_Str always holds three entries at this point, so removing its last character
                // only drops the final '#'.
                all_Str = all_Str.Remove(iLen - 1, 1);
                return all_Str;
            }
            catch (SqlException ex)
            {
                String obj_str3 = System.Convert.ToString(i);
                throw new ApplicationException("GetDataProcedure: " + obj_str3 + 
                                                " error.>>" + ex.Message);
            }
        }
        //
        #endregion
        //
        #region ПРОЧИТАТЬ_ВЫПОЛНЯЕМЫЙ_ПРОЦЕСС
        //
        public static String ReadRollProcForProcess(String connectionString, String ID_PROCESS)
        {
            // 
            int i = 1;
            // Stays null if the procedure returns no row; the Descendants call below then throws,
            // and that error is wrapped with step 5.
            XElement xeRoot1 = null;
            //
            String StrisPatt = "";
            String prop_Str = "";
            String prop_Str2 = "";
            String prop_Str3 = "";
            String all_Str = "";
            // Step 2 covers setup through ExecuteReader, step 4 the XML read, and step 5
            // everything after the reader closes.
            i = 2;
            //             
            try
            {
                // 
                SqlConnection con = new SqlConnection(connectionString);
                SqlCommand command = new SqlCommand("valtavanSP_Get_PROCESS_BY_ID", con);
                command.CommandType = CommandType.StoredProcedure;
                //
                command.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.VarChar, 10));
                // The process id is passed as text without parsing, unlike the numeric ids in the
                // other readers.
                command.Parameters["@parID_PROCESS"].Value = ID_PROCESS;
                //
                using (con)
                {
                    con.Open();
                    // SingleRow says only the first row is wanted; if more did arrive, the loop
                    // would keep the XML of the last one loaded.
                    SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                    i = 4;
                    while (reader.Read())
                    {
                        // Column 0 must be an xml column. SqlXml.CreateReader streams it into
                        // XElement.Load, and the loaded element becomes the root searched below.
                        System.Data.SqlTypes.SqlXml sx = reader.GetSqlXml(0);
                        XmlReader strReadr = sx.CreateReader();
                        xeRoot1 = XElement.Load(strReadr);
                    }
                    i = 5;
                    reader.Close();
                }
                // Считать все параметры шаблона и переменной
                var xeTp = from el
                           in xeRoot1.Descendants("leaf")
                           select el;
                //
                foreach (var xeEl in xeTp)
                {
                    // Each leaf element needs an id attribute holding an Int64 procedure id. A
                    // missing attribute or a non-numeric value throws and is wrapped with step 5.
                    prop_Str = xeEl.Attribute("id").Value;
                    Int64 i64 = System.Convert.ToInt64(prop_Str);
                    // 
                    String strPytxt = GetInformProcedure(connectionString, i64);
                    String[] strarr;
                    // GetInformProcedure returns "first#second", or "" when no row matched. An
                    // empty answer splits into one element, so strarr[1] throws. Neither returned
                    // field may contain '#', or the parts shift.
                    strarr = strPytxt.Split('#');
                    StrisPatt = strarr[0];
                    prop_Str2 = strarr[1];
                    //
                    prop_Str3 = StrisPatt + ":" + prop_Str2 + ":" + prop_Str;
                    all_Str = all_Str + prop_Str3 + "#";
                }
                // At least one leaf is needed. With none, all_Str is empty and Remove(-1, 1)
                // throws, which reaches the caller as ApplicationException with step 5.
                Int32 i2 = all_Str.Length;
                all_Str = all_Str.Remove(i2 - 1, 1);
                return all_Str;
            }
            catch (Exception ex)
            {
                // Every exception, not only SqlException, is wrapped here, so XML and parsing
                // errors also carry the step number.
                String obj_str8 = System.Convert.ToString(i);
                throw new ApplicationException("ReadRollProcForProcess: " + obj_str8 +
                                                " error.>>" + ex.Message);
            }
        }
        //
        #endregion
        //
        #region ПРОЧИТАТЬ_ИНФОРМАЦИЮ_ПРОЦЕДУРЫ
        //
        //
        /// Прочитать описание процедуры
        public static String GetInformProcedure(String connectionString, Int64 IdProc)
        {
            //
            int i = 0;
            // Stays empty when the procedure returns no row, and then "" is returned.
            String prop_Str7 = "";
            //
            try
            {
                i = 1;
                SqlConnection con = new SqlConnection(connectionString);
                SqlCommand command = new SqlCommand("valtavanSP_GET_INFORM_PROC", con);
                command.CommandType = CommandType.StoredProcedure;
                //
                command.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                command.Parameters["@parID_BP"].Value = IdProc;
                using (con)
                {
                    String obj_s1;
                    String obj_s2;
                    con.Open();
                    SqlDataReader reader = command.ExecuteReader();
                    // If several rows come back, only the last one is kept, because prop_Str7 is
                    // overwritten on every pass.
                    while (reader.Read())
                    {
                        // Both columns must be non-NULL strings; they are joined with '#', which
                        // ReadRollProcForProcess splits again.
                        obj_s1 = reader.GetString(0);
                        obj_s2 = reader.GetString(1);
                        //
                        prop_Str7 = obj_s1 + "#" + obj_s2;
                    }
                    //
                    reader.Close();
                }
                return prop_Str7;
            }
            catch (SqlException ex)
            {
                String obj_str6 = System.Convert.ToString(i);
                throw new ApplicationException("GetInformProcedure: " + obj_str6 + 
                                                    " error.>>" + ex.Message);
            }
        }
        #endregion
        //
        #region ПРОЧИТАТЬ_ПЕРВУЮ_БО
        //        
        // Чтение первой БО процедуры
        public static String READ_FIRST_BO(String connectionString, Int64 IdProc)
        {
            int i = 0;
            // Stays empty when no row is returned.
            String prop_Str7 = "";
            //
            try
            {
                i = 1;
                SqlConnection con = new SqlConnection(connectionString);
                SqlCommand command = new SqlCommand("valtavanSP_READ_FIRST_BO", con);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                command.Parameters["@parID_BP"].Value = IdProc;
                using (con)
                {
                    String obj_s1;
                    Int64 obj_64;
                    String obj_s2;
                    //
                    con.Open();
                    SqlDataReader reader = command.ExecuteReader();
                    // As in GetInformProcedure, a later row overwrites an earlier one, so the last
                    // row read wins.
                    while (reader.Read())
                    {
                        obj_s1 = reader.GetString(0);
                        // Column 1 must be bigint. Its decimal text follows the '#', giving for
                        // example "Name#42".
                        obj_64 = reader.GetInt64(1);
                        obj_s2 = System.Convert.ToString(obj_64);
                        //
                        prop_Str7 = obj_s1 + "#" + obj_s2;
                    }
                    reader.Close();
                }
                return prop_Str7;
            }
            catch (SqlException ex)
            {
                String strError = System.Convert.ToString(i);
                throw new ApplicationException("READ_FIRST_BO: " + strError + 
                                                    " error.>>" + ex.Message);
            }
        }
        #endregion
        //
        #region ЧИТАТЬ_ПАТТЕРН_ПРОЦЕССА
        //
        // Чтение плана процессов в виде XML
        public static String READ_PLAN_PROCESS(String pConnectionString)
        {
            // 
            int i = 1;
            // Stays null when the procedure returns no row; the ToString call below then throws,
            // wrapped with step 5.
            XElement xeRoot1 = null;
            //
            String StrisPatt = "";
            i = 2;
            //             
            try
            {
                // 
                SqlConnection con = new SqlConnection(pConnectionString);
                SqlCommand command = new SqlCommand("valtavanSP_GET_PLAN_PROCESSES", con);
                command.CommandType = CommandType.StoredProcedure;
                //
                command.Parameters.Add(new SqlParameter("@parID_PROCESS", SqlDbType.BigInt, 8));
                // The procedure is always called with process id 1; no id comes from the caller.
                command.Parameters["@parID_PROCESS"].Value = 1; 

                using (con)
                {
                    con.Open();
                    // Only one row is expected, and its first column holds the plan as XML.
                    SqlDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow);
                    i = 4;
                    while (reader.Read())
                    {
                        // Column 0 must be an xml column; its reader feeds XElement.Load directly,
                        // without an intermediate string.
                        System.Data.SqlTypes.SqlXml sx = reader.GetSqlXml(0);
                        XmlReader strReadr = sx.CreateReader();
                        xeRoot1 = XElement.Load(strReadr);
                    }
                    i = 5;
                    reader.Close();
                }
                // XElement.ToString writes the whole root element as indented XML text.
                StrisPatt = xeRoot1.ToString();
            }
            catch (Exception ex)
            {
                String obj_str9 = System.Convert.ToString(i);
                throw new ApplicationException("READ_PLAN_PROCESS: " + obj_str9 +
                                                " error.>>" + ex.Message);
            }
            // Reached only when the try finished, so a returned value is always the serialized
            // plan.
            return StrisPatt;
        }
        #endregion
    }
}

/*
 * Reads typed parameter values, looked up by parameter id, through stored procedures on a SQL
 * Server database given by a connection string. The instance methods each run one procedure and
 * copy column 0 of the returned row into the creation date and column 1 into the field for that
 * type, where the matching property then reads it. One instance therefore holds the last value
 * read for each type, and DATE_CREATE always reflects whichever read ran last. The static methods
 * return their result directly and touch no instance state. Every method opens its own connection,
 * closes it in finally, and rethrows SqlException as ApplicationException carrying only the
 * original message.
 */
using System;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using MelvaLix;

namespace MelvaLix
{
    // Класс предназначен для чтения параметров из локальной базы данных
    public class Cl_READ_PARAM
    {
        // Дата создания записи
        public DateTime propDATE_CREATE
        {
            get { return DATE_CREATE; }
            set { DATE_CREATE = value; }
        }
        /// <summary>
        /// Written from column 0 by every instance read method. The HBSTR, HBINT and HT reads store
        /// nothing else, so for those calls this is the only result.
        /// </summary>
        private DateTime DATE_CREATE;

        // Значение целочисленного параметра
        public int propVARVALUE_INT {
            get { return VARVALUE_INT; }
            set { VARVALUE_INT = value; }
        }
        private int VARVALUE_INT;

        // Значение типа double параметра
        public double propVARVALUE_FLOAT {
            get { return VARVALUE_FLOAT; }
            set { VARVALUE_FLOAT = value; }
        }
        private double VARVALUE_FLOAT;

        // Значение строкового параметра
        public string propVARVALUE_STRING {
            get { return VARVALUE_STRING; }
            set { VARVALUE_STRING = value; }
        }
        private string VARVALUE_STRING;

        // Значение дата/время параметра
        public DateTime propVARVALUE_DATETIME {
            get { return VARVALUE_DATETIME; }
            set { VARVALUE_DATETIME = value; }
        }
        private DateTime VARVALUE_DATETIME;

        // Значение параметра типа bit
        public bool propVARVALUE_BIT {
            get { return VARVALUE_BIT; }
            set { VARVALUE_BIT = value; }
        }
        private bool VARVALUE_BIT;

        // Значение текстового параметра
        public string propVARVALUE_TEXT {
            get { return VARVALUE_TEXT; }
            set { VARVALUE_TEXT = value; }
        }
        private string VARVALUE_TEXT;

        /// <summary>
        /// Filled from column 1 as a string by both ViborParamBinType and ViborParamMethod, so
        /// whichever of them ran last decides the value seen here.
        /// </summary>
        public string propVARVALUE_BIN_TYPE_VALUE {
            get { return VARVALUE_BIN_TYPE_VALUE; }
            set { VARVALUE_BIN_TYPE_VALUE = value; }
        }
        private string VARVALUE_BIN_TYPE_VALUE;

        // 27-04-2018: Список из свойств одного параметра
        public string propVARVALUE_LIST_TYPE_VALUE {
            get { return VARVALUE_LIST_TYPE_VALUE; }
            set { VARVALUE_LIST_TYPE_VALUE = value; }
        }
        private string VARVALUE_LIST_TYPE_VALUE;
        
        //Конструктор базового класса
        public Cl_READ_PARAM( )
	    {

        }

        //--* 07-08-2014
        //--* Читается параметр по параметру pID_PARAM из локальной базы. 
        //--* Параметр целочисленный.
        public void ViborParamInt(string rConnectionString, ulong pID_PARAM) {
            // The connection is created per call and not shared, so separate calls to different
            // methods never reuse an open connection.
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_Int", sqlCon);

            // The command text is a stored procedure name, not SQL, so CommandType must be
            // StoredProcedure or the server would try to run the name as a statement.
            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try {
                sqlCon.Open();
                // SingleRow asks for just the first row. The row is expected to have the creation
                // date in column 0 and the value in column 1.
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                // If the procedure returns no row, the loop body never runs and both fields keep
                // whatever they held before the call, with no error raised.
                while (oDataReader.Read()) {
                    DATE_CREATE  = oDataReader.GetDateTime(0);
                    // GetInt32 needs an int column; a NULL there throws SqlNullValueException,
                    // which is not a SqlException and so leaves this method unwrapped.
                    VARVALUE_INT = oDataReader.GetInt32(1);
                 }
                 oDataReader.Close();
            }
            catch ( SqlException eException)            
            {
                // Only SqlException is caught here. The new exception keeps just the message text,
                // so callers see "ViborParamInt error." followed by the server message.
                throw new ApplicationException("ViborParamInt error."+eException.Message );               
            }
            finally
            {
                // Runs on success and failure alike; closing a connection that never opened raises
                // no error, so a failed Open still ends here cleanly.
                sqlCon.Close() ;
            }
        }

        //--* 07-08-2014
        //--* Читается параметр по параметру pID_PARAM из локальной базы. 
        //--* Параметр нормализованного типа данных double.
        public void ViborParamFloat(string rConnectionString, ulong pID_PARAM)
        {
            // Same steps as ViborParamInt, but column 1 is read as a double, so the procedure must
            // return a float-typed column.
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_Float", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                    DATE_CREATE = oDataReader.GetDateTime(0);
                    // GetDouble does no conversion, so a column of another numeric type, such as
                    // decimal, throws InvalidCastException here.
                    VARVALUE_FLOAT = oDataReader.GetDouble(1);
                }
                oDataReader.Close();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamFloat error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }

        //--* 07-08-2014
        //--* Читается параметр по параметру pID_PARAM из локальной базы. 
        //--* Параметр строкового типа.
        public void ViborParamString(string rConnectionString, ulong pID_PARAM){

            // Same steps as ViborParamInt, with column 1 read as a string into VARVALUE_STRING; a
            // NULL value throws SqlNullValueException, which is not wrapped.
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_String", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                    DATE_CREATE = oDataReader.GetDateTime(0);
                    VARVALUE_STRING = oDataReader.GetString(1);
                }
                oDataReader.Close();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamString error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }

        
        //--* 07-08-2014
        //--* Читается параметр по параметру pID_PARAM из локальной базы. 
        //--* Параметр дата/время
        public void ViborParamDateTime(string rConnectionString, ulong pID_PARAM)
        {
            // Same steps as ViborParamInt, with both columns read as DateTime: column 0 is the
            // creation date and column 1 the parameter value.
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_DateTime", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                    DATE_CREATE = oDataReader.GetDateTime(0);
                    VARVALUE_DATETIME = oDataReader.GetDateTime(1);
                }
                oDataReader.Close();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamDateTime error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }
	
        //--* 26-03-2015
        //--* Читается параметр по параметру pID_PARAM из локальной базы. 
        //--* Параметр типа bit
        public void ViborParamBit(string rConnectionString, ulong pID_PARAM)
        {
            // Same steps as ViborParamInt, with the bit value read from column 1.
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_Bit", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                    DATE_CREATE = oDataReader.GetDateTime(0);
                    // GetValue returns a boxed object, and the cast needs a boxed bool. A NULL
                    // column comes back as DBNull.Value, so the cast throws InvalidCastException,
                    // which is not caught here.
                    VARVALUE_BIT = (bool)oDataReader.GetValue(1);
                }
                oDataReader.Close();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamInt error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }
        /// <summary>
        /// Reads a text-typed parameter the same way as ViborParamString, but through its own
        /// procedure and into VARVALUE_TEXT, so the two values never overwrite each other.
        /// </summary>
        public void ViborParamText(string rConnectionString, ulong pID_PARAM)
        {
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_Text", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                    DATE_CREATE = oDataReader.GetDateTime(0);
                    VARVALUE_TEXT = oDataReader.GetString(1);
                }
                oDataReader.Close();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamText error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }

        /// <summary>
        /// Reads the metadata row of a binary parameter: the creation date, plus column 1 as a
        /// string. ViborParamNameFileBinType reads that same column from the same procedure as the
        /// document file name. The bytes themselves come from ViborParamBin.
        /// </summary>
        public void ViborParamBinType(string rConnectionString, ulong pID_PARAM)
        {
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_Bin_Date", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                    DATE_CREATE = oDataReader.GetDateTime(0);
                    VARVALUE_BIN_TYPE_VALUE = oDataReader.GetString(1);
                }
                oDataReader.Close();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamBinType error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }

        // 27-04-2018: Читается список из свойств  одного параметра
        public void ViborParamListType(string rConnectionString, ulong pID_PARAM)
        {
            // Column 1 holds the whole list of properties of one parameter as a single string;
            // this method stores it unparsed in VARVALUE_LIST_TYPE_VALUE.
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_List_Date_Type", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                    DATE_CREATE = oDataReader.GetDateTime(0);
                    VARVALUE_LIST_TYPE_VALUE = oDataReader.GetString(1);
                }
                oDataReader.Close();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamListType error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }

        /// <summary>
        /// Runs its own procedure but keeps only column 0, so the only visible effect is an updated
        /// DATE_CREATE; any further columns are ignored.
        /// </summary>
        public void ViborParamHBSTRType(string rConnectionString, ulong pID_PARAM)
        {
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_HBSTR_Date", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                   DATE_CREATE = oDataReader.GetDateTime(0);
                }
                oDataReader.Close();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamListType error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }

        /// <summary>
        /// Like ViborParamHBSTRType, only the creation date from column 0 is stored, here from the
        /// HBINT procedure.
        /// </summary>
        public void ViborParamHBINTType(string rConnectionString, ulong pID_PARAM)
        {
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_HBINT_Date", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                    DATE_CREATE = oDataReader.GetDateTime(0);
                }
                oDataReader.Close();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamListType error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }
        /// <summary>
        /// Like ViborParamHBSTRType, only the creation date from column 0 is stored, here from the
        /// HT procedure.
        /// </summary>
        public void ViborParamHTType(string rConnectionString, ulong pID_PARAM)
        {
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_HT_Date", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
            while (oDataReader.Read())
            {
                DATE_CREATE = oDataReader.GetDateTime(0);
            }
            oDataReader.Close();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamListType error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }
        //--* Функция читает имя файла документа по параметру pID_PARAM из локальной базы. 
        //--* Параметр бинарного типа
        //-- возвращает имя файла
        public static string ViborParamNameFileBinType(string rConnectionString, ulong pID_PARAM)
        {
            // Returned as initialised when the procedure yields no row, so the caller cannot tell
            // an absent row from a stored value equal to it.
            string szFILE_NAME = "";
            SqlConnection sqlCon = new SqlConnection(rConnectionString);
            // Uses the same procedure as ViborParamBinType but reads only column 1 and returns it.
            // Being static, it leaves every instance field untouched.
            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_Bin_Date", sqlCon);
            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                   szFILE_NAME = oDataReader.GetString(1);
                }
                oDataReader.Close();
                // Returning inside try still runs finally, so the connection is closed before the
                // caller receives the name.
                return szFILE_NAME;
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamInt error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }


        //******************************************************
        // Метод 
        // тип параметра

        public void ViborParamMethod(string rConnectionString, ulong pID_PARAM)
        {
            // The method-type counterpart of ViborParamBinType. It writes column 1 into
            // VARVALUE_BIN_TYPE_VALUE, the same field ViborParamBinType fills, so reading both
            // types on one instance keeps only the later string.
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_Method_Date", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                    DATE_CREATE = oDataReader.GetDateTime(0);
                    VARVALUE_BIN_TYPE_VALUE = oDataReader.GetString(1);
                }
                oDataReader.Close();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamMethod error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }
        //--* Функция читает имя файла документа по параметру pID_PARAM из локальной базы. 
        //--* Параметр типа метод
        //-- возвращает имя файла
        public static string ViborParamNameFileMethodType(string rConnectionString, ulong pID_PARAM)
        {
            // Static counterpart of ViborParamMethod. It runs the same Method_Date procedure and
            // returns column 1 as the file name, without touching instance state.
            string szFILE_NAME = "";
            SqlConnection sqlCon = new SqlConnection(rConnectionString);
            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_Method_Date", sqlCon);
            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                SqlDataReader oDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (oDataReader.Read())
                {
                    szFILE_NAME = oDataReader.GetString(1);
                }
                oDataReader.Close();
                return szFILE_NAME;
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamMethod error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
        }

        //--* 30-07-2014
        //--* Читается бинарное значение параметра по параметру pID_PARAM из локальной базы. 
        public static byte[] ViborParamBin(string rConnectionString, ulong pID_PARAM)
        {
            // Assigned only inside try. Because the catch always throws, the compiler accepts the
            // return after finally as definitely assigned.
            byte[] bytesArray;
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_Bin", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                // ExecuteScalar returns column 0 of the first row. With no row it yields null and
                // the method returns null; a NULL column yields DBNull, and the cast throws
                // InvalidCastException, which is not caught.
                bytesArray = (byte[])sqlCom.ExecuteScalar();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamBin error."+eException.Message);                
            }
            finally
            {
                sqlCon.Close();
            }
            return bytesArray;
        }

        /// <summary>
        /// The bytes counterpart of ViborParamNameFileMethodType: it fetches the method body
        /// through the Method procedure with the same ExecuteScalar and cast as ViborParamBin. No
        /// row gives null; a NULL column throws InvalidCastException.
        /// </summary>
        public static byte[] ViborParamBodyMethod(string rConnectionString, ulong pID_PARAM)
        {
            byte[] bytesArray;
            SqlConnection sqlCon = new SqlConnection(rConnectionString);

            SqlCommand sqlCom = new SqlCommand("valtavanSP_ReadParam_Method", sqlCon);

            sqlCom.CommandType = CommandType.StoredProcedure;

            // Входной параметр
            sqlCom.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            sqlCom.Parameters["@parID_PARAM"].Value = pID_PARAM;
            try
            {
                sqlCon.Open();
                bytesArray = (byte[])sqlCom.ExecuteScalar();
            }
            catch (SqlException eException)
            {
                throw new ApplicationException("ViborParamBin error." + eException.Message);
            }
            finally
            {
                sqlCon.Close();
            }
            return bytesArray;
        }
	   
    }
}

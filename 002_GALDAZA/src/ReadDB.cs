/*
 * Reads reference and workflow data from SQL Server through stored procedures and returns it as
 * simple objects, lists of IDs or hashtables. Each method opens its own connection from the given
 * connection string, runs one procedure, maps result columns by ordinal position into the returned
 * items and closes the connection, so no state is shared between calls. Every method but
 * TAKE_ATTRIB_BUNKER turns an SqlException into an ApplicationException whose text carries the
 * method name, a stage counter and the server message. TAKE_ATTRIB_BUNKER instead reports failure
 * through a negative ID on the returned object. GET_LIST_BP_PARTLY builds on GET_LIST_UNIT_PARTLY
 * and GET_LIST_BP_BY_POST, walking an organization plan loaded as XML to turn a user's units into
 * business-process entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml;
using System.Xml.Linq;
using System.Collections;
namespace GaldaZa
{
    public partial class ReadBD
    {
        //___________________________ 
        /// <summary>
        ///  Забираем атрибуты бункера
        /// </summary>
        public static CL_ATTR_BUNKER TAKE_ATTRIB_BUNKER(String pConnectionString, Int64 pID_BO)
        {
            // The stage counter i records how far the method got, so that a failure can be
            // reported as a negative ID: 1 means the error came while opening or executing, and 2
            // means it came while reading a row.
            int i = 0;
            CL_ATTR_BUNKER clAttrBunker = new CL_ATTR_BUNKER();
            // This connection is not in a using block; the finally below closes it on every exit
            // path, including when a non-SQL exception escapes.
            SqlConnection sqlCn = new SqlConnection(pConnectionString);
            SqlCommand sqlCom = new SqlCommand("valtavanSP_TAKE_ATTRIB_BUNKER", sqlCn);
            sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
            sqlCom.Parameters.Add(new SqlParameter("@parID_BO", System.Data.SqlDbType.BigInt, 8));
            sqlCom.Parameters["@parID_BO"].Value = pID_BO;
            try
            {
                i = 1;
                
                sqlCn.Open();
                // SingleRow asks the provider for at most one row, so the loop body runs at most
                // once; if the procedure returns no row, the object keeps whatever its constructor
                // set.
                SqlDataReader sqlDataReader = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                while (sqlDataReader.Read())
                {
                    i = 2;
                    // propID_BO is set to 0 here rather than to pID_BO, so callers that need the
                    // ID must keep their own copy; only a negative value signals an error.
                    clAttrBunker.propID_BO = 0;
                    // Columns 0 to 3 are read without a NULL check, so a NULL there raises
                    // SqlNullValueException, which is not an SqlException and passes out of the
                    // method uncaught.
                    clAttrBunker.propNAME_BO = sqlDataReader.GetString(0);
                    clAttrBunker.propSHORT_NAME_BO = sqlDataReader.GetString(1);
                    clAttrBunker.propKOD_BO = sqlDataReader.GetString(2);
                    clAttrBunker.propNUMBER_OPERATION = sqlDataReader.GetInt32(3);
                    // Columns 4 to 7 may be NULL: a NULL description becomes the placeholder text
                    // meaning "absent", NULL times become a zero TimeSpan, and a NULL order number
                    // becomes 0.
                    if (sqlDataReader.IsDBNull(4))
                    {
                        clAttrBunker.propDESCRIPTION = "Отсутствует";
                    }
                    else
                    {
                        clAttrBunker.propDESCRIPTION = sqlDataReader.GetString(4);
                    }
                    if (sqlDataReader.IsDBNull(5))
                    {
                        // A zero TimeSpan here cannot be told apart from a stored time of
                        // 00:00:00, so callers cannot detect that the column was NULL.
                        clAttrBunker.propMIN_TIME = new TimeSpan(0,0,0);
                    }
                    else
                    {
                        // GetTimeSpan expects an SQL time column; a column of another type raises
                        // InvalidCastException, which is not caught.
                        clAttrBunker.propMIN_TIME = sqlDataReader.GetTimeSpan(5);
                    }
                    if (sqlDataReader.IsDBNull(6))
                    {
                        clAttrBunker.propMAX_TIME = new TimeSpan(0, 0, 0);
                    }
                    else
                    {
                        clAttrBunker.propMAX_TIME = sqlDataReader.GetTimeSpan(6);
                    }

                    if (sqlDataReader.IsDBNull(7))
                    {
                        // As with the times, 0 stands for NULL, so a stored 0 and a missing value
                        // look the same to callers.
                        clAttrBunker.propNUMBER_ORDER_COLLECT = 0;
                    }
                    else
                    {
                        clAttrBunker.propNUMBER_ORDER_COLLECT = sqlDataReader.GetInt32(7);
                    }
                }
                sqlDataReader.Close();
            }
            catch (System.Data.SqlClient.SqlException)
            {
                // Worked example: a failure in Open or ExecuteReader leaves i at 1, so propID_BO
                // becomes -1; a failure after the first Read leaves i at 2 and gives -2. The
                // exception is swallowed, and the partly filled object is still returned.
                clAttrBunker.propID_BO = -1*i;
            }
            finally
            {
                sqlCn.Close();
            }
            return clAttrBunker;
        }
        //___________________________ 
        /// <summary>
        ///  Формируем таблицу хешей событий БО
        /// </summary>

        public static Hashtable ReadHB_EVENT(string pConnectionString)
        {
            // Builds a lookup from event text to its integer key; ReadHB_EVENT_REVERSE reads the
            // same procedure and keys the table the other way round.
            int i = 0;
            try
            {
                i = 1;
                Hashtable hbT = new Hashtable();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_MAKE_HB_EVENT", sqlCn);
                sqlCom.CommandType = CommandType.StoredProcedure;
                // The using block disposes sqlCn (oCon is the same object), which closes the
                // connection even when reading throws.
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while(sdr.Read())
                    {
                        Int32 key = sdr.GetInt32(0);
                        String strEvent=sdr.GetString(1);
                        // Hashtable.Add throws ArgumentException when the same event text appears
                        // twice; that exception is not caught here, so the whole load fails rather
                        // than keeping the first or last key.
                        hbT.Add(strEvent,key);
                    }
                    sdr.Close();
                }
                return hbT;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                // i is always 1 once the try is entered, so the message reads "ReadHB_EVENT: 1
                // error.>>" followed by the server text.
                string err = System.Convert.ToString(i);
                throw new ApplicationException("ReadHB_EVENT: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________ 
        /// <summary>
        ///  Формируем таблицу хешей событий БО
        /// </summary>

        public static Hashtable ReadHB_EVENT_REVERSE(string pConnectionString)
        {
            // Runs the same query as ReadHB_EVENT but keys the table by the boxed Int32, so
            // lookups must pass an int; a boxed long or a string with the same value will not find
            // the entry.
            int i = 0;
            try
            {
                i = 1;
                Hashtable hbT = new Hashtable();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_MAKE_HB_EVENT", sqlCn);
                sqlCom.CommandType = CommandType.StoredProcedure;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        Int32 key = sdr.GetInt32(0);
                        String strEvent = sdr.GetString(1);
                        // A repeated integer key makes Add throw ArgumentException, which passes
                        // out of the method uncaught.
                        hbT.Add(key, strEvent);
                    }
                    sdr.Close();
                }
                return hbT;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("ReadHB_EVENT: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________ 

        public static List<CL_PROC_EVENT> GET_LIST_PROC_START_EVENT(String pConnectionString)
        {
            // Returns every process that starts from an event, one CL_PROC_EVENT per row, in the
            // order the procedure returns them; an empty result gives an empty list, not null.
            int i = 0;
            try
            {
                i = 1;
                List<CL_PROC_EVENT> clList = new List<CL_PROC_EVENT>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_LIST_PROC_START_EVENT", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        CL_PROC_EVENT clProc = new CL_PROC_EVENT();
                        // Column types must match exactly: column 0 bigint, column 1 text, column
                        // 2 int. A mismatch raises InvalidCastException and a NULL raises
                        // SqlNullValueException, and neither is caught.
                        clProc.propIdProc = sdr.GetInt64(0);
                        clProc.propEVENT = sdr.GetString(1);
                        clProc.propKOD_TYPE_BO = sdr.GetInt32(2);
                        clList.Add(clProc);
                    }
                    // The reader is closed before the using block disposes the connection; if Read
                    // throws, leaving the using block still closes the connection.
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_PROC_START_EVENT: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________ 
        /// <summary>
        /// Результат: процедуры, запускающие событие, с подстановкой ID шаблонного события
        /// </summary>

        public static List<CL_PROC_EVENT_ID> GET_LIST_PROC_START_EVENT_WITH_ID(String pConnectionString)
        {
            // Works like GET_LIST_PROC_START_EVENT but reads a fourth bigint column, the event ID,
            // into propID_EVENT.
            int i = 0;
            try
            {
                i = 1;
                List<CL_PROC_EVENT_ID> clList = new List<CL_PROC_EVENT_ID>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_LIST_PROC_START_EVENT_WITH_ID", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        CL_PROC_EVENT_ID clProc = new CL_PROC_EVENT_ID();
                        clProc.propIdProc = sdr.GetInt64(0);
                        clProc.propEVENT = sdr.GetString(1);
                        clProc.propKOD_TYPE_BO = sdr.GetInt32(2);
                        clProc.propID_EVENT = sdr.GetInt64(3);
                        clList.Add(clProc);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_PROC_START_EVENT_WITH_ID: " + err + " error.>>" + mySqlEx.Message);
            }
        }

        //___________________________ 

        public static List<CL_PROC_EVENT_WITH_HASH> GET_LIST_PROC_START_EVENT_HASH(String pConnectionString)
        {
            // Reads the same procedure as GET_LIST_PROC_START_EVENT and adds a hash of the event
            // text to each row, so callers can match events by hash.
            int i = 0;
            try
            {
                i = 1;
                List<CL_PROC_EVENT_WITH_HASH> clList = new List<CL_PROC_EVENT_WITH_HASH>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_LIST_PROC_START_EVENT", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        CL_PROC_EVENT_WITH_HASH clProc = new CL_PROC_EVENT_WITH_HASH();
                        clProc.propIdProc = sdr.GetInt64(0);
                        clProc.propEVENT = sdr.GetString(1);
                        clProc.propKOD_TYPE_BO = sdr.GetInt32(2);
                        // The hash is computed in process from propEVENT after it is read, so it
                        // depends only on the event text and on Cl_CommonFunction.GetMd5Hash, not
                        // on anything stored in the database.
                        clProc.propHASH_EVENT= Cl_CommonFunction.GetMd5Hash(clProc.propEVENT);
                        clList.Add(clProc);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_PROC_START_EVENT: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________ 

        public static List<CL_PROC_EVENT> GET_PARTLY_LIST_PROC_START_EVENT(String pConnectionString, Int64 pID_USER)
        {
            // Per-user variant of GET_LIST_PROC_START_EVENT; the procedure filters its rows by
            // @parID_USER.
            int i = 0;
            try
            {
                i = 1;
                // CREAT_PARTLY_LIST_PROC runs for the same user before this method opens its own
                // connection, so its work is finished before the query starts. Any SqlException
                // that reaches here from it is reported with stage 1, like one from the query
                // itself.
                CREAT_PARTLY_LIST_PROC(pConnectionString, pID_USER);
                List<CL_PROC_EVENT> clList = new List<CL_PROC_EVENT>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_PARTLY_LIST_PROC_START_EVENT", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCom.Parameters.Add(new SqlParameter("@parID_USER", System.Data.SqlDbType.BigInt, 8));
                sqlCom.Parameters["@parID_USER"].Value = pID_USER;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        CL_PROC_EVENT clProc = new CL_PROC_EVENT();
                        clProc.propIdProc = sdr.GetInt64(0);
                        clProc.propEVENT = sdr.GetString(1);
                        clProc.propKOD_TYPE_BO = sdr.GetInt32(2);
                        clList.Add(clProc);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_PROC_START_EVENT: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________

        public static List<CL_PROC_EVENT> GET_PARTLY_LIST_PROC_FIN_EVENT(String pConnectionString, Int64 pID_USER)
        {
            // Per-user list of processes that finish on an event; unlike the start-event variant,
            // no preparatory call runs before the query.
            int i = 0;
            try
            {
                i = 1;
                List<CL_PROC_EVENT> clList = new List<CL_PROC_EVENT>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_PARTLY_LIST_PROC_FIN_EVENT", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCom.Parameters.Add(new SqlParameter("@parID_USER", System.Data.SqlDbType.BigInt, 8));
                sqlCom.Parameters["@parID_USER"].Value = pID_USER;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        CL_PROC_EVENT clProc = new CL_PROC_EVENT();
                        clProc.propIdProc = sdr.GetInt64(0);
                        clProc.propEVENT = sdr.GetString(1);
                        clProc.propKOD_TYPE_BO = sdr.GetInt32(2);
                        clList.Add(clProc);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_PARTLY_LIST_PROC_FIN_EVENT: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________ 

        public static List<CL_PROC_EVENT> GET_LIST_PROC_FIN_EVENT(String pConnectionString)
        {
            // Unfiltered list of processes that finish on an event, mapped column by column like
            // GET_LIST_PROC_START_EVENT.
            int i = 0;
            try
            {
                i = 1;
                List<CL_PROC_EVENT> clList = new List<CL_PROC_EVENT>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_LIST_PROC_FIN_EVENT", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        CL_PROC_EVENT clProc = new CL_PROC_EVENT();
                        clProc.propIdProc = sdr.GetInt64(0);
                        clProc.propEVENT = sdr.GetString(1);
                        clProc.propKOD_TYPE_BO = sdr.GetInt32(2);
                        clList.Add(clProc);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_PROC_FIN_EVENT: " + err + " error.>>" + mySqlEx.Message);
            }
        }

        //___________________________ 

        public static List<CL_PROC_EVENT_ID> GET_LIST_PROC_FIN_EVENT_WITH_ID(String pConnectionString)
        {
            // Adds the event ID, read from a fourth bigint column, to each finish-event row.
            int i = 0;
            try
            {
                i = 1;
                List<CL_PROC_EVENT_ID> clList = new List<CL_PROC_EVENT_ID>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_LIST_PROC_FIN_EVENT_WITH_ID", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        CL_PROC_EVENT_ID clProc = new CL_PROC_EVENT_ID();
                        clProc.propIdProc = sdr.GetInt64(0);
                        clProc.propEVENT = sdr.GetString(1);
                        clProc.propKOD_TYPE_BO = sdr.GetInt32(2);
                        clProc.propID_EVENT = sdr.GetInt64(3);
                        clList.Add(clProc);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_PROC_FIN_EVENT_WITH_ID: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________ 

        public static List<CL_PROC_EVENT_WITH_HASH> GET_LIST_PROC_FIN_EVENT_HASH(String pConnectionString)
        {
            // Returns the same rows as GET_LIST_PROC_FIN_EVENT with a hash of each event text
            // attached.
            int i = 0;
            try
            {
                i = 1;
                List<CL_PROC_EVENT_WITH_HASH> clList = new List<CL_PROC_EVENT_WITH_HASH>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_LIST_PROC_FIN_EVENT", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        CL_PROC_EVENT_WITH_HASH clProc = new CL_PROC_EVENT_WITH_HASH();
                        clProc.propIdProc = sdr.GetInt64(0);
                        clProc.propEVENT = sdr.GetString(1);
                        clProc.propKOD_TYPE_BO = sdr.GetInt32(2);
                        // As in the start-event variant, the hash is computed from the event text
                        // alone.
                        clProc.propHASH_EVENT = Cl_CommonFunction.GetMd5Hash(clProc.propEVENT);
                        clList.Add(clProc);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_PROC_FIN_EVENT: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________ 

        public static List<CL_NAME_ROLE_ID> GET_LIST_BP(String pConnectionString)
        {
            // Lists all business processes with columns in the order name, role, ID, which differs
            // from the order GET_LIST_BP_WITH_POST reads.
            int i = 0;
            try
            {
                i = 1;
                List<CL_NAME_ROLE_ID> clList = new List<CL_NAME_ROLE_ID>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_LIST_BP", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        CL_NAME_ROLE_ID clProc = new CL_NAME_ROLE_ID();
                        // Ordinals 0, 1 and 2 must be text, text and bigint; GET_LIST_BP_BY_POST
                        // reads the same layout into the same type.
                        clProc.propNameProc = sdr.GetString(0);
                        clProc.propRoleProc = sdr.GetString(1);
                        clProc.propIdProc = sdr.GetInt64(2);
                        clList.Add(clProc);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_BP: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________ 

        public static List<Cl_NameProc_IdP_NamePost_IdR> GET_LIST_BP_WITH_POST(String pConnectionString)
        {
            // Lists processes paired with a post and a process type, building one item per row
            // returned.
            int i = 0;
            try
            {
                i = 1;
                List<Cl_NameProc_IdP_NamePost_IdR> clList = new List<Cl_NameProc_IdP_NamePost_IdR>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_LIST_BP_WITH_POST", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        Cl_NameProc_IdP_NamePost_IdR clProc = new Cl_NameProc_IdP_NamePost_IdR();
                        // Column order is process name, process ID, post name, post ID, then the
                        // process type as int.
                        clProc.propNameProc = sdr.GetString(0);
                        clProc.propIdProc = sdr.GetInt64(1);
                        clProc.propNamePost = sdr.GetString(2);
                        clProc.propIdPost = sdr.GetInt64(3);
                        clProc.propTypeBP= sdr.GetInt32(4);
                        clList.Add(clProc);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_BP_WITH_POST: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________ 

        public static List<CL_NAME_ROLE_ID> GET_LIST_BP_BY_POST(String pConnectionString, Int64 pID_POST)
        {
            // Returns the processes linked to one post; GET_LIST_BP_PARTLY calls this once for
            // every post it finds in the organization plan.
            int i = 0;
            try
            {
                i = 1;
                List<CL_NAME_ROLE_ID> clList = new List<CL_NAME_ROLE_ID>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_LIST_BP_BY_POST", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCom.Parameters.Add(new SqlParameter("@parID_POST", System.Data.SqlDbType.BigInt, 8));
                sqlCom.Parameters["@parID_POST"].Value = pID_POST;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        CL_NAME_ROLE_ID clProc = new CL_NAME_ROLE_ID();
                        clProc.propNameProc = sdr.GetString(0);
                        clProc.propRoleProc = sdr.GetString(1);
                        clProc.propIdProc = sdr.GetInt64(2);
                        clList.Add(clProc);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_BP: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________
        /// <summary>
        /// Вернуть список бизнес процессов, доступных для должности
        /// </summary>

        public static List<Int64> GET_LIST_BP_FOR_POST(String pConnectionString, Int64 pID_POST)
        {
            // Returns only the process IDs for a post, one per row, without names or roles.
            int i = 0;
            try
            {
                i = 1;
                List<Int64> clList = new List<Int64>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_LIST_BP_FOR_POST", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCom.Parameters.Add(new SqlParameter("@parID_POST", System.Data.SqlDbType.BigInt, 8));
                sqlCom.Parameters["@parID_POST"].Value = pID_POST;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        Int64 idBP = sdr.GetInt64(0);
                        clList.Add(idBP);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_BP_FOR_POST: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________
        /// <summary>
        /// Вернуть список ID узлов доступных конкретному пользователю по плану организации
        /// </summary>

        public static List<Int64> GET_LIST_UNIT_PARTLY(String pConnectionString, Int64 pID_USER)
        {
            // Returns the IDs of organization units available to the user; GET_LIST_BP_PARTLY uses
            // them to find matching nodes in the organization plan.
            int i = 0;
            try
            {
                i = 1;
                List<Int64> clList = new List<Int64>();
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_LIST_UNIT_PARTLY", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCom.Parameters.Add(new SqlParameter("@parID_USER", System.Data.SqlDbType.BigInt, 8));
                sqlCom.Parameters["@parID_USER"].Value = pID_USER;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    SqlDataReader sdr = sqlCom.ExecuteReader();
                    while (sdr.Read())
                    {
                        Int64 idBP = sdr.GetInt64(0);
                        clList.Add(idBP);
                    }
                    sdr.Close();
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_BP: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________
        /// <summary>
        /// Вернуть список доступных бизнес-процессов для конкретного пользователя
        /// </summary>

        public static List<CL_NAME_ROLE_ID> GET_LIST_BP_PARTLY(String pConnectionString, Int64 pID_USER)
        {
            // Stage values for the error text are: 1 before loading the plan, 2 once the reader is
            // open, 3 after the plan row is read, 4 before fetching units, and 5 inside the unit
            // loop.
            int i = 0;
            // planOrganization stays null if the plan procedure returns no row. In that case the
            // first unit processed below throws NullReferenceException, while a user with no units
            // gets an empty list.
            XElement planOrganization = null;
            i = 1;
            List<CL_NAME_ROLE_ID> clList = new List<CL_NAME_ROLE_ID>();
            try
            {
                //получаем план организации
                SqlConnection sqlCn = new SqlConnection(pConnectionString);
                SqlCommand sqlCom = new SqlCommand("valtavanSP_GET_PLAN_ORGANIZATION", sqlCn);
                sqlCom.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCom.Parameters.Add(new SqlParameter("@parID_ORG", System.Data.SqlDbType.BigInt, 8));
                // The organization ID is fixed at 1 for every call, whatever the user.
                sqlCom.Parameters["@parID_ORG"].Value = 1;
                using (SqlConnection oCon = sqlCn)
                {
                    sqlCn.Open();
                    // With SingleRow at most one row is read, and its first column is parsed as
                    // XML into planOrganization.
                    SqlDataReader sdr = sqlCom.ExecuteReader(CommandBehavior.SingleRow);
                    i = 2;
                    while (sdr.Read())
                    {
                        SqlXml sqlXml = sdr.GetSqlXml(0);
                        // XElement.Load reads the whole fragment into an in-memory tree, so the
                        // plan stays usable after the reader and connection close.
                        XmlReader xmlReader = sqlXml.CreateReader();
                        planOrganization = XElement.Load(xmlReader);
                    }
                    i = 3;
                    sdr.Close();
                }

                i = 4;
                // GET_LIST_UNIT_PARTLY and GET_LIST_BP_BY_POST wrap their own SqlExceptions in
                // ApplicationException, so failures inside them pass through this method's catch
                // and keep their own prefix.
                List<Int64> idsU = GET_LIST_UNIT_PARTLY(pConnectionString, pID_USER);
                // получаем ветви для должностей
                foreach (Int64 id in idsU)
                {
                    String sID_UNIT = System.Convert.ToString(id);
                    i = 5;
                    // Matching is by string: unit 17 becomes "17" and is compared with the id
                    // attribute of every vroot element at any depth, so an attribute written as
                    // "017" would not match.
                    var elements = planOrganization.Descendants("vroot")
                              .Where(elem =>
                                  (String)elem.Attribute("id") == sID_UNIT); //список узлов
                    // Units without a matching node are skipped; the query is deferred, so Count
                    // and the foreach below each walk the tree separately.
                    if (elements.Count() > 0)
                    {
                        foreach (XElement el in elements)
                        {
                            // Only direct vroot children with type "post" are taken, not deeper
                            // descendants. For example, for <vroot id="17"><vroot type="post"
                            // id="42"/></vroot>, the post ID 42 is passed to GET_LIST_BP_BY_POST.
                            var elementsInner = el.Elements("vroot")
                                        .Where(elRole => //список вышестоящих, нас интересуют должности
                                            (String)elRole.Attribute("type") == "post");
                            foreach (XElement innerEl in elementsInner)
                            {
                                String IdStr = innerEl.Attribute("id").Value;
                                // A post element without an id attribute throws
                                // NullReferenceException, and a non-numeric id throws
                                // FormatException; neither is an SqlException, so both leave the
                                // method unwrapped.
                                Int64 ID_POST = System.Convert.ToInt64(IdStr);
                                List<CL_NAME_ROLE_ID> clList_P = GET_LIST_BP_BY_POST(pConnectionString, ID_POST);
                                foreach (CL_NAME_ROLE_ID add in clList_P)
                                {
                                    // Entries are appended without de-duplication, so a post
                                    // reached from two units, or a process linked to two posts,
                                    // appears more than once in the result.
                                    clList.Add(add);
                                }
                            }
                        }
                    }
                }
                return clList;
            }
            catch (System.Data.SqlClient.SqlException mySqlEx)
            {
                string err = System.Convert.ToString(i);
                throw new ApplicationException("GET_LIST_BP_PARTLY: " + err + " error.>>" + mySqlEx.Message);
            }
        }
        //___________________________ 
    }
}

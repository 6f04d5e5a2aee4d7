/*
 * Writes one parameter value for an object to SQL Server, with one static method per value type.
 * The scalar, blob and list writers each build a fresh connection and stored-procedure command,
 * pass the parameter id, creation date, value and object id plus an ERROR_COD output parameter,
 * and return that output, rethrowing any SqlException as an ApplicationException named after the
 * method. The HBSTR, HBINT and HT writers instead call a Cl_CommonFunction delete routine for the
 * parameter id, then a row writer once per list entry. No state is kept between calls, so no call
 * order is required.
 */
#region using
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.IO;
#endregion

namespace MelvaLix
{
    // запись параметров
    public class Cl_WRITE_PARAM
    {
        // запись :Int
        public static int WRITE_PARAM_INT(string rConnectionString,
        UInt64 pID_PARAM, DateTime pDATE_CREATE, Int32 pVARVALUE, UInt64 pID_OBJECT)
        {
            // The initial 0 is never returned: the method either throws or overwrites it with the
            // procedure's output code at the end.
            Int32 iOK = 0;
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            // Each call builds its own connection and command, so nothing is shared between calls
            // and concurrent calls do not touch the same objects.
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_Int", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            // Declared sizes match the SQL types: BigInt and DateTime take 8 bytes, Int takes 4.
            // The UInt64 ids must fit the signed range of BigInt, so values above Int64.MaxValue
            // cannot be sent.
            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            // Every writer sends the creation date as SQL datetime, which accepts only years 1753
            // to 9999.
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;            
            myCommand.Parameters.Add(new SqlParameter("@parVARVALUE", SqlDbType.Int, 4));
            myCommand.Parameters["@parVARVALUE"].Value = pVARVALUE;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;
            // Выходные
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int,0,ParameterDirection.Output,false,0,0,"ERROR_COD",DataRowVersion.Default,null));
            try
            {
                // Only Open and ExecuteNonQuery sit in the try, so only their SqlException is
                // wrapped; any other exception passes through as is, and finally closes the
                // connection on every path.
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException myException)
            {
                // Only the SQL message text is carried into the new exception, appended after the
                // method-name prefix.
                throw new ApplicationException("WRITE_PARAM_INT error. " + myException.Message);
            }
            finally
            {
                myConnection.Close();
            }
            // Read after Close, which works because output values stay on the parameter object. If
            // the procedure leaves the output unset, Value is DBNull and this cast throws
            // InvalidCastException.
            iOK = (Int32)myCommand.Parameters["@parERROR_COD"].Value;
            return iOK;
        }
        // запись :Float
        public static int WRITE_PARAM_FLOAT(string rConnectionString,
        UInt64 pID_PARAM, DateTime pDATE_CREATE, Double pVARVALUE, UInt64 pID_OBJECT)
        {
            Int32 iOK = 0;
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            // Same sequence as WRITE_PARAM_INT; only the procedure name, the SQL type of the value
            // and the error prefix differ.
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_Float", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;            
            // Float with size 8 is SQL's 8-byte float, the same width as a C# Double, so the value
            // is sent without rounding.
            myCommand.Parameters.Add(new SqlParameter("@parVARVALUE", SqlDbType.Float, 8));
            myCommand.Parameters["@parVARVALUE"].Value = pVARVALUE;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;
            // Выходные
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int,0,ParameterDirection.Output,false,0,0,"ERROR_COD",DataRowVersion.Default,null));
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException myException)
            {
                throw new ApplicationException("WRITE_PARAM_FLOAT error. " + myException.Message);
            }
            finally
            {
                myConnection.Close();
            }
            // Same output read as the Int writer: an unset ERROR_COD makes the cast throw.
            iOK = (Int32)myCommand.Parameters["@parERROR_COD"].Value;
            return iOK;
        }
        // запись :String
        public static int WRITE_PARAM_STRING(string rConnectionString,
        UInt64 pID_PARAM, DateTime pDATE_CREATE, String pVARVALUE, UInt64 pID_OBJECT)
        {
            Int32 iOK = 0;
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_String", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;            
            // Capped at 8000 characters as plain VarChar, unlike WRITE_PARAM_TEXT, which sends the
            // value with size -1, that is varchar(max).
            myCommand.Parameters.Add(new SqlParameter("@parVARVALUE", SqlDbType.VarChar, 8000));
            // A C# null here counts as no value supplied, not as SQL NULL; the provider needs
            // DBNull.Value for NULL.
            myCommand.Parameters["@parVARVALUE"].Value = pVARVALUE;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;
            // Выходные
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int,0,ParameterDirection.Output,false,0,0,"ERROR_COD",DataRowVersion.Default,null));
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException myException)
            {
                throw new ApplicationException("WRITE_PARAM_STRING error. " + myException.Message);
            }
            finally
            {
                myConnection.Close();
            }
            iOK = (Int32)myCommand.Parameters["@parERROR_COD"].Value;
            return iOK;
        }
        // запись :DateTime
        public static int WRITE_PARAM_DATETIME(string rConnectionString,
        UInt64 pID_PARAM, DateTime pDATE_CREATE, DateTime pVARVALUE, UInt64 pID_OBJECT)
        {
            Int32 iOK = 0;
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_DateTime", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;            
            // Like the creation date, the value goes as SQL datetime, limited to years 1753 to
            // 9999; DateTime.MinValue, for example, fails with a SqlTypeException, which is not a
            // SqlException and so escapes the catch unwrapped.
            myCommand.Parameters.Add(new SqlParameter("@parVARVALUE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parVARVALUE"].Value = pVARVALUE;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;
            // Выходные
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int,0,ParameterDirection.Output,false,0,0,"ERROR_COD",DataRowVersion.Default,null));
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException myException)
            {
                throw new ApplicationException("WRITE_PARAM_DATETIME error. " + myException.Message);
            }
            finally
            {
                myConnection.Close();
            }
            iOK = (Int32)myCommand.Parameters["@parERROR_COD"].Value;
            return iOK;
        }
        // запись :bool
        public static int WRITE_PARAM_BIT(string rConnectionString,
        UInt64 pID_PARAM, DateTime pDATE_CREATE, bool pVARVALUE, UInt64 pID_OBJECT)
        {
            Int32 iOK = 0;
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            // Same sequence as the other scalar writers; only the procedure name, the value type
            // and the error prefix differ.
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_Bit", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;       
            // bool maps to Bit of size 1: true goes as 1 and false as 0.
            myCommand.Parameters.Add(new SqlParameter("@parVARVALUE", SqlDbType.Bit, 1));
            myCommand.Parameters["@parVARVALUE"].Value = pVARVALUE;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;
            // Выходные
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int,0,ParameterDirection.Output,false,0,0,"ERROR_COD",DataRowVersion.Default,null));
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException myException)
            {
                throw new ApplicationException("WRITE_PARAM_BIT error. " + myException.Message);
            }
            finally
            {
                myConnection.Close();
            }
            iOK = (Int32)myCommand.Parameters["@parERROR_COD"].Value;
            return iOK;
        }
        // запись :Text
        public static int WRITE_PARAM_TEXT(string rConnectionString,
        UInt64 pID_PARAM, DateTime pDATE_CREATE, string pVARVALUE, UInt64 pID_OBJECT)
        {
            Int32 iOK = 0;
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_Text", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;
            // Size -1 makes this varchar(max), so unlike WRITE_PARAM_STRING the text is not held
            // to 8000 characters.
            myCommand.Parameters.Add(new SqlParameter("@parVARVALUE", SqlDbType.VarChar, -1));
            myCommand.Parameters["@parVARVALUE"].Value = pVARVALUE;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;
            // Выходные
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int,0,ParameterDirection.Output,false,0,0,"ERROR_COD",DataRowVersion.Default,null));
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException myException)
            {
                throw new ApplicationException("WRITE_PARAM_TEXT error. " + myException.Message);
            }
            finally
            {
                myConnection.Close();
            }
            iOK = (Int32)myCommand.Parameters["@parERROR_COD"].Value;
            return iOK;
        }
        // запись :Bin
        public static int WRITE_PARAM_BIN(string rConnectionString, 
        UInt64 pID_PARAM, DateTime pDATE_CREATE, String pTYPE_VALUE, Byte[] pBlob, UInt64 pID_OBJECT)
        {
            int iOK = 0;
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_Bin", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;
            // The blob writers add a TYPE_VALUE string of up to 100 characters alongside the
            // bytes.
            myCommand.Parameters.Add(new SqlParameter("@parTYPE_VALUE", SqlDbType.VarChar, 100));
            myCommand.Parameters["@parTYPE_VALUE"].Value = pTYPE_VALUE;
            // Image with size Int32.MaxValue lets the whole byte array go as one value; a null
            // array counts as no value supplied, as with the string writers.
            myCommand.Parameters.Add(new SqlParameter("@parVARVALUE", SqlDbType.Image, Int32.MaxValue));
            myCommand.Parameters["@parVARVALUE"].Value = pBlob;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;
            // выходные
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "ERROR_COD", DataRowVersion.Default, null));
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException myException)
            {
                throw new ApplicationException("WRITE_PARAM_BIN error. " + myException.Message);
            }
            finally
            {
                myConnection.Close();
            }
            // The result is whatever code the procedure sets in ERROR_COD; nothing here interprets
            // it.
            iOK = (int)myCommand.Parameters["@parERROR_COD"].Value;
            return iOK;
        }
        // запись :METHOD
        public static int WRITE_PARAM_METHOD(string rConnectionString, 
        UInt64 pID_PARAM, DateTime pDATE_CREATE, String pTYPE_VALUE, Byte[] pBlob, UInt64 pID_OBJECT)
        {
            Int32 iOK = 0;
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            // Takes the same inputs with the same SQL types as WRITE_PARAM_BIN; only the procedure
            // name and the error prefix differ.
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_Metod", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;
            myCommand.Parameters.Add(new SqlParameter("@parTYPE_VALUE", SqlDbType.VarChar, 100));
            myCommand.Parameters["@parTYPE_VALUE"].Value = pTYPE_VALUE;
            myCommand.Parameters.Add(new SqlParameter("@parVARVALUE", SqlDbType.Image, Int32.MaxValue));
            myCommand.Parameters["@parVARVALUE"].Value = pBlob;
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;
            // выходные
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int,0,ParameterDirection.Output,false,0,0,"ERROR_COD",DataRowVersion.Default,null));
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException myException)
            {
                throw new ApplicationException("WRITE_PARAM_METHOD error. " + myException.Message);
            }
            finally
            {
                myConnection.Close();
            }
            iOK = (Int32)myCommand.Parameters["@parERROR_COD"].Value;
            return iOK;
        }
        // запись :List
        public static int WRITE_PARAM_LIST(string rConnectionString,
        UInt64 pID_PARAM, DateTime pDATE_CREATE, String pTYPE_VALUE, MemoryStream pList, UInt64 pID_OBJECT)
        {
            Int32 iOK = 0;
            SqlConnection myConnection = new SqlConnection(rConnectionString);
            // Unlike the blob writers, this one takes a MemoryStream and sends its underlying
            // buffer.
            SqlCommand myCommand = new SqlCommand("valtavanSP_WriteParam_List", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_CREATE"].Value = pDATE_CREATE;
            // TYPE_VALUE is limited to 50 characters here, against 100 in the blob writers.
            myCommand.Parameters.Add(new SqlParameter("@parTYPE_VALUE", SqlDbType.VarChar, 50));
            myCommand.Parameters["@parTYPE_VALUE"].Value = pTYPE_VALUE;
            // VarBinary with size -1 is varbinary(max), so the byte length is not capped by the
            // declared size.
            myCommand.Parameters.Add(new SqlParameter("@parVARVALUE", SqlDbType.VarBinary, -1));
            // GetBuffer needs a stream whose buffer is exposed, such as one made with the
            // parameterless MemoryStream constructor; otherwise it throws
            // UnauthorizedAccessException, and a null pList throws NullReferenceException before
            // any connection opens.
            myCommand.Parameters["@parVARVALUE"].Value = pList.GetBuffer();
            myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;
            // выходные
            myCommand.Parameters.Add(new SqlParameter("@parERROR_COD", SqlDbType.Int,0,ParameterDirection.Output,false,0,0,"ERROR_COD",DataRowVersion.Default,null));
            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }
            catch (SqlException myException)
            {
                throw new ApplicationException("WRITE_PARAM_LIST error. " + myException.Message);
            }
            finally
            {
                myConnection.Close();
            }
            iOK = (Int32)myCommand.Parameters["@parERROR_COD"].Value;
            return iOK;
        }
        /// <summary>
        /// таблица HBstring
        /// </summary>
        /// <param name="rConnectionString"></param>
        /// <param name="pID_PARAM"></param>
        /// <param name="pDATE_CREATE"></param>
        /// <param name="pID_OBJECT"></param>
        /// <param name="ListHB"></param>
        /// <returns></returns>
        public static int WRITE_PARAM_HBSTR(string rConnectionString,
        UInt64 pID_PARAM, DateTime pDATE_CREATE, UInt64 pID_OBJECT,
        List<Cl_RowHB> ListHB)
        {
            // Nothing below assigns it, so the method returns 0 whenever it returns normally.
            Int32 iOK = 0;
            // These starting values are replaced before each use; with an empty list they are
            // never used.
            string pVALUE_1 = "0";
            string pVALUE_2 = "0";
            //перед записью попробовать удалить
            Cl_CommonFunction.Delete_PARAM_HBSTR(rConnectionString, pID_PARAM);
            //запись
            foreach (Cl_RowHB RowHB in ListHB)
            {
                pVALUE_1 = RowHB.propVALUE_1;
                pVALUE_2 = RowHB.propVALUE_2;
                // The two values pass on as strings without any check or conversion, unlike in the
                // HBINT and HT writers.
                Cl_CommonFunction.WRITE_ROW_PARAM_HBSTR(rConnectionString, pID_PARAM, pDATE_CREATE, pVALUE_1, pVALUE_2, pID_OBJECT);
            }

            return iOK;
        }
        /// <summary>
        /// таблица HBint
        /// </summary>
        /// <param name="rConnectionString"></param>
        /// <param name="pID_PARAM"></param>
        /// <param name="pDATE_CREATE"></param>
        /// <param name="pID_OBJECT"></param>
        /// <param name="ListHB"></param>
        /// <returns></returns>
        public static int WRITE_PARAM_HBINT(string rConnectionString,
        UInt64 pID_PARAM, DateTime pDATE_CREATE, UInt64 pID_OBJECT,
        List<Cl_RowHB> ListHB)
        {
            Int32 iOK = 0;
            // Out targets for TryParse; their values are replaced on every parse.
            UInt64 v1 = 0;
            UInt64 v2 = 0;
            //перед записью попробовать удалить
            Cl_CommonFunction.Delete_PARAM_HBINT(rConnectionString, pID_PARAM);
            //запись
            string s1;
            string s2;
            foreach (Cl_RowHB RowHB in ListHB)
            {
                s1 = RowHB.propVALUE_1;
                s2 = RowHB.propVALUE_2;
                // An entry is written only if both strings parse as UInt64: "12" and "7" write
                // (12, 7), while "-7", "abc" or null in either place skips the entry with no error
                // and no count. Because of &&, the second string is not parsed when the first
                // fails.
                if (UInt64.TryParse(s1, out v1) && UInt64.TryParse(s2, out v2))
                {
                    iOK = 0;
                    // The parsed numbers go to the row writer with the shared date and object id;
                    // the delete above has already run for pID_PARAM.
                    Cl_CommonFunction.WRITE_ROW_PARAM_HBINT(rConnectionString, pID_PARAM, pDATE_CREATE, v1, v2, pID_OBJECT);
                }
            }

            return iOK;
        }
        /// <summary>
        /// таблица Ht
        /// </summary>
        /// <param name="rConnectionString"></param>
        /// <param name="pID_PARAM"></param>
        /// <param name="pDATE_CREATE"></param>
        /// <param name="pID_OBJECT"></param>
        /// <param name="ListHB"></param>
        /// <returns></returns>
        public static int WRITE_PARAM_HT(string rConnectionString,
        UInt64 pID_PARAM, DateTime pDATE_CREATE, UInt64 pID_OBJECT,
        List<Cl_RowHB> ListHB)
        {
            Int32 iOK = 0;
            UInt64 v1 = 0;
            // This text is never written: v2 is reassigned from the entry before every write.
            string v2 = "Нет значения";
            //перед записью попробовать удалить
            Cl_CommonFunction.Delete_PARAM_HT(rConnectionString, pID_PARAM);
            //запись
            string s1;
            foreach (Cl_RowHB RowHB in ListHB)
            {
                s1 = RowHB.propVALUE_1;
                // Only the first value must parse as UInt64; "5" writes a row while "five" skips
                // the entry silently. The second value passes on as stored, with no check.
                if (UInt64.TryParse(s1, out v1) == true)
                {
                    v2 = RowHB.propVALUE_2;
                   
                    Cl_CommonFunction.WRITE_ROW_PARAM_HT(rConnectionString, pID_PARAM, pDATE_CREATE, v1, v2, pID_OBJECT);
                }
            }

            // Nothing in the method changes iOK, so 0 is returned whether any rows were written or
            // not.
            return iOK;
        }
    }
}

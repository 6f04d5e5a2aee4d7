/*
 * Runs SQL Server stored procedures for a store of objects and typed parameters. The procedures
 * delete, copy and look up parameters, read string values listed in an object's XML, fill and
 * clear the HB lists, check admin logins, manage login rows and save plan text. Each method builds
 * its own SqlConnection and a StoredProcedure command, binds typed parameters, runs it and closes
 * the connection in finally, so nothing is shared between calls except the connection string kept
 * by Cl_RollClass and ClWritePlan. Copy_ParamObject chains Get_Parent_Param, GetTypeBinParam or
 * GetTypeMethodParam and the Cl_READ_PARAM and Cl_WRITE_PARAM calls into one copy. Most methods
 * wrap a SqlException in an ApplicationException, but Get_Parent_Param, Copy_ParamObject and the
 * two Get_Type methods report failure through their return value instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml.Linq;

namespace MelvaLix
{
    /// <summary>
    /// Static helpers. Each one opens and closes its own connection, so calls can be made in any
    /// order and from separate threads without sharing a connection.
    /// </summary>
    public class ExchangeBD
    {
 
 
 
 /// <summary>
 /// Deletes one parameter through valtavanSP_Del_Param, passing the data type code and the
 /// parameter id. It returns nothing, so success is shown only by the absence of an exception.
 /// </summary>
 public static void DeleteParam(string pConnectionString,
                                int pTYPE_DATA,
                                ulong pID_PARAM)
        {
            SqlConnection pSQLConnection = new SqlConnection(pConnectionString);
            SqlCommand pSQLCommand =
                new SqlCommand("valtavanSP_Del_Param", pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;

            // Both values are bound as 4-byte Int parameters, even though the id arrives as a
            // ulong.
            pSQLCommand.Parameters.Add(
                new SqlParameter("@parTYPE_DATA", SqlDbType.Int, 4));
            pSQLCommand.Parameters["@parTYPE_DATA"].Value = pTYPE_DATA;
            pSQLCommand.Parameters.Add(
                new SqlParameter("@parID_PARAM", SqlDbType.Int, 4));
            pSQLCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;

            try
            {
                pSQLConnection.Open();
                pSQLCommand.ExecuteNonQuery();
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // Only SqlException is wrapped, and its message is appended directly after the
                // period with no space. Any other exception from Open or Execute propagates
                // unchanged.
                throw new System.ApplicationException("DeleteParam error." + ex.Message);
            }
            finally
            {
                // Runs on both success and failure, so the connection never stays open after the
                // call.
                pSQLConnection.Close();
            }
        }


 

/// <summary>
/// Fetches an id from valtavanSP_Get_ID_CLASS, which takes no parameters. Column 0 of the returned
/// row is read as a bigint and cast to ulong. If no row comes back the result is 0.
/// </summary>
public static ulong GetIdentifier(string rConnectionString)
        {
            ulong ID_CLASS = 0;

            SqlConnection pSQLConnection = new SqlConnection(rConnectionString);
            SqlCommand pSQLCommand =
                new SqlCommand("valtavanSP_Get_ID_CLASS", pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;

            try
            {
                pSQLConnection.Open();
                SqlDataReader rd =
                    pSQLCommand.ExecuteReader(CommandBehavior.SingleRow);
                // SingleRow asks for one row. The loop keeps the value of the last row read, and
                // ID_CLASS stays 0 if the reader is empty.
                while (rd.Read())
                {
                    // GetInt64 requires a non-null bigint column. A negative value would wrap
                    // around when cast to ulong, for example -1 becomes 18446744073709551615.
                    ID_CLASS = (ulong)rd.GetInt64(0);
                }
                // The reader is closed before the return. The finally block then closes the
                // connection after the return value has already been computed.
                rd.Close();
                return ID_CLASS;
            }
            catch (SqlException ex1)
            {
                throw new System.ApplicationException("Ошибка GetIdentifier > " + ex1.Message);
            }
            finally
            {
                pSQLConnection.Close();
            }
        }
        
        
      public static string Get_USER_STATUS(string rConnectionString,
                                            int ID_STATUS)
        {
            string USER_STATUS = " ";
            SqlConnection pSQLConnection =
                new SqlConnection(rConnectionString);
            SqlCommand pSQLCommand =
                new SqlCommand("valtavanSP_Get_UserStatus", pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;
            pSQLCommand.Parameters.Add(
                new SqlParameter("@parID_USER_STATUS", SqlDbType.Int, 4));
            pSQLCommand.Parameters["@parID_USER_STATUS"].Value = ID_STATUS;
            // The output parameter is VarChar(50), so the procedure can return at most 50
            // characters. The source column name given here only matters for DataAdapter use.
            pSQLCommand.Parameters.Add(
                new SqlParameter("@parUSER_STATUS",
                                  SqlDbType.VarChar, 50,
                                  ParameterDirection.Output, false,
                                  0, 0, "USER_STATUS",
                                  DataRowVersion.Default, null));
            try
            {
                pSQLConnection.Open();
                pSQLCommand.ExecuteNonQuery();
            }
            catch (SqlException SQLex)
            {
                throw new System.ApplicationException("ViborUSER_STATUS error. " +
                    SQLex.Message);
            }
            finally
            {
                pSQLConnection.Close();
            }
            // Output parameter values are filled once ExecuteNonQuery completes, so reading them
            // after Close works. If the procedure leaves the output as DBNull, this cast to string
            // throws InvalidCastException.
            USER_STATUS = (string)
                pSQLCommand.Parameters["@parUSER_STATUS"].Value;    //Выходной результат операции
            return USER_STATUS;
        }        


 /// <summary>
 /// Returns the parent id of a parameter, choosing the stored procedure by the type name. No
 /// exception reaches the caller once the try block is entered; a failure there is encoded in the
 /// returned value.
 /// </summary>
 public static ulong Get_Parent_Param(string rConnectionString,
                                             ulong pID_PARAM, string pTypeParam)
        {
            ulong ID_PARENT = 0;
            ulong ID_PARENT_PARAM = 0;
            int flag = 0;
            string procedurename="";

            // The type names must match exactly and in lower case. Any other value leaves
            // procedurename empty, and the command then fails inside the try block.
            switch (pTypeParam)
            {
                case "int": procedurename = "valtavanSP_GET_PARENT_INT"; break;
               
                case "float": procedurename = "valtavanSP_GET_PARENT_FLOAT"; break;
                case "string": procedurename = "valtavanSP_GET_PARENT_STRING"; break;
                case "datetime": procedurename = "valtavanSP_GET_PARENT_DATETIME"; break;
                case "bit": procedurename = "valtavanSP_GET_PARENT_BIT"; break;
                case "text": procedurename = "valtavanSP_GET_PARENT_TEXT"; break;
                case "bin": procedurename = "valtavanSP_GET_PARENT_BIN"; break;
                case "method": procedurename = "valtavanSP_GET_PARENT_METHOD"; break;
            }

            // flag records how far the method got. It is set to 1 here and to 2 as the first step
            // of the try block.
            flag = 1;
            SqlConnection pSQLConnection = new SqlConnection(rConnectionString);
            SqlCommand pSQLCommand = new SqlCommand(procedurename, pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;

            // The id is sent as BigInt, so any ulong above long.MaxValue cannot be represented.
            pSQLCommand.Parameters.Add(new SqlParameter("@parID_PARAM",
                                          SqlDbType.BigInt, 8));
            pSQLCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;

            try
            {
                // This is set before Open, so every exception caught below sees flag = 2.
                flag = 2;
                pSQLConnection.Open();
                SqlDataReader rd =
                    pSQLCommand.ExecuteReader(CommandBehavior.SingleRow);
                while (rd.Read())
                {
                    // The parent id is taken from column 0 of the single row. It stays 0 when the
                    // procedure returns no row.
                    ID_PARENT_PARAM = (ulong)rd.GetInt64(0);
                }
                rd.Close();
            }
            catch (Exception)
            {
                // Any exception type turns 2 into -2. The error itself is discarded.
                flag = flag * (-1);
            }
            finally
            {
                pSQLConnection.Close();
            }
            // A negative flag is cast to ulong in the default unchecked context. For example, -2
            // becomes 18446744073709551614, which callers must tell apart from a real parent id.
            if (flag < 0)
            {
                ID_PARENT = (ulong)flag;
            }
            else
            {
                ID_PARENT = ID_PARENT_PARAM;
            }
            return ID_PARENT;
        }


        

/// <summary>
/// Maps an object id to its class object id. Both are VarChar(10) strings, and the result comes
/// back through an output parameter.
/// </summary>
public static string Get_IDCLASS_OBJECT_BY_ID(string rConnectionString,
                                                      string ID_Object)
        {
            string _ID_CLASS_OBJECT = " ";
            SqlConnection pSQLConnection =
                new SqlConnection(rConnectionString);
            SqlCommand pSQLCommand =
                new SqlCommand("valtavanSP_Get_ID_CLASS_OBJECT_BY_ID", pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;
            pSQLCommand.Parameters.Add(
                new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
            // Values longer than the declared size of 10 are truncated to that size by SqlClient
            // when the command is sent.
            pSQLCommand.Parameters["@parID_OBJECT"].Value = ID_Object;    //Обязательный входной параметр    			
            pSQLCommand.Parameters.Add(
                new SqlParameter("@parID_CLASS_OBJECT",
                                  SqlDbType.VarChar, 10,
                                  ParameterDirection.Output, false,
                                  0, 0, "ID_CLASS_OBJECT",
                                  DataRowVersion.Default, null));
            try
            {
                pSQLConnection.Open();
                pSQLCommand.ExecuteNonQuery();
            }
            catch (SqlException SQLex)
            {
                throw new System.ApplicationException("ViborNomerStage error. " +
                    SQLex.Message);
            }
            finally
            {
                pSQLConnection.Close();
            }
            // Like the status lookup, this cast throws InvalidCastException if the procedure
            // leaves the output as DBNull.
            _ID_CLASS_OBJECT = (string)
                pSQLCommand.Parameters["@parID_CLASS_OBJECT"].Value;    //Выходной результат операции
            return _ID_CLASS_OBJECT;
        }        


 /// <summary>
 /// Loads an object's XML description with valtavanSP_Get_SYSTEM_OBJECT_BY_ID. It then finds the
 /// paramOb elements whose NameCl attribute equals the literal below, reads each one's string value
 /// through Cl_READ_PARAM, and returns the last value read.
 /// </summary>
 public static string Get_LIST_FP_WORK(
            string rConnectionString, string ID_WORK
            )
        {
            XElement paramCl=null;
            string attr_id_str = "";
            ulong attr_id_ulong = 0;
            string s = "";

            SqlConnection cn = new SqlConnection(rConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", cn);
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.Parameters.Add(
                new System.Data.SqlClient.SqlParameter("@parID_OBJECT",
                System.Data.SqlDbType.VarChar, 10));
            cmd.Parameters["@parID_OBJECT"].Value = ID_WORK;

            try
            {

                // Only the connection is disposed in finally. The reader is closed on the normal
                // path, and a failure here propagates without being wrapped.
                cn.Open();
                SqlDataReader rd = cmd.ExecuteReader(CommandBehavior.SingleRow);
                while (rd.Read())
                {
                    // Column 0 must be an xml column. GetSqlXml exposes it as a reader, which
                    // XElement.Load turns into a tree.
                    SqlXml sql = rd.GetSqlXml(0);
                    XmlReader xr = sql.CreateReader();
                    // A row is required. Without one, paramCl stays null and the query below
                    // throws when it calls Descendants.
                    paramCl = XElement.Load(xr);
                }
                rd.Close();
            }
            finally
            {
                ((IDisposable)cn).Dispose();
            }

            // A single Cl_READ_PARAM instance is reused for every match. Each ViborParamString
            // call replaces the value in propVARVALUE_STRING.
            Cl_READ_PARAM

                cr = new Cl_READ_PARAM();
            // Descendants searches every depth below the root. An element with no NameCl attribute
            // casts to null and never matches.
            var x = from el in paramCl.Descendants("paramOb")
                    where (string)el.Attribute("NameCl") == "Список ФП"
                    select el;

            // Each match overwrites s, so with two matching elements the second one's value is
            // returned. With none, the result is the empty string.
            foreach (XElement item in x)
            {
                // Every matching element must carry an id attribute holding a decimal number. A
                // missing attribute throws NullReferenceException, and non-digits make
                // Convert.ToUInt64 throw FormatException.
                attr_id_str = item.Attribute("id").Value;
                attr_id_ulong = Convert.ToUInt64(attr_id_str);

                cr.ViborParamString(rConnectionString, attr_id_ulong);
                s = cr.propVARVALUE_STRING;
            }
            return s;
        }


    
/// <summary>
/// Same flow as Get_LIST_FP_WORK on the same procedure. The only difference is that it selects
/// paramOb elements by a different NameCl literal and returns the last string value found.
/// </summary>
public static string Get_INFORMATION_WORK(
            string rConnectionString, string ID_WORK
            )
        {
            XElement paramCl = null;
            string attr_id_str = "";
            ulong attr_id_ulong = 0;
            string s = "";

            SqlConnection cn = new SqlConnection(rConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", cn);
            cmd.CommandType = System.Data.CommandType.StoredProcedure;
            cmd.Parameters.Add(
                new System.Data.SqlClient.SqlParameter("@parID_OBJECT",
                System.Data.SqlDbType.VarChar, 10));
            cmd.Parameters["@parID_OBJECT"].Value = ID_WORK;

            try
            {

                cn.Open();
                SqlDataReader rd = cmd.ExecuteReader(CommandBehavior.SingleRow);
                while (rd.Read())
                {
                    SqlXml sql = rd.GetSqlXml(0);
                    XmlReader xr = sql.CreateReader();
                    paramCl = XElement.Load(xr);
                }
                rd.Close();
            }
            finally
            {
                ((IDisposable)cn).Dispose();
            }

            Cl_READ_PARAM

                cr = new Cl_READ_PARAM();
            // Only the NameCl literal differs from the list lookup above. The matching rule and
            // the last-match-wins result are the same.
            var x = from el in paramCl.Descendants("paramOb")
                    where (string)el.Attribute("NameCl") == "Сведения"
                    select el;

            foreach (XElement item in x)
            {
                attr_id_str = item.Attribute("id").Value;
                attr_id_ulong = Convert.ToUInt64(attr_id_str);

                cr.ViborParamString(rConnectionString, attr_id_ulong);
                s = cr.propVARVALUE_STRING;
            }
            return s;
        }
 
 /// <summary>
 /// Writes one object id and name through one of two procedures. KindObject 1 selects the inf
 /// variant and 2 selects the other.
 /// </summary>
 public static void WRITE_OBJECT_TO_HB(string rConnectionString,
                                                        long pID_OBJECT, 
                                                        string NAME_OBJECT, 
                                                        int KindObject
                                                        )
     {
     string procedurename="";
     
       // Values other than 1 and 2 leave procedurename empty. The resulting
       // InvalidOperationException is not a SqlException, so it passes through unwrapped.
       if (KindObject == 1)
             {
               procedurename = "valtavanSP_WRITE_OBJECTinf_TO_HB";
            }

        if (KindObject == 2)
             {
               procedurename = "valtavanSP_WRITE_OBJECT_TO_HB";
            }

      SqlConnection pSQLConnection =
                new SqlConnection(rConnectionString);
            SqlCommand pSQLCommand =
                new SqlCommand(procedurename, pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;
            // The id is sent as BigInt and the name as VarChar(500). A longer name is truncated by
            // SqlClient.
            pSQLCommand.Parameters.Add(
                new SqlParameter("@parID_OBJECT", SqlDbType.BigInt,8));
            pSQLCommand.Parameters["@parID_OBJECT"].Value = pID_OBJECT;    //Обязательный входной параметр    			

            pSQLCommand.Parameters.Add(
                new SqlParameter("@parNAME_OBJECT", SqlDbType.VarChar, 500));
            pSQLCommand.Parameters["@parNAME_OBJECT"].Value = NAME_OBJECT;    //Обязательный входной параметр    			


            try
            {
                pSQLConnection.Open();
                pSQLCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException(
                    "WRITE_OBJECT_TO_HB error. " + ex.Message);
            }
            finally
            {
                pSQLConnection.Close();
            }
        }


/// <summary>
/// Clears one of the two lists filled by WRITE_OBJECT_TO_HB, using the same KindObject codes: 1 for
/// the inform list and 2 for the system one.
/// </summary>
public static void CLEAR_HAND_BOOK(string rConnectionString, int KindObject)
     {
     string procedurename="";
     
       if (KindObject == 1)
             {
               procedurename = "valtavanSP_CLEAR_hbINFORM_OBJECT";
            }

        if (KindObject == 2)
             {
               procedurename = "valtavanSP_CLEAR_hbSYSTEM_OBJECT";
            }

      SqlConnection pSQLConnection =
                new SqlConnection(rConnectionString);
            SqlCommand pSQLCommand =
                new SqlCommand(procedurename, pSQLConnection);
            // The clearing procedures take no parameters. The KindObject choice is the only input.
            pSQLCommand.CommandType = CommandType.StoredProcedure;


            try
            {
                pSQLConnection.Open();
                pSQLCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException(
                    "CLEAR_hb_OBJECT error. " + ex.Message);
            }
            finally
            {
                pSQLConnection.Close();
            }
        }


        /// <summary>
        /// Checks an admin login by asking valtavanSPLoginAdmin how many users match the login and
        /// password. Any count above zero counts as success.
        /// </summary>
        public static bool AuthAdmin(string connectionString,
           string userlogin, string pswd)
        {
            int iCount = 0;
            SqlConnection pSQLConnection =
                new SqlConnection(connectionString);
            SqlCommand pSQLCommand =
                new SqlCommand(
                    "valtavanSPLoginAdmin", pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;

            pSQLCommand.Parameters.Add(
                new SqlParameter("@parLOGIN", SqlDbType.VarChar, 100));
            pSQLCommand.Parameters["@parLOGIN"].Value = userlogin;

            pSQLCommand.Parameters.Add(
                new SqlParameter("@parPSWD", 
                    SqlDbType.VarChar, 100));
            pSQLCommand.Parameters["@parPSWD"].Value = pswd;

            // An Int output parameter has a fixed size, so the size argument of 0 is ignored. The
            // source column name only matters for adapters.
            pSQLCommand.Parameters.Add(
                new SqlParameter("@parCountUser", 
                                  SqlDbType.Int, 0,
                                  ParameterDirection.Output, false,
                                  0, 0, "CountUser",
                                  DataRowVersion.Default, null));

            try
            {
                pSQLConnection.Open();
                pSQLCommand.ExecuteNonQuery();
            }
            catch (SqlException SQLex)
            {
                throw new System.ApplicationException("AuthAdmin error. " +
                    SQLex.Message);
            }
            finally
            {
                pSQLConnection.Close();
            }
            // The procedure must set the output. If it is left as DBNull, this unboxing cast
            // throws InvalidCastException instead of returning false.
            iCount = (int)
                pSQLCommand.Parameters["@parCountUser"].Value;    //Выходной результат операции
            return (iCount > 0);
        }        


  /// <summary>
  /// Copies one parameter value of type pTypeOb from the source parameter to the destination
  /// parameter. The copy is stamped with the current time and linked to the destination's parent.
  /// It returns 0 on success or for an unrecognised type name, and otherwise returns a code showing
  /// which step failed.
  /// </summary>
  public static int Copy_ParamObject(string rConnectionString,
                                            string pTypeOb,
                                            ulong pIdObSource,
                                            ulong pIdObDestination)
        {
            // flag is the result code. flag1 holds the writer's return value, and flag3 is the
            // code returned if an exception interrupts the current step.
            int flag = 0;int flag1=0;
            int flag2 = 0;
            int flag3 = 0;
            double flag5 = 0.0;
            string flag6 = "";
            DateTime flag7 ;
            bool flag10 = false;
            string flag8 = pTypeOb;
            ulong ID_PARENT = 0;
           
            try
            {
                // 200 is returned if something throws before the switch, for example in
                // Get_Parent_Param when the connection string is rejected outside its try block.
                flag3 = 200;
                // One timestamp is taken before any work, so every writer call in this copy
                // receives the same value.
                DateTime DateTimeSet = DateTime.Now;
                
                // The parent is looked up from the destination, not the source. Get_Parent_Param's
                // failure value of 18446744073709551614 is passed on to the writer unchanged.
                ID_PARENT = Get_Parent_Param(
                    rConnectionString, pIdObDestination, flag8);
                
                Cl_READ_PARAM cr = new Cl_READ_PARAM();

                switch (flag8)
                {


                    // Each case follows the same pattern: set the exception code, read the source,
                    // write the destination, and map a nonzero writer result to the next code. For
                    // int, a read that throws returns 204, and a writer returning any nonzero
                    // value returns 205.
                    case "int":
                        flag3 = 204;
                        cr.ViborParamInt(rConnectionString, pIdObSource);
                        flag2 = cr.propVARVALUE_INT;
                        flag1 = Cl_WRITE_PARAM.WRITE_PARAM_INT(
                           rConnectionString, pIdObDestination,
                           DateTimeSet, flag2, ID_PARENT
                           );
                        if (flag1 != 0)
                        {
                            flag = 205;
                        }
                        break;
                    case "float":
                        flag3 = 206;
                        cr.ViborParamFloat(rConnectionString, pIdObSource);
                        flag5 = cr.propVARVALUE_FLOAT;
                        flag1 = Cl_WRITE_PARAM.WRITE_PARAM_FLOAT(
                           rConnectionString, pIdObDestination,
                           DateTimeSet, flag5, ID_PARENT
                           );
                        if (flag1 != 0)
                        {
                            flag = 207;
                        }
                        break;

                    // A string copy uses codes 208 and 209. The value read is whatever
                    // ViborParamString leaves in propVARVALUE_STRING.
                    case "string":
                        flag3 = 208;
                        cr.ViborParamString(rConnectionString, pIdObSource);
                        flag6 = cr.propVARVALUE_STRING;
                        flag1 = Cl_WRITE_PARAM.WRITE_PARAM_STRING(
                           rConnectionString, pIdObDestination,
                           DateTimeSet, flag6, ID_PARENT
                           );
                        if (flag1 != 0)
                        {
                            flag = 209;
                        }
                        break;

                    case "datetime":
                        flag3 = 210;
                        cr.ViborParamDateTime(rConnectionString, pIdObSource);
                        flag7 = cr.propVARVALUE_DATETIME;
                        flag1 = Cl_WRITE_PARAM.WRITE_PARAM_DATETIME(
                           rConnectionString, pIdObDestination,
                           DateTimeSet, flag7, ID_PARENT
                           );
                        if (flag1 != 0)
                        {
                            flag = 211;
                        }
                        break;

                    // A bit copy uses codes 212 and 213.
                    case "bit":
                        flag3 = 212;
                        cr.ViborParamBit(rConnectionString, pIdObSource);
                        flag10 = cr.propVARVALUE_BIT;
                        flag1 = Cl_WRITE_PARAM.WRITE_PARAM_BIT(
                           rConnectionString, pIdObDestination,
                           DateTimeSet, flag10, ID_PARENT
                           );
                        if (flag1 != 0)
                        {
                            flag = 213;
                        }
                        break;


                    // text, bin and method use their own codes, 154 to 159, following the same
                    // pattern as the typed cases above.
                    case "text":
                        flag3 = 154;
                        cr.ViborParamText(rConnectionString, pIdObSource);
                        String pText = cr.propVARVALUE_TEXT;
                        flag1 = Cl_WRITE_PARAM.WRITE_PARAM_TEXT(
                           rConnectionString, pIdObDestination,
                           DateTimeSet, pText, ID_PARENT);
                        if (flag1 != 0)
                        {
                            flag = 155;
                        }
                        break;

                    case "bin":
                        flag3 = 156;

                        // For bin, the type string and the bytes are read separately. If
                        // GetTypeBinParam hits a SqlException it returns "1", and that string is
                        // written as the type without raising an exception here.
                        String TypeString = GetTypeBinParam(rConnectionString, pIdObSource);
                        byte[] ByteArry = Cl_READ_PARAM.ViborParamBin(rConnectionString, pIdObSource);

                        flag1 = Cl_WRITE_PARAM.WRITE_PARAM_BIN(
                           rConnectionString, pIdObDestination,
                           DateTimeSet, TypeString, ByteArry, ID_PARENT);
                        if (flag1 != 0)
                        {
                            flag = 157;
                        }
                        break;


                    case "method":
                        flag3 = 158;

                        // The method case mirrors bin, using the method type lookup and the static
                        // method body reader. Its codes are 158 and 159.
                        String TypeStringMethod = GetTypeMethodParam(rConnectionString, pIdObSource);
                        byte[] ByteArryMethod = Cl_READ_PARAM.ViborParamBodyMethod(rConnectionString, pIdObSource);

                        flag1 = Cl_WRITE_PARAM.WRITE_PARAM_METHOD(
                           rConnectionString, pIdObDestination,
                           DateTimeSet, TypeStringMethod, ByteArryMethod, ID_PARENT);
                        if (flag1 != 0)
                        {
                            flag = 159;
                        }
                        break;
                }


            }

            catch (System.Exception)
            {
                flag = flag3;
            }
            return flag;
        }


   /// <summary>
   /// Reads the type string of a method parameter from column 0 of
   /// valtavanSP_ReadParam_Method_Type_Parent. It returns "" when no row comes back and "1" on a
   /// SqlException.
   /// </summary>
   public static string GetTypeMethodParam(string rConnectionString,
                                                     ulong pID_PARAM)
        {
            string st = "";
            string t = "";
            int flag = 0;
            SqlConnection pSQLConnection =
                new SqlConnection(rConnectionString);
            SqlCommand pSQLCommand =
                new SqlCommand(
                    "valtavanSP_ReadParam_Method_Type_Parent", pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;

            pSQLCommand.Parameters.Add(
                new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            pSQLCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;

            try
            {
                // flag is 1 from the start of the try block, so the error result is always the
                // text "1".
                flag = 1;
                pSQLConnection.Open();
                SqlDataReader rd =
            pSQLCommand.ExecuteReader(CommandBehavior.SingleRow);
                while (rd.Read())
                {
                    // Column 0 must be a non-null string. Column 1 must be a non-null bigint,
                    // because GetInt64 throws otherwise even though the value is not returned.
                    st = rd.GetString(0);
                    ulong t1 = (ulong)rd.GetInt64(1);
                }
                rd.Close();
                t = st;
            }
            catch (SqlException)
            {
                // The error is returned as text, so a caller cannot tell "1" from a stored type
                // string with the same value. Exceptions that are not SqlException propagate.
                t = Convert.ToString(flag);
            }
            finally
            {
                pSQLConnection.Close();
            }
            return t;
        }


 /// <summary>
 /// Same as GetTypeMethodParam for bin parameters, using valtavanSP_ReadParam_Bin_Type_Parent. It
 /// returns "" for no row and "1" on a SqlException.
 /// </summary>
 public static string GetTypeBinParam(string rConnectionString,
                                                     ulong pID_PARAM)
        {
            string st = "";
            string t = "";
            int flag = 0;
            SqlConnection pSQLConnection =
                new SqlConnection(rConnectionString);
            SqlCommand pSQLCommand =
                new SqlCommand(
                    "valtavanSP_ReadParam_Bin_Type_Parent", pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;

            pSQLCommand.Parameters.Add(
                new SqlParameter("@parID_PARAM", SqlDbType.BigInt, 8));
            pSQLCommand.Parameters["@parID_PARAM"].Value = pID_PARAM;

            try
            {
                flag = 1;
                pSQLConnection.Open();
                SqlDataReader rd =
            pSQLCommand.ExecuteReader(CommandBehavior.SingleRow);
                while (rd.Read())
                {
                    st = rd.GetString(0);
                    ulong t1 = (ulong)rd.GetInt64(1);
                }
                rd.Close();
                t = st;
            }
            catch (SqlException)
            {
                t = Convert.ToString(flag);
            }
            finally
            {
                pSQLConnection.Close();
            }
            return t;
        }



        
    }

/// <summary>
/// Reads the list of root classes with the connection string fixed at construction. The instance
/// holds no other state, so it can be reused for repeated reads.
/// </summary>
public class Cl_RollClass
    {
        string connectionString;

        public Cl_RollClass(String ConnectionString)
        {
            connectionString = ConnectionString;
        }
        /// <summary>
        /// Builds a fresh list from valtavanSP_Read_Root_Class, one entry per row with name and id.
        /// An empty result gives an empty list, not null.
        /// </summary>
        public List<Cl_RowRollClass> ReadRollClass()
        {
            int iCount = 0;
            try
            {
                // iCount is set to 1 before anything can throw, so every wrapped error message
                // reads "ReadRollClass: 1 error.>>" followed by the SQL message.
                iCount = 1;
                List<Cl_RowRollClass> L_RolClass = new List<Cl_RowRollClass>();
                SqlConnection pSQLConnection =
             new SqlConnection(connectionString);
                SqlCommand pSQLCommand =
                    new SqlCommand("valtavanSP_Read_Root_Class", pSQLConnection);
                pSQLCommand.CommandType = CommandType.StoredProcedure;

                try
                {
                    pSQLConnection.Open();
                    SqlDataReader rd =
                    pSQLCommand.ExecuteReader();
                    while (rd.Read())
                    {
                        Cl_RowRollClass R_RolClass = new Cl_RowRollClass();
                        // Column 0 must be a non-null string and column 1 a non-null bigint. A
                        // negative id wraps around when cast to ulong.
                        R_RolClass.propNameObj = rd.GetString(0);
                        R_RolClass.propIdObj = (ulong)rd.GetInt64(1);
                        L_RolClass.Add(R_RolClass);
                    }
                    rd.Close();
                }
                finally
                {
                    // The inner finally closes the connection before the outer catch wraps any
                    // SqlException, so the connection is closed by the time the caller sees the
                    // error.
                    pSQLConnection.Close();
                }
                return L_RolClass;
            }
            catch (SqlException SQLex)
            {
            String  str = Convert.ToString(iCount);
            throw new System.ApplicationException("ReadRollClass: "+str+" error.>>" + SQLex.Message);
            }
        }


/// <summary>
/// Static variant for a combo box. It puts a fixed first entry with id 0 ahead of the rows from the
/// same procedure, so the list is never empty even when the table is.
/// </summary>
public static List<Cl_RowRollClass> ReadRollClassForCombobox(string pConnectionString)
        {
            int iCount = 0;
            try
            {
                iCount = 1;
                List<Cl_RowRollClass> L_RolClass = new List<Cl_RowRollClass>();

                // Id 0 marks the all-classes choice. Callers can rely on index 0 being this entry,
                // because database rows are appended after it.
                Cl_RowRollClass R_RolClass_0 = new Cl_RowRollClass();
                R_RolClass_0.propNameObj = "Все классы";
                R_RolClass_0.propIdObj = 0;
                L_RolClass.Add(R_RolClass_0);

                SqlConnection pSQLConnection =
                        new SqlConnection(pConnectionString);
                SqlCommand pSQLCommand =
                        new SqlCommand("valtavanSP_Read_Root_Class", pSQLConnection);
                pSQLCommand.CommandType = CommandType.StoredProcedure;

                try
                {
                    pSQLConnection.Open();
                    SqlDataReader rd =
                            pSQLCommand.ExecuteReader();
                    while (rd.Read())
                    {
                        Cl_RowRollClass R_RolClass = new Cl_RowRollClass();
                        R_RolClass.propNameObj = rd.GetString(0);
                        R_RolClass.propIdObj = (ulong)rd.GetInt64(1);
                        L_RolClass.Add(R_RolClass);
                    }
                    rd.Close();
                }
                finally
                {
                    pSQLConnection.Close();
                }
                return L_RolClass;
            }
            catch (SqlException SQLex)
            {
                String str = Convert.ToString(iCount);
                // Reuses the same message prefix as ReadRollClass, so the text does not show which
                // of the two methods failed.
                throw new System.ApplicationException("ReadRollClass: " + str + " error.>>" + SQLex.Message);
            }
        }
    }


/// <summary>
/// Saves plan text under the connection string given at construction. InsertPlan and UpdatePlan
/// send the same parameters to different procedures.
/// </summary>
public class ClWritePlan
    {
        string connectionString;
        public ClWritePlan(string connectionString)
        {
            this.connectionString = connectionString;
        }

        
      /// <summary>
      /// Inserts plan text through valtavanSP_ADD_PLAN_CLASS. It returns nothing, and any
      /// SqlException is wrapped in an ApplicationException.
      /// </summary>
      public void InsertPlan(string PlanClass)
        {
            SqlConnection pSQLConnection =
                new SqlConnection(connectionString);

            SqlCommand pSQLCommand = new
                SqlCommand("valtavanSP_ADD_PLAN_CLASS", pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;
            pSQLCommand.Parameters.Add(
                new SqlParameter("@parKOD_PLAN_CLASS", SqlDbType.Int, 4));
            // The key sent is always 1, so every insert and update targets the same plan code.
            pSQLCommand.Parameters["@parKOD_PLAN_CLASS"].Value = 1;
            // The text is sent as NVarChar with the size given here rather than a length taken
            // from the string.
            pSQLCommand.Parameters.Add(
                    new SqlParameter("@parPLAN_CLASS", SqlDbType.NVarChar,
                    300000000));       
            pSQLCommand.Parameters["@parPLAN_CLASS"].Value = PlanClass;

            try
            {
                pSQLConnection.Open();
                pSQLCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("InsertPlan error." +
                ex.Message);
            }
            finally
            {
                pSQLConnection.Close();
            }
        }

      /// <summary>
      /// Updates the plan text through valtavanSP_Update_PLAN_CLASS, with the same fixed key 1 and
      /// the same NVarChar binding as InsertPlan.
      /// </summary>
      public void UpdatePlan(string PlanClass)
        {
            SqlConnection pSQLConnection =
                new SqlConnection(connectionString);

            SqlCommand pSQLCommand = new
                SqlCommand("valtavanSP_Update_PLAN_CLASS", pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;
            pSQLCommand.Parameters.Add(
                new SqlParameter("@parKOD_PLAN_CLASS", SqlDbType.Int, 4));
            pSQLCommand.Parameters["@parKOD_PLAN_CLASS"].Value = 1;

            pSQLCommand.Parameters.Add(
                new SqlParameter("@parPLAN_CLASS", SqlDbType.NVarChar,
                300000000));

            pSQLCommand.Parameters["@parPLAN_CLASS"].Value = PlanClass;

            try
            {
                pSQLConnection.Open();
                pSQLCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("UpdatePlan error." +
                ex.Message);
            }
            finally
            {
                pSQLConnection.Close();
            }
        }
    }
    /// <summary>
    /// Holds one row of the root class list: the name from column 0 and the id from column 1. The
    /// properties are plain get and set with no checks.
    /// </summary>
    public class Cl_RowRollClass
    {
        private String NameObj;
        private ulong IdObj;
        public String propNameObj
        {

            get
            {
                return NameObj;
            }
            set
            {
                NameObj = value;
            }
        }

        public ulong propIdObj
        {

            get
            {
                return IdObj;
            }
            set
            {
                IdObj = value;
            }
        }
      
    }

/// <summary>
/// Adds and removes login rows through two stored procedures, each opening and closing its own
/// connection and wrapping a SqlException in an ApplicationException.
/// </summary>
public class Cl_RELATE_LOG_USER
    {

        /// <summary>
        /// Inserts a login row with login, password, user id, status id and a limit date. The login
        /// and password are VarChar(150), the id BigInt, the status Int and the date DateTime.
        /// </summary>
        public static void Insert_LOG_USER(string ConnectionString,
                                       ulong pID_USER,
                                       string pLOG,
                                       string pPASSWORD,
                                       Int32 pID_USER_STATUS,
                                       DateTime pDATE_LIMIT)
        {



            SqlConnection pSQLConnection =
                new SqlConnection(ConnectionString);

            SqlCommand pSQLCommand = new
                SqlCommand("valtavanSP_Insert_LOG_USER", pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;

            pSQLCommand.Parameters.Add(
                new SqlParameter("@parLOG_USER", SqlDbType.VarChar, 150));
            pSQLCommand.Parameters["@parLOG_USER"].Value = pLOG;

            pSQLCommand.Parameters.Add(
                new SqlParameter("@parPASSWORD_USER", SqlDbType.VarChar, 150));
            pSQLCommand.Parameters["@parPASSWORD_USER"].Value = pPASSWORD;

            pSQLCommand.Parameters.Add(
                new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            // The ulong user id goes to a BigInt parameter, so values above long.MaxValue cannot
            // be represented.
            pSQLCommand.Parameters["@parID_USER"].Value = pID_USER;

            pSQLCommand.Parameters.Add(
                    new SqlParameter("@parID_USER_STATUS", SqlDbType.Int, 4));

            pSQLCommand.Parameters["@parID_USER_STATUS"].Value = pID_USER_STATUS;


            // DateTime here is the SQL datetime type, which covers only years 1753 to 9999. A
            // DateTime.MinValue limit would be rejected by the server.
            pSQLCommand.Parameters.Add(
                    new SqlParameter("@parDATE_LIMIT", SqlDbType.DateTime, 8));

            pSQLCommand.Parameters["@parDATE_LIMIT"].Value = pDATE_LIMIT;

            try
            {
                pSQLConnection.Open();
                pSQLCommand.ExecuteNonQuery();
            }

            catch (SqlException ex)
            {
                throw new System.ApplicationException(
                    "Insert_LOG_USER error." + ex.Message);
            }
            finally
            {
                pSQLConnection.Close();
            }
        }



        /// <summary>
        /// Deletes login rows by user id through valtavanSP_Delete_LOG_USER. The user id is the
        /// only key sent.
        /// </summary>
        public static void Delete_LOG_USER(string ConnectionString,
                                           ulong pID_USER)
        {



            SqlConnection pSQLConnection =
                new SqlConnection(ConnectionString);

            SqlCommand pSQLCommand =
                new SqlCommand("valtavanSP_Delete_LOG_USER", pSQLConnection);
            pSQLCommand.CommandType = CommandType.StoredProcedure;


            pSQLCommand.Parameters.Add(
                new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            pSQLCommand.Parameters["@parID_USER"].Value = pID_USER;


            try
            {
                pSQLConnection.Open();
                pSQLCommand.ExecuteNonQuery();
            }

            catch (SqlException ex)
            {
                throw new System.ApplicationException(
                    "Delete_LOG_USER error." + ex.Message);
            }
            finally
            {
                pSQLConnection.Close();
            }
        }


 

    }

/// <summary>
/// Property holder for one entry of an FP page list: name, registration date, access text, code and
/// a long id. The properties have no validation.
/// </summary>
public class Cl_FP_PageListFP
    {
        private string NAME_FP;
        private DateTime DATEREG;
        private string ACCESS;
        private string KODFP;
        private long ID_FP;


        public String propNAME_FP
        {
            get
            {
                return this.NAME_FP;
            }
            set
            {
                this.NAME_FP = value;
            }
        }

        public DateTime propDATEREG
        {
            get
            {
                return this.DATEREG;
            }
            set
            {
                this.DATEREG = value;
            }
        }

        public String propACCESS
        {
            get
            {
                return this.ACCESS;
            }
            set
            {
                this.ACCESS = value;
            }
        }

        public String propKODFP
        {
            get
            {
                return this.KODFP;
            }
            set
            {
                this.KODFP = value;
            }
        }

        public long propID_FP
        {
            get
            {
                return this.ID_FP;
            }
            set
            {
                this.ID_FP = value;
            }
        }


    }

/// <summary>
/// Property holder for one database entry in a list: a name and a long id, each exposed through a
/// plain property.
/// </summary>
public class ClBDforList
    {
        private string NAME_BD;
        private long ID_BD;

        public String propNAME_BD
        {
            get
            {
                return this.NAME_BD;
            }
            set
            {
                this.NAME_BD = value;
            }
        }

        public long propID_BD
        {
            get
            {
                return this.ID_BD;
            }
            set
            {
                this.ID_BD = value;
            }
        }
    }
}

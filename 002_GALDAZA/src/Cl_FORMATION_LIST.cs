/*
 * Reads name and id rows from four SQL Server stored procedures, each keyed by one id that is
 * passed in as text. The rows become lists of Cl_RowNameId or, where a third integer column is
 * read, Cl_RowNameIdKod. All four static methods follow the same steps: parse the id with a
 * fallback of 0, open a connection scoped by a using block, read every row in order and return the
 * list. Nothing is shared between calls, and each call opens its own connection. Only SqlException
 * is caught; it is rethrown as an ApplicationException whose message starts with the method name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace GaldaZa
{
     public  class Cl_FORMATION_LIST
    {

               /// <summary>
               /// Returns one Cl_RowNameId per row of valtavanSP_Read_Roll_BO_TYPE_1, in the order
               /// the reader yields them. An empty result gives an empty list; the method either
               /// returns a list or throws, never null.
               /// </summary>
               public static List<Cl_RowNameId> //типы 1,2,3 
                              ReadRollBO_TYPE_1(string sId_BP, string ConnectionString)
                              {
                                             // n only feeds the error text. It is set to 1 as the
                                             // first step of the try, so any SqlException caught
                                             // below reports 1.
                                             int n = 0;
                                             long lId_BP = 0;

                                             try
                                             {
                                                            n = 1;
                                                            // TryParse fails on null, empty, non-numeric or
                                                            // out-of-range text such as "abc" or
                                                            // "99999999999999999999". The id then becomes 0, and
                                                            // the procedure is still called with 0 instead of
                                                            // the method failing.
                                                            if (!long.TryParse(sId_BP, out lId_BP))
                                                            {
                                                                           lId_BP = 0;
                                                            }

                                                            List<Cl_RowNameId> lstRowNameId = new List<Cl_RowNameId>();

                                                            // The connection is created here but disposed by the
                                                            // using block below, so it is closed both after the
                                                            // loop and when an exception leaves the block.
                                                            SqlConnection objConnection = new SqlConnection(ConnectionString);
                                                            SqlCommand odCommand = new SqlCommand("valtavanSP_Read_Roll_BO_TYPE_1", objConnection);
                                                            odCommand.CommandType = CommandType.StoredProcedure;

                                                            // The id goes out as a BigInt parameter matching the
                                                            // parsed long; 8 is the byte width of BigInt.
                                                            odCommand.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                                                            odCommand.Parameters["@parFK_ID_BP"].Value = lId_BP;

                                                            using (objConnection)
                                                            {
                                                                           objConnection.Open();
                                                                           // The reader has no using block of its own. It is
                                                                           // closed explicitly after the loop, and on an
                                                                           // exception it is closed along with the connection.
                                                                           SqlDataReader myReader = odCommand.ExecuteReader();

                                                                           while (myReader.Read())
                                                                           {
                                                                                          string sNameObj;
                                                                                          long iIdObj;
                                                                                          // Columns are read by position: column 0 must be a
                                                                                          // non-NULL string and column 1 a bigint. A NULL or
                                                                                          // another SQL type makes GetString or GetInt64 throw
                                                                                          // an exception that is not a SqlException, so it
                                                                                          // passes the catch below unwrapped.
                                                                                          sNameObj = myReader.GetString(0);
                                                                                          iIdObj = myReader.GetInt64(1); //id obj

                                                                                          Cl_RowNameId objRowNameId = new Cl_RowNameId();
                                                                                          objRowNameId.propNameObj = sNameObj;
                                                                                          objRowNameId.propIdObj = iIdObj;

                                                                                          lstRowNameId.Add(objRowNameId);

                                                                           }
                                                                           myReader.Close();
                                                            }
                                                            // The list is returned from inside the try; the
                                                            // using block has already closed the connection by
                                                            // the time the caller receives it.
                                                            return lstRowNameId;
                                             }
                                             catch (SqlException error)
                                             {
                                                            string connn = Convert.ToString(n);
                                                            // Only the method name, the marker n and the
                                                            // server's message are kept, for example
                                                            // "ReadRollBO_TYPE_1: 1 error.>><message>". The
                                                            // SqlException itself is not attached as an inner
                                                            // exception.
                                                            throw new System.ApplicationException("ReadRollBO_TYPE_1: " + connn + " error.>>" + error.Message);
                                             }

                              }


               //типы 2,3 
               public static List<Cl_RowNameId> //типы 2,3 
                              ReadRollBO_TYPE_2_3(string sId_BP, string ConnectionString)
                              {
                                             // Same steps as ReadRollBO_TYPE_1, but against
                                             // valtavanSP_Read_Roll_BO_TYPE_2_3. It also yields
                                             // one name/id pair per row, in reader order, and an
                                             // empty list when there are no rows.
                                             int n = 0;
                                             long lId_BP = 0;
                                             

                                             try
                                             {
                                                            n = 1;
                                                            // Unparsable or missing text again turns into id 0,
                                                            // which is still sent to the procedure.
                                                            if (!long.TryParse(sId_BP, out lId_BP))
                                                            {
                                                                           lId_BP = 0;
                                                            }

                                                            List<Cl_RowNameId> lstRowNameId = new List<Cl_RowNameId>();

                                                            SqlConnection objConnection = new SqlConnection(ConnectionString);
                                                            // Only the procedure name and the method name in the
                                                            // error text tell this method apart from
                                                            // ReadRollBO_TYPE_1; the parameter and the column
                                                            // layout are identical.
                                                            SqlCommand odCommand = new SqlCommand("valtavanSP_Read_Roll_BO_TYPE_2_3", objConnection);
                                                            odCommand.CommandType = CommandType.StoredProcedure;

                                                            odCommand.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                                                            odCommand.Parameters["@parFK_ID_BP"].Value = lId_BP;

                                                            using (objConnection)
                                                            {
                                                                           objConnection.Open();
                                                                           SqlDataReader myReader = odCommand.ExecuteReader();

                                                                           while (myReader.Read())
                                                                           {
                                                                                          string sNameObj;
                                                                                          long iIdObj;
                                                                                          // Column 0 must be a non-NULL string and column 1 a
                                                                                          // bigint. Any other shape throws a non-SqlException
                                                                                          // error that escapes unwrapped.
                                                                                          sNameObj = myReader.GetString(0);
                                                                                          iIdObj = myReader.GetInt64(1); //id obj

                                                                                          Cl_RowNameId objRowNameId = new Cl_RowNameId();
                                                                                          objRowNameId.propNameObj = sNameObj;
                                                                                          objRowNameId.propIdObj = iIdObj;

                                                                                          lstRowNameId.Add(objRowNameId);

                                                                           }
                                                                           myReader.Close();
                                                            }
                                                            // The connection is already disposed here; the
                                                            // returned list holds no reference to it.
                                                            return lstRowNameId;
                                             }
                                             catch (SqlException error)
                                             {
                                                            string connn = Convert.ToString(n);
                                                            // The message reads "ReadRollBO_TYPE_2_3: 1
                                                            // error.>><message>", because n is always 1 inside
                                                            // the try.
                                                            throw new System.ApplicationException("ReadRollBO_TYPE_2_3: " + connn + " error.>>" + error.Message);
                                             }

                              }


               //тип 4,5  
               public static List<Cl_RowNameIdKod> //типы 4,5 
                                ReadRollBO_TYPE_4_5(string sId_BP, string ConnectionString)
                              {
                                             // Like the two methods above, but each row carries a
                                             // third column, so the result is a list of
                                             // Cl_RowNameIdKod built from
                                             // valtavanSP_Read_Roll_BO_TYPE_4_5.
                                             int n = 0;
                                             long lId_BP = 0;

                                             try
                                             {
                                                            n = 1;
                                                            // Parse failure falls back to 0, so a bad id still
                                                            // reaches the procedure as 0 instead of raising an
                                                            // error here.
                                                            if (!long.TryParse(sId_BP, out lId_BP))
                                                            {
                                                                           lId_BP = 0;
                                                            }

                                                            List<Cl_RowNameIdKod> lstRowNameIdKod = new List<Cl_RowNameIdKod>();

                                                            SqlConnection objConnection = new SqlConnection(ConnectionString);
                                                            // The connection is disposed by the using block
                                                            // below, on success and on failure alike.
                                                            SqlCommand odCommand = new SqlCommand("valtavanSP_Read_Roll_BO_TYPE_4_5", objConnection);
                                                            odCommand.CommandType = CommandType.StoredProcedure;

                                                            // The single BigInt parameter @parFK_ID_BP is the
                                                            // only input to the procedure.
                                                            odCommand.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                                                            odCommand.Parameters["@parFK_ID_BP"].Value = lId_BP;

                                                            using (objConnection)
                                                            {
                                                                           objConnection.Open();
                                                                           SqlDataReader myReader = odCommand.ExecuteReader();

                                                                           while (myReader.Read())
                                                                           {
                                                                                          string sNameObj;
                                                                                          long iIdObj;
                                                                                          int iKodObj;

                                                                                          // The procedure must return at least three columns:
                                                                                          // a string, a bigint and an int. A NULL in any of
                                                                                          // them, or a bigint in column 2, makes the typed
                                                                                          // getter throw outside the SqlException catch.
                                                                                          sNameObj = myReader.GetString(0);
                                                                                          iIdObj = myReader.GetInt64(1); //id obj
                                                                                          iKodObj = myReader.GetInt32(2); //kod obj  

                                                                                          Cl_RowNameIdKod objRowNameIdKod = new Cl_RowNameIdKod();
                                                                                          objRowNameIdKod.propNameObj = sNameObj;
                                                                                          objRowNameIdKod.propIdObj = iIdObj;
                                                                                          objRowNameIdKod.propKodObj = iKodObj;

                                                                                          lstRowNameIdKod.Add(objRowNameIdKod);

                                                                           }
                                                                           myReader.Close();
                                                            }
                                                            // One object per row in reader order; no rows gives
                                                            // an empty list.
                                                            return lstRowNameIdKod;
                                             }
                                             catch (SqlException error)
                                             {
                                                            string connn = Convert.ToString(n);
                                                            // The wrapped message has the form
                                                            // "ReadRollBO_TYPE_4_5: 1 error.>><message>".
                                                            throw new System.ApplicationException("ReadRollBO_TYPE_4_5: " + connn + " error.>>" + error.Message);
                                             }

                              }


               //тип 6,7  
               public static List<Cl_RowNameIdKod> //типы 6,7 
                              ReadRollBO_TYPE_6_7(string sId_BP, string ConnectionString)
                              {

                                             // A copy of ReadRollBO_TYPE_4_5 that calls
                                             // valtavanSP_Read_Roll_BO_TYPE_6_7 instead. It yields
                                             // one name/id/code triple per row.
                                             int n = 0;
                                             long lId_BP = 0;

                                             try
                                             {
                                                            n = 1;
                                                            // Non-numeric or missing id text becomes 0 and is
                                                            // still passed on.
                                                            if (!long.TryParse(sId_BP, out lId_BP))
                                                            {
                                                                           lId_BP = 0;
                                                            }

                                                            List<Cl_RowNameIdKod> lstRowNameIdKod = new List<Cl_RowNameIdKod>();

                                                            SqlConnection objConnection = new SqlConnection(ConnectionString);
                                                            // Only the procedure name and the error prefix
                                                            // differ from the 4_5 reader; changing the column
                                                            // layout here means changing the getters below to
                                                            // match.
                                                            SqlCommand odCommand = new SqlCommand("valtavanSP_Read_Roll_BO_TYPE_6_7", objConnection);
                                                            odCommand.CommandType = CommandType.StoredProcedure;

                                                            odCommand.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                                                            odCommand.Parameters["@parFK_ID_BP"].Value = lId_BP;

                                                            using (objConnection)
                                                            {
                                                                           objConnection.Open();
                                                                           SqlDataReader myReader = odCommand.ExecuteReader();

                                                                           while (myReader.Read())
                                                                           {
                                                                                          string sNameObj;
                                                                                          long iIdObj;
                                                                                          int iKodObj;

                                                                                          // Column 2 is read as a 32-bit int. A bigint or NULL
                                                                                          // there throws an exception that is not caught
                                                                                          // below.
                                                                                          sNameObj = myReader.GetString(0);
                                                                                          iIdObj = myReader.GetInt64(1); //id obj
                                                                                          iKodObj = myReader.GetInt32(2); //kod obj

                                                                                          Cl_RowNameIdKod objRowNameIdKod = new Cl_RowNameIdKod();
                                                                                          objRowNameIdKod.propNameObj = sNameObj;
                                                                                          objRowNameIdKod.propIdObj = iIdObj;
                                                                                          objRowNameIdKod.propKodObj = iKodObj;

                                                                                          lstRowNameIdKod.Add(objRowNameIdKod);

                                                                           }
                                                                           myReader.Close();
                                                            }
                                                            // An empty result gives an empty list, not null.
                                                            return lstRowNameIdKod;

                                             }
                                             catch (SqlException error)
                                             {
                                                            string connn = Convert.ToString(n);
                                                            // The message reads "ReadRollBO_TYPE_6_7: 1
                                                            // error.>><message>". Any other exception type
                                                            // leaves the method unchanged.
                                                            throw new System.ApplicationException("ReadRollBO_TYPE_6_7: " + connn + " error.>>" + error.Message);
                                             }

                              }

               

    }
}

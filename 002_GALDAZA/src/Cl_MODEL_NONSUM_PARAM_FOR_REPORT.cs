/*
 * Builds report data about the non-summary parameters and resources of one run by calling SQL
 * Server stored procedures, with one procedure per method. The list methods return '$'-joined
 * "name@id" or "name@unit" pairs for a chain of queries: processes of a run, then operations of a
 * process, then objects of an operation, then the parameters of an object or the resources of an
 * operation. Ids taken from one list are the id arguments of the next call, and the name and unit
 * pairs match the name and unit arguments of the average, maximum and minimum methods. Those
 * aggregate methods and the count methods send input parameters and read a single output parameter
 * instead of rows. Every method opens and closes its own connection, so no state is shared between
 * calls.
 */
using System;
using System.Text;
using System.Data;
using System.Web;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Windows.Forms.DataVisualization.Charting;
using DocumentFormat.OpenXml.Presentation;

namespace GaldaZa
{
    /// <summary>
    /// Holds only static methods. Calls may run in any order and in parallel, since each call
    /// builds its own SqlConnection from the connection string it is given. Only the data
    /// dependencies set an order: the ids and names a call needs come out of the list methods above
    /// it.
    /// </summary>
    public class Cl_MODEL_NONSUM_PARAM_FOR_REPORT
    {

        #region STRING LIST PROC FOR  NONSUM PARAM AND NONSUM RESOURCE FOR RUN

        // получить строку всех процессов для не суммарных параметров по прогону
        public static string StringListProcForNonSumParamRun(string pConnectionString, String par_run_date_time)
        {
            int I = 0;
            string strRet = "";
            string Name_Proc = "";
            Int64 ID_Proc = 0;

            SqlConnection con_Base;
            SqlCommand cmd;
            SqlDataReader myReader;

            try
            {

                I = 1;

                // The connection is created before the using block, but the using block owns it
                // and disposes it even when reading throws.
                con_Base = new SqlConnection(pConnectionString);
                cmd = new SqlCommand("valtavanSP_GET_LIST_PROC_FOR_NONSUM_PARAM_OF_RUN", con_Base);
                cmd.CommandType = CommandType.StoredProcedure;

                // The run key is sent as varchar(15). A longer string is cut to 15 characters when
                // sent, so the caller must pass the key in the exact form the procedure expects.
                cmd.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
                cmd.Parameters["@parDATE_TIME"].Value = par_run_date_time;

                using (con_Base)
                {

                    con_Base.Open();
                    // Column 0 must be a string and column 1 a bigint. Any other type makes
                    // GetString or GetInt64 throw InvalidCastException, which is not a
                    // SqlException and so passes out of the method unwrapped.
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        // A NULL name becomes "-" and a NULL id becomes 0, so every row still
                        // yields one pair and a caller splitting on '$' and then '@' always gets
                        // two fields.
                        if (myReader.IsDBNull(0)) { Name_Proc = "-"; } 
                        else { Name_Proc = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { ID_Proc = 0; } 
                        else { ID_Proc = myReader.GetInt64(1);  }

                        // Separators are not escaped, so a name containing '@' or '$' gives extra
                        // fields when the result is split. Each row builds a new string by
                        // concatenation.
                        strRet = strRet + Name_Proc + @"@" + Convert.ToString(ID_Proc) + @"$";

                    }
                    myReader.Close();
                }

                // Removes the separator left after the last pair. That pair ends with the digits
                // of an id, so exactly one '$' is removed, and an empty result stays "".
                strRet = strRet.TrimEnd('$');

                return (strRet);
            }
            catch (SqlException ex)
            {

                // Only SqlException is caught. It is rethrown as ApplicationException with the
                // stage number and the server message in its text, and the original exception is
                // not attached.
                String ISTR = Convert.ToString(I);
                throw new System.ApplicationException("valtavanSP_GET_LIST_OBJECT_SUM_PARAM_FOR_RUN: " + ISTR + " error.>>" + ex.Message);
            }
        }



        // получить строку всех процессов для не суммарных ресурсов по прогону
        public static string StringListProcForNonSumResource(string pConnectionString, String par_run_date_time)
        {
            // Uses the same flow, null handling and "name@id$name@id" format as
            // StringListProcForNonSumParamRun, but the procedure lists processes that have
            // non-summary resources in the run. The process ids it returns are the pId_Proc input
            // of StringListOperationProcForNonSumResourceRun.
            int I = 0;
            string strRet = "";
            string Name_Proc = "";
            Int64 ID_Proc = 0;

            SqlConnection con_Base;
            SqlCommand cmd;
            SqlDataReader myReader;

            try
            {

                I = 1;

                con_Base = new SqlConnection(pConnectionString);
                cmd = new SqlCommand("valtavanSP_GET_LIST_PROC_FOR_NONSUM_RESOURCE_OF_RUN", con_Base);
                cmd.CommandType = CommandType.StoredProcedure;

                // Uses the same varchar(15) run key as the parameter lists, so one run value
                // serves both chains.
                cmd.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
                cmd.Parameters["@parDATE_TIME"].Value = par_run_date_time;

                using (con_Base)
                {

                    con_Base.Open();
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        // NULL columns become "-" and 0 here too, so a process with a NULL id
                        // still appears, as "name@0".
                        if (myReader.IsDBNull(0)) { Name_Proc = "-"; }
                        else { Name_Proc = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { ID_Proc = 0; }
                        else { ID_Proc = myReader.GetInt64(1); }

                        strRet = strRet + Name_Proc + @"@" + Convert.ToString(ID_Proc) + @"$";

                    }
                    myReader.Close();
                }

                // Drops only the final '$', because the last pair ends with an id. No rows gives
                // "".
                strRet = strRet.TrimEnd('$');

                return (strRet);
            }
            catch (SqlException ex)
            {

                String ISTR = Convert.ToString(I);
                throw new System.ApplicationException("valtavanSP_GET_LIST_OBJECT_SUM_PARAM_FOR_RUN: " + ISTR + " error.>>" + ex.Message);
            }
        }


        // получить строку всех операций для не суммарных параметров по прогону и процессу

        public static string StringListOperationProcForNonSumParamRun(string pConnectionString, String par_run_date_time, Int64 pId_Proc)
        {
            // Lists the operations of one process in a run as "name@id" pairs. pId_Proc is an id
            // taken from the output of StringListProcForNonSumParamRun. The operation ids returned
            // feed StringListObjectOperationForNonSumParamRun, the count method and the parameter
            // aggregates.
            int I = 0;
            string strRet = "";
            string Name_Operation = "";
            Int64 ID_Operation = 0;

            SqlConnection con_Base;
            SqlCommand cmd;
            SqlDataReader myReader;

            try
            {

                I = 1;

                con_Base = new SqlConnection(pConnectionString);
                cmd = new SqlCommand("valtavanSP_GET_LIST_OPERATION_PROC_FOR_NONSUM_PARAM_OF_RUN", con_Base);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
                cmd.Parameters["@parDATE_TIME"].Value = par_run_date_time;
                // For the fixed-length BigInt type the size of 8 has no effect. An id of 0, the
                // placeholder for a NULL process id, is sent as it is and is not skipped.
                cmd.Parameters.Add(new SqlParameter("@ID_PROC", SqlDbType.BigInt, 8));
                cmd.Parameters["@ID_PROC"].Value = pId_Proc;

                using (con_Base)
                {

                    con_Base.Open();
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        // Same row rule as the process list: a NULL name becomes "-" and a NULL id
                        // becomes 0, so one row always gives one pair.
                        if (myReader.IsDBNull(0)) { Name_Operation = "-"; } else { Name_Operation = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { ID_Operation = 0; } else { ID_Operation = myReader.GetInt64(1); }

                        strRet = strRet + Name_Operation + @"@" + Convert.ToString(ID_Operation) + @"$";

                    }
                    myReader.Close();
                }

                // An operation with no matching rows gives "", which callers must treat as an
                // empty list rather than one empty pair.
                strRet = strRet.TrimEnd('$');

                return (strRet);
            }
            catch (SqlException ex)
            {

                String ISTR = Convert.ToString(I);
                throw new System.ApplicationException("valtavanSP_GET_LIST_OPERATION_PROC_FOR_NONSUM_PARAM_OF_RUN: " + ISTR + " error.>>" + ex.Message);
            }
        }



        // получить строку всех операций для не суммарных ресурсов по прогону и процессу
        public static string StringListOperationProcForNonSumResourceRun(string pConnectionString, String par_run_date_time, Int64 pId_Proc)
        {
            // Gives the resource counterpart of StringListOperationProcForNonSumParamRun, with the
            // same inputs and format. The operation ids it returns feed
            // StringListNonSumResourceOfOperationRun, GET_COUNT_OPERATION_FOR_NONSUM_RESOURCE_RUN
            // and the resource aggregate methods.
            int I = 0;
            string strRet = "";
            string Name_Operation = "";
            Int64 ID_Operation = 0;

            SqlConnection con_Base;
            SqlCommand cmd;
            SqlDataReader myReader;

            try
            {

                I = 1;

                con_Base = new SqlConnection(pConnectionString);
                cmd = new SqlCommand("valtavanSP_GET_LIST_OPERATION_PROC_FOR_NONSUM_RESOURCE_OF_RUN", con_Base);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
                cmd.Parameters["@parDATE_TIME"].Value = par_run_date_time;
                // The process id here comes from StringListProcForNonSumResource, not from the
                // parameter process list.
                cmd.Parameters.Add(new SqlParameter("@ID_PROC", SqlDbType.BigInt, 8));
                cmd.Parameters["@ID_PROC"].Value = pId_Proc;

                using (con_Base)
                {

                    con_Base.Open();
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        // The same NULL substitutions keep the pair count equal to the row count.
                        if (myReader.IsDBNull(0)) { Name_Operation = "-"; } else { Name_Operation = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { ID_Operation = 0; } else { ID_Operation = myReader.GetInt64(1); }

                        strRet = strRet + Name_Operation + @"@" + Convert.ToString(ID_Operation) + @"$";

                    }
                    myReader.Close();
                }

                // Only the final separator goes, because the last pair ends with digits.
                strRet = strRet.TrimEnd('$');

                return (strRet);
            }
            catch (SqlException ex)
            {

                String ISTR = Convert.ToString(I);
                throw new System.ApplicationException("valtavanSP_GET_LIST_OPERATION_PROC_FOR_NONSUM_PARAM_OF_RUN: " + ISTR + " error.>>" + ex.Message);
            }
        }


        // получить строку всех объектов для не суммарных параметров по прогону и операции
        public static string StringListObjectOperationForNonSumParamRun(string pConnectionString, String par_run_date_time, Int64 pId_Operation)
        {
            // Lists the objects tied to one operation in a run as "name@id" pairs. Only the run
            // and operation are sent, not the process, so this list is filtered by operation
            // alone.
            int I = 0;
            string strRet = "";
            string Name_Object = "";
            Int64 ID_Object = 0;

            SqlConnection con_Base;
            SqlCommand cmd;
            SqlDataReader myReader;

            try
            {

                I = 1;

                con_Base = new SqlConnection(pConnectionString);
                cmd = new SqlCommand("valtavanSP_GET_LIST_OBJECT_OPERATION_FOR_NONSUM_PARAM_OF_RUN", con_Base);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
                cmd.Parameters["@parDATE_TIME"].Value = par_run_date_time;
                // pId_Operation is an id from StringListOperationProcForNonSumParamRun's output.
                cmd.Parameters.Add(new SqlParameter("@ID_OPERATION", SqlDbType.BigInt, 8));
                cmd.Parameters["@ID_OPERATION"].Value = pId_Operation;

                using (con_Base)
                {

                    con_Base.Open();
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        // A NULL object id becomes 0, and 0 would then be passed on as pIdObject
                        // or pID_OBJECT in later calls.
                        if (myReader.IsDBNull(0)) { Name_Object = "-"; } else { Name_Object = myReader.GetString(0); }
                        if (myReader.IsDBNull(1)) { ID_Object = 0; } else { ID_Object = myReader.GetInt64(1); }

                        // Each object id produced here is the object argument of
                        // StringListNonSumParamForObjectOfOperationRun and of the parameter
                        // average, maximum and minimum methods.
                        strRet = strRet + Name_Object + @"@" + Convert.ToString(ID_Object) + @"$";

                    }
                    myReader.Close();
                }

                strRet = strRet.TrimEnd('$');

                return (strRet);
            }
            catch (SqlException ex)
            {

                String ISTR = Convert.ToString(I);
                throw new System.ApplicationException("valtavanSP_GET_LIST_OBJECT_OPERATION_FOR_NONSUM_PARAM_OF_RUN: " + ISTR + " error.>>" + ex.Message);
            }
        }


        //  получить строку не суммарных параметров для объекта по конкретной операции
        public static string StringListNonSumParamForObjectOfOperationRun(string pConnectionString, String par_run_date_time, Int64 pId_OPeration, Int64 pIdObject)
        {
            // Returns "name@unit" pairs instead of "name@id". For example, rows ("Temperature",
            // "C") and ("Pressure", NULL) give "Temperature@C$Pressure@-". Both values of a pair
            // are meant to be passed back as pNAME_PARAM and pUNIT_MEASURE.
            int I = 0;
            string strRet = "";
            string Name_Param = "";
            string Unit_Measure = "";

            SqlConnection con_Base;
            SqlCommand cmd;
            SqlDataReader myReader;

            try
            {

                I = 1;

                con_Base = new SqlConnection(pConnectionString);
                cmd = new SqlCommand("valtavanSP_GET_LIST_NONSUM_PARAM_OBJECT_FOR_OPERATION_RUN", con_Base);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
                cmd.Parameters["@parDATE_TIME"].Value = par_run_date_time;
                cmd.Parameters.Add(new SqlParameter("@ID_OPERATION", SqlDbType.BigInt, 8));
                cmd.Parameters["@ID_OPERATION"].Value = pId_OPeration;
                // Filters by run, operation and object together, so the same parameter name can
                // give separate lists for different objects.
                cmd.Parameters.Add(new SqlParameter("@ID_OBJECT", SqlDbType.BigInt, 8));
                cmd.Parameters["@ID_OBJECT"].Value = pIdObject;

                using (con_Base)
                {

                    con_Base.Open();
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (myReader.IsDBNull(0)) { Name_Param = "-"; } else { Name_Param = myReader.GetString(0); }
                        // A NULL unit becomes "-". Passed on to an aggregate method, it is sent as
                        // the text "-", not as NULL.
                        if (myReader.IsDBNull(1)) { Unit_Measure = "-"; } else { Unit_Measure = myReader.GetString(1); }

                        strRet = strRet + Name_Param + @"@" + Unit_Measure + @"$";

                    }
                    myReader.Close();
                }

                // Here the last pair ends with a unit rather than digits, so TrimEnd also strips
                // any '$' characters at the end of that unit.
                strRet = strRet.TrimEnd('$');

                return (strRet);
            }
            catch (SqlException ex)
            {

                String ISTR = Convert.ToString(I);
                throw new System.ApplicationException("valtavanSP_GET_LIST_NONSUM_PARAM_OBJECT_FOR_OPERATION_RUN: " + ISTR + " error.>>" + ex.Message);
            }
        }


        //  получить строку не суммарных ресурсов для  по конкретной операции
        public static string StringListNonSumResourceOfOperationRun(string pConnectionString, String par_run_date_time, Int64 pId_OPeration)
        {
            // Lists the non-summary resources of one operation as "name@unit" pairs. No object is
            // sent, so these pairs are per operation and match the arguments of the resource
            // aggregate methods, which also take no object id.
            int I = 0;
            string strRet = "";
            string Name_Param = "";
            string Unit_Measure = "";

            SqlConnection con_Base;
            SqlCommand cmd;
            SqlDataReader myReader;

            try
            {

                I = 1;

                con_Base = new SqlConnection(pConnectionString);
                cmd = new SqlCommand("valtavanSP_GET_LIST_NONSUM_RESOURCE_FOR_OPERATION_RUN", con_Base);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
                cmd.Parameters["@parDATE_TIME"].Value = par_run_date_time;
                // The operation id comes from StringListOperationProcForNonSumResourceRun.
                cmd.Parameters.Add(new SqlParameter("@ID_OPERATION", SqlDbType.BigInt, 8));
                cmd.Parameters["@ID_OPERATION"].Value = pId_OPeration;


                using (con_Base)
                {

                    con_Base.Open();
                    myReader = cmd.ExecuteReader();
                    while (myReader.Read())
                    {
                        if (myReader.IsDBNull(0)) { Name_Param = "-"; } else { Name_Param = myReader.GetString(0); }
                        // A NULL unit becomes "-" and a NULL name becomes "-", so the pair always
                        // splits into two fields.
                        if (myReader.IsDBNull(1)) { Unit_Measure = "-"; } else { Unit_Measure = myReader.GetString(1); }

                        strRet = strRet + Name_Param + @"@" + Unit_Measure + @"$";

                    }
                    myReader.Close();
                }

                // As with the parameter list, this trim can also remove '$' characters at the end
                // of the last unit.
                strRet = strRet.TrimEnd('$');

                return (strRet);
            }
            catch (SqlException ex)
            {

                String ISTR = Convert.ToString(I);
                throw new System.ApplicationException("valtavanSP_GET_LIST_NONSUM_PARAM_OBJECT_FOR_OPERATION_RUN: " + ISTR + " error.>>" + ex.Message);
            }
        }


        //  процедура раз в операцию на прогон подсчитывает количество не суммарных параметров минус количество статусов
        //   нулевой говорит о том об минимальном результате --> храним параметры по операции по всем объектам ассоциированным где count != 0       
        public static int GET_COUNT_OPERATION_FOR_NONSUM_PARAM_RUN(String par_connectionString,  String ID_RUN, Int64 pID_PROC, Int64 pID_OPERATION)
        {
            // Runs the count procedure for one run, process and operation and returns the integer
            // it writes to the output parameter. No rows are read. Opening the connection inside
            // the try and closing it in finally closes it both on success and on a SqlException.
            int retValue = 0;
            SqlConnection Cmd_Connection = new SqlConnection(par_connectionString);

            SqlCommand MyCommand = new SqlCommand("valtavanSP_GET_COUNT_OPERATION_FOR_NONSUM_PARAM_RUN", Cmd_Connection);
            MyCommand.CommandType = CommandType.StoredProcedure;

            // The run key goes in with the same varchar(15) type as in the list methods.
            MyCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            MyCommand.Parameters["@parID_RUN"].Value = ID_RUN;
            MyCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_PROC"].Value = pID_PROC;
            MyCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;


            // Declares the output parameter. Size 0 is fine for the fixed-size Int type.
            MyCommand.Parameters.Add(new SqlParameter("@parRETURN_COUNT", SqlDbType.Int, 0,
                                                                    ParameterDirection.Output, false, 0, 0,
                                                                    "RETURN_COUNT", DataRowVersion.Default, null));

            try
            {
                // Open sits inside the try, so a SqlException from opening is also wrapped in an
                // ApplicationException.
                Cmd_Connection.Open();
                MyCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_COUNT_OPERATION_FOR_NONSUM_PARAM_RUN error. " + ex.Message);
            }
            finally
            {

                Cmd_Connection.Close();
            }

            // Output values stay readable after the connection is closed. If the procedure leaves
            // the output NULL, Value is DBNull and this cast throws InvalidCastException.
            retValue = (int)MyCommand.Parameters["@parRETURN_COUNT"].Value;

            return retValue;

        }

        //  процедура раз в операцию на прогон подсчитывает количество не суммарных ресурсов минус количество статусов
        //   нулевой говорит о том об минимальном результате --> храним ресурсы по операции по всем объектам ассоциированным где count != 0       

        public static int GET_COUNT_OPERATION_FOR_NONSUM_RESOURCE_RUN(String par_connectionString, String ID_RUN, Int64 pID_PROC, Int64 pID_OPERATION)
        {
            // Follows the same steps as GET_COUNT_OPERATION_FOR_NONSUM_PARAM_RUN, but for
            // non-summary resources, and returns the procedure's integer output.
            int retValue = 0;
            SqlConnection Cmd_Connection = new SqlConnection(par_connectionString);

            SqlCommand MyCommand = new SqlCommand("valtavanSP_GET_COUNT_OPERATION_FOR_NONSUM_RESOURCE_RUN", Cmd_Connection);
            MyCommand.CommandType = CommandType.StoredProcedure;

            MyCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            MyCommand.Parameters["@parID_RUN"].Value = ID_RUN;
            MyCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_PROC"].Value = pID_PROC;
            MyCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;


            // The output parameter is declared exactly as in the parameter count, so the procedure
            // must write an int to @parRETURN_COUNT.
            MyCommand.Parameters.Add(new SqlParameter("@parRETURN_COUNT", SqlDbType.Int, 0,
                                                                    ParameterDirection.Output, false, 0, 0,
                                                                    "RETURN_COUNT", DataRowVersion.Default, null));

            try
            {
                Cmd_Connection.Open();
                MyCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_COUNT_OPERATION_FOR_NONSUM_RESOURCE_RUN error. " + ex.Message);
            }
            finally
            {

                // Runs on success and on a SqlException, so the connection never stays open after
                // the call.
                Cmd_Connection.Close();
            }

            // Read after the close. A NULL output makes this cast throw InvalidCastException
            // instead of returning 0.
            retValue = (int)MyCommand.Parameters["@parRETURN_COUNT"].Value;

            return retValue;

        }

        #endregion



        #region AVG, MAX, MIN NONSUM PARAM RESOURSE FOR PROC / OPERATION

        // subfunction for GET_AVG_PARAM_FOR_OPERATION
        public static string GET_AVG_NONSUM_PARAM_FOR_OPERATION(String pConnectionString, String ID_RUN, Int64 pID_PROC, Int64 pID_OPERATION, Int64 pID_OBJECT, string pNAME_PARAM, string pUNIT_MEASURE)
        {
            // Returns the average of one named parameter of one object within an operation, as
            // text. The name and unit are trimmed before sending, so " Temp " and "Temp" select
            // the same parameter.
            Double retValue = 0;
            SqlConnection Cmd_Connection = new SqlConnection(pConnectionString);

            SqlCommand MyCommand = new SqlCommand("valtavanSP_GET_AVG_NONSUM_PARAM_FOR_OBJECT_OPERATION", Cmd_Connection);
            MyCommand.CommandType = CommandType.StoredProcedure;

            MyCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            MyCommand.Parameters["@parID_RUN"].Value = ID_RUN;
            MyCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_PROC"].Value = pID_PROC;
            MyCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;
            MyCommand.Parameters.Add(new SqlParameter("@ID_OBJECT", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@ID_OBJECT"].Value = pID_OBJECT;
            // The name is sent as varchar(500) and the unit as varchar(150), and longer values are
            // cut when sent. Trim on a null argument throws NullReferenceException before any
            // connection is made.
            MyCommand.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
            MyCommand.Parameters["@NAME_PARAM"].Value = pNAME_PARAM.Trim();
            MyCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            MyCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE.Trim();

            // The Float output of size 8 carries a double, which is read back as Double below.
            MyCommand.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8,
                                                                    ParameterDirection.Output, false, 0, 0,
                                                                    "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                // Open is inside the try, so any SqlException from opening or running is rethrown
                // as ApplicationException.
                Cmd_Connection.Open();
                MyCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_AVG_NONSUM_PARAM_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {

                Cmd_Connection.Close();
            }

            // A NULL output, for example when no values exist, makes the Double cast throw
            // InvalidCastException. The f4 format uses the current culture, so 12.345678 becomes
            // "12.3457", or "12,3457" under a culture with a comma separator.
            retValue = (Double)MyCommand.Parameters["@parRETURN_VALUE"].Value;
            // return round 4 digital
            return string.Format("{0:f4}", retValue);

        }



        // subfunction for GET_AVG_NONSUM_RESOURCE_FOR_OPERATION
        public static string GET_AVG_NONSUM_RESOURCE_FOR_OPERATION(String pConnectionString, String ID_RUN, Int64 pID_PROC, Int64 pID_OPERATION, string pNAME_RESOURCE, string pUNIT_MEASURE)
        {
            // Returns the average of one named resource across a whole operation as four-decimal
            // text. Unlike the parameter version it takes no object id, and it matches the pairs
            // from StringListNonSumResourceOfOperationRun.
            Double retValue = 0;
            SqlConnection Cmd_Connection = new SqlConnection(pConnectionString);

            SqlCommand MyCommand = new SqlCommand("valtavanSP_GET_AVG_NONSUM_RESOURCE_FOR_OPERATION", Cmd_Connection);
            MyCommand.CommandType = CommandType.StoredProcedure;

            MyCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            MyCommand.Parameters["@parID_RUN"].Value = ID_RUN;
            MyCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_PROC"].Value = pID_PROC;
            MyCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;
            // The resource name and unit are trimmed and cut to 500 and 150 characters. A null
            // name or unit throws NullReferenceException here.
            MyCommand.Parameters.Add(new SqlParameter("@NAME_RESOURCE", SqlDbType.VarChar, 500));
            MyCommand.Parameters["@NAME_RESOURCE"].Value = pNAME_RESOURCE.Trim();
            MyCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            MyCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE.Trim();

            MyCommand.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8,
                                                                    ParameterDirection.Output, false, 0, 0,
                                                                    "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                Cmd_Connection.Open();
                MyCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_AVG_NONSUM_PARAM_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {

                Cmd_Connection.Close();
            }

            // The cast needs a non-NULL double output. The formatted text follows the current
            // culture's decimal separator.
            retValue = (Double)MyCommand.Parameters["@parRETURN_VALUE"].Value;
            // return round 4 digital
            return string.Format("{0:f4}", retValue);

        }





        // subfunction for GET_MAX_NONSUM_PARAM_FOR_OPERATION
        public static string GET_MAX_NONSUM_PARAM_FOR_OPERATION(String pConnectionString, String ID_RUN, Int64 pID_PROC, Int64 pID_OPERATION, Int64 pID_OBJECT, string pNAME_PARAM, string pUNIT_MEASURE)
        {
            // Returns the maximum of one named parameter for one object in an operation, as
            // four-decimal text. It has the same inputs, trimming and failure behaviour as
            // GET_AVG_NONSUM_PARAM_FOR_OPERATION.
            Double retValue = 0;
            SqlConnection Cmd_Connection = new SqlConnection(pConnectionString);

            SqlCommand MyCommand = new SqlCommand("valtavanSP_GET_MAX_NONSUM_PARAM_FOR_OBJECT_OPERATION", Cmd_Connection);
            MyCommand.CommandType = CommandType.StoredProcedure;

            MyCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            MyCommand.Parameters["@parID_RUN"].Value = ID_RUN;
            MyCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_PROC"].Value = pID_PROC;
            MyCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;
            MyCommand.Parameters.Add(new SqlParameter("@ID_OBJECT", SqlDbType.BigInt, 8));
            // The object id comes from StringListObjectOperationForNonSumParamRun, and the name
            // and unit from StringListNonSumParamForObjectOfOperationRun.
            MyCommand.Parameters["@ID_OBJECT"].Value = pID_OBJECT;
            MyCommand.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
            MyCommand.Parameters["@NAME_PARAM"].Value = pNAME_PARAM.Trim();
            MyCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            MyCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE.Trim();

            MyCommand.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8,
                                                                    ParameterDirection.Output, false, 0, 0,
                                                                    "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                Cmd_Connection.Open();
                MyCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_MAX_NONSUM_PARAM_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {

                Cmd_Connection.Close();
            }

            // For example, a maximum of 7 is returned as "7.0000". A NULL output makes this cast
            // throw InvalidCastException.
            retValue = (Double)MyCommand.Parameters["@parRETURN_VALUE"].Value;
            // return round 4 digital
            return string.Format("{0:f4}", retValue);

        }

        // subfunction for GET_MAX_NONSUM_RESOURCE_FOR_OPERATION
        public static string GET_MAX_NONSUM_RESOURCE_FOR_OPERATION(String pConnectionString, String ID_RUN, Int64 pID_PROC, Int64 pID_OPERATION, string pNAME_RESOURCE, string pUNIT_MEASURE)
        {
            // Returns the maximum of one named resource over a whole operation as four-decimal
            // text. No object id is sent.
            Double retValue = 0;
            SqlConnection Cmd_Connection = new SqlConnection(pConnectionString);

            SqlCommand MyCommand = new SqlCommand("valtavanSP_GET_MAX_NONSUM_RESOURCE_FOR_OPERATION", Cmd_Connection);
            MyCommand.CommandType = CommandType.StoredProcedure;

            MyCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            MyCommand.Parameters["@parID_RUN"].Value = ID_RUN;
            MyCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_PROC"].Value = pID_PROC;
            MyCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;
            MyCommand.Parameters.Add(new SqlParameter("@NAME_RESOURCE", SqlDbType.VarChar, 500));
            // Trimming here makes names with stray spaces from the list string still match.
            MyCommand.Parameters["@NAME_RESOURCE"].Value = pNAME_RESOURCE.Trim();
            MyCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            MyCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE.Trim();

            MyCommand.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8,
                                                                    ParameterDirection.Output, false, 0, 0,
                                                                    "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                Cmd_Connection.Open();
                MyCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_MAX_NONSUM_PARAM_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {

                Cmd_Connection.Close();
            }

            // The returned text uses the current culture's decimal separator, so callers parsing
            // it back must use that same culture.
            retValue = (Double)MyCommand.Parameters["@parRETURN_VALUE"].Value;
            // return round 4 digital
            return string.Format("{0:f4}", retValue);

        }



        // subfunction for GET_MIN_MOMENT_PARAM_FOR_OPERATION
        public static string GET_MIN_NONSUM_PARAM_FOR_OPERATION(String pConnectionString, String ID_RUN, Int64 pID_PROC, Int64 pID_OPERATION, Int64 pID_OBJECT, string pNAME_PARAM, string pUNIT_MEASURE)
        {
            // Returns the minimum of one named parameter for one object in an operation, as
            // four-decimal text, through the same call sequence as the average and maximum
            // methods.
            Double retValue = 0;
            SqlConnection Cmd_Connection = new SqlConnection(pConnectionString);

            SqlCommand MyCommand = new SqlCommand("valtavanSP_GET_MIN_NONSUM_PARAM_FOR_OBJECT_OPERATION", Cmd_Connection);
            MyCommand.CommandType = CommandType.StoredProcedure;

            MyCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            MyCommand.Parameters["@parID_RUN"].Value = ID_RUN;
            MyCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_PROC"].Value = pID_PROC;
            MyCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;
            MyCommand.Parameters.Add(new SqlParameter("@ID_OBJECT", SqlDbType.BigInt, 8));
            // The object id narrows the minimum to that one object's values.
            MyCommand.Parameters["@ID_OBJECT"].Value = pID_OBJECT;
            MyCommand.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
            MyCommand.Parameters["@NAME_PARAM"].Value = pNAME_PARAM.Trim();
            MyCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            MyCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE.Trim();

            MyCommand.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8,
                                                                    ParameterDirection.Output, false, 0, 0,
                                                                    "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                Cmd_Connection.Open();
                MyCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_MIN_NONSUM_PARAM_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {

                Cmd_Connection.Close();
            }

            // A minimum of -0.00004 formats as "-0.0000" under f4. A NULL output throws
            // InvalidCastException at the cast.
            retValue = (Double)MyCommand.Parameters["@parRETURN_VALUE"].Value;
            // return round 4 digital
            return string.Format("{0:f4}", retValue);

        }


        // subfunction for GET_MIN_NONSUM_RESOURCE_FOR_OPERATION
        public static string GET_MIN_NONSUM_RESOURCE_FOR_OPERATION(String pConnectionString, String ID_RUN, Int64 pID_PROC, Int64 pID_OPERATION, string pNAME_RESOURCE, string pUNIT_MEASURE)
        {
            // Returns the minimum of one named resource for an operation as four-decimal text.
            // Only run, process, operation, name and unit are sent, with no object id.
            Double retValue = 0;
            SqlConnection Cmd_Connection = new SqlConnection(pConnectionString);

            SqlCommand MyCommand = new SqlCommand("valtavanSP_GET_MIN_NONSUM_RESOURCE_FOR_OBJECT_OPERATION", Cmd_Connection);
            MyCommand.CommandType = CommandType.StoredProcedure;

            MyCommand.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            MyCommand.Parameters["@parID_RUN"].Value = ID_RUN;
            MyCommand.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_PROC"].Value = pID_PROC;
            MyCommand.Parameters.Add(new SqlParameter("@parID_OPERATION", SqlDbType.BigInt, 8));
            MyCommand.Parameters["@parID_OPERATION"].Value = pID_OPERATION;
            MyCommand.Parameters.Add(new SqlParameter("@NAME_RESOURCE", SqlDbType.VarChar, 500));
            // As in the other resource methods, a null name or unit fails at Trim before the
            // connection opens.
            MyCommand.Parameters["@NAME_RESOURCE"].Value = pNAME_RESOURCE.Trim();
            MyCommand.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            MyCommand.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE.Trim();

            MyCommand.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8,
                                                                    ParameterDirection.Output, false, 0, 0,
                                                                    "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                Cmd_Connection.Open();
                MyCommand.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_MIN_NONSUM_PARAM_FOR_OPERATION error. " + ex.Message);
            }
            finally
            {

                Cmd_Connection.Close();
            }

            // A non-NULL double is required. The result is text rounded to four places in the
            // current culture, for example 0.12345 becomes "0.1235" or "0,1235".
            retValue = (Double)MyCommand.Parameters["@parRETURN_VALUE"].Value;
            // return round 4 digital
            return string.Format("{0:f4}", retValue);

        }



        #endregion



    } // END CLASS
}

/*
 * Each public static method here writes or changes one row in a SQL Server database by running a
 * named stored procedure and returns the integer the procedure puts in its @parRETURN_COD output
 * parameter. Every method follows the same steps. It builds a fresh connection and command, adds
 * typed parameters filled from an entity object or from plain arguments, then opens the
 * connection, runs the command, closes it in a finally block, and unboxes the output value. The
 * methods share no fields or static state, so the order of calls is left entirely to the callers
 * and to the stored procedures. A SqlException from any step is rethrown as an
 * ApplicationException whose message starts with the method name.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml.XPath;


namespace GaldaZa
{
    public partial class WriteBD
    {

        #region "Занесение в БД "

        //***************************************************** Структура организации
        //Занесение подразделения в БД
        public static int INSERT_UNIT(string pConnectionString, CL_UNIT pCL_UNIT)
        {
            // Starts at 0, but this value is never returned as is: the method either throws before
            // the assignment below or replaces it with the procedure's output.
            Int32 returnCOD = default(Int32);
            // A new connection is created on every call, and the caller's connection string is
            // used unchanged, so each insert runs in its own connection with no transaction
            // spanning several calls.
            var connection = new System.Data.SqlClient.SqlConnection(pConnectionString);
            // The command text is only the procedure name; with CommandType.StoredProcedure the
            // parameters below are bound by name, so their names must match the procedure's
            // declared parameters exactly.
            var command = new System.Data.SqlClient.SqlCommand("valtavanSP_INSERT_UNIT", connection);
            command.CommandType = CommandType.StoredProcedure;

            // For fixed-length types such as BigInt, SqlParameter ignores the size argument, so
            // the 8 here has no effect on what is sent.
            command.Parameters.Add(new SqlParameter("@parID_UNIT", SqlDbType.BigInt, 8));
            command.Parameters["@parID_UNIT"].Value = pCL_UNIT.propID_UNIT;

            // For VarChar the size is the most data sent, so a longer string is cut before it
            // reaches the server; for example, a 1200-character full name arrives as its first
            // 1000 characters.
            command.Parameters.Add(new SqlParameter("@parFULL_NAME", SqlDbType.VarChar, 1000));
            command.Parameters["@parFULL_NAME"].Value = pCL_UNIT.propFULL_NAME;

            command.Parameters.Add(new SqlParameter("@parSHORT_NAME", SqlDbType.VarChar, 300));
            command.Parameters["@parSHORT_NAME"].Value = pCL_UNIT.propSHORT_NAME;

            // Sent as DateTime, so the procedure receives the date and time portions of the value.
            command.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            command.Parameters["@parDATE_CREATE"].Value = pCL_UNIT.propDATE_CREATE;

            command.Parameters.Add(new SqlParameter("@parDESCRIPT", SqlDbType.VarChar, 1500));
            command.Parameters["@parDESCRIPT"].Value = pCL_UNIT.propDESCRIPT;

            command.Parameters.Add(new SqlParameter("@parUNIT_FUNCT", SqlDbType.VarChar, 1000));
            command.Parameters["@parUNIT_FUNCT"].Value = pCL_UNIT.propUNIT_FUNCT;

            // Built with the long constructor: Int type, Output direction, not nullable, no
            // precision or scale, source column RETURN_COD and a null starting value. The
            // procedure must assign it, because its value is read back after execution.
            command.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                // Open is inside the try block, so a SqlException raised while connecting is
                // wrapped the same way as one raised by the procedure itself.
                connection.Open();
                // The affected-row count returned by ExecuteNonQuery is discarded; the caller
                // learns the outcome only from the output code.
                command.ExecuteNonQuery();
            }
            catch (SqlException exc)
            {
                // Only SqlException is converted, and only its message text is carried into the
                // new exception; other exception types pass through unchanged, and in either case
                // no return code is produced.
                throw new System.ApplicationException("INSERT_UNIT error. " + exc.Message);
            }
            finally
            {
                // Runs on success and on failure alike; output parameter values stay on the
                // command object after the connection is closed, which is why they can be read
                // afterwards.
                connection.Close();
            }
            // This is an unboxing cast outside the try block: if the procedure leaves the output
            // as NULL, Value is DBNull and the cast throws InvalidCastException, and that
            // exception is not wrapped.
            returnCOD = (Int32)command.Parameters["@parRETURN_COD"].Value;
            return returnCOD;
        }

        //***************************************************** Структура организации
        //Занесение подразделения в БД
        public static int INSERT_DEPARTMENT(string pConnectionString, CL_DEPARTMENT pCL_DEPARTMENT)
        {
            Int32 returnCOD = default(Int32);
            var connection = new System.Data.SqlClient.SqlConnection(pConnectionString);
            // Same flow as INSERT_UNIT, but it calls the department procedure and takes its values
            // from a CL_DEPARTMENT object.
            var command = new System.Data.SqlClient.SqlCommand("valtavanSP_INSERT_DEPARTMENT", connection);
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add(new SqlParameter("@parID_DEPARTMENT", SqlDbType.BigInt, 8));
            command.Parameters["@parID_DEPARTMENT"].Value = pCL_DEPARTMENT.propID_DEPARTMENT;

            // The department's long name is sent under @parLNAME, so values longer than 1000
            // characters are cut.
            command.Parameters.Add(new SqlParameter("@parLNAME", SqlDbType.VarChar, 1000));
            command.Parameters["@parLNAME"].Value = pCL_DEPARTMENT.propLNAME;

            command.Parameters.Add(new SqlParameter("@parSHORT_NAME", SqlDbType.VarChar, 300));
            command.Parameters["@parSHORT_NAME"].Value = pCL_DEPARTMENT.propSHORT_NAME;

            // The department code is limited to 150 characters when sent; anything longer is cut
            // before it reaches the procedure.
            command.Parameters.Add(new SqlParameter("@parKOD_DEPARTMENT", SqlDbType.VarChar, 150));
            command.Parameters["@parKOD_DEPARTMENT"].Value = pCL_DEPARTMENT.propKOD_DEPARTMENT;

            // The foreign key is passed straight from the object, so any check that the referenced
            // order row exists can only happen inside the procedure.
            command.Parameters.Add(new SqlParameter("@parFK_ID_NUMBER_ORDER", SqlDbType.BigInt, 8));
            command.Parameters["@parFK_ID_NUMBER_ORDER"].Value = pCL_DEPARTMENT.propFK_ID_NUMBER_ORDER;

            command.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            command.Parameters["@parDATE_CREATE"].Value = pCL_DEPARTMENT.propDATE_CREATE;

            command.Parameters.Add(new SqlParameter("@parDESCRIPT", SqlDbType.VarChar, 1500));
            command.Parameters["@parDESCRIPT"].Value = pCL_DEPARTMENT.propDESCRIPT;



            command.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            catch (SqlException exc)
            {
                // The INSERT_DEPARTMENT prefix tells callers which of these wrappers failed,
                // because the underlying message alone does not name the C# method.
                throw new System.ApplicationException("INSERT_DEPARTMENT error. " + exc.Message);
            }
            finally
            {
                connection.Close();
            }
            returnCOD = (Int32)command.Parameters["@parRETURN_COD"].Value;
            return returnCOD;
        }

        //***************************************************** Структура организации
        //Занесение должности в БД
        public static int INSERT_POST(string pConnectionString, CL_POST pCL_POST)
        {
            Int32 returnCOD = default(Int32);
            var connection = new System.Data.SqlClient.SqlConnection(pConnectionString);
            // Same flow again, for a CL_POST object; compared with the unit and department inserts
            // it adds a vacancy count and a status.
            var command = new System.Data.SqlClient.SqlCommand("valtavanSP_INSERT_POST", connection);
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add(new SqlParameter("@parID_POST", SqlDbType.BigInt, 8));
            command.Parameters["@parID_POST"].Value = pCL_POST.propID_POST;

            // The post code gets a 100-character limit, which is shorter than the department
            // code's 150.
            command.Parameters.Add(new SqlParameter("@parKOD_POST", SqlDbType.VarChar, 100));
            command.Parameters["@parKOD_POST"].Value = pCL_POST.propKOD_POST;

            command.Parameters.Add(new SqlParameter("@parNAME_POST", SqlDbType.VarChar, 1000));
            command.Parameters["@parNAME_POST"].Value = pCL_POST.propNAME_POST;

            command.Parameters.Add(new SqlParameter("@parSHORT_NAME_POST", SqlDbType.VarChar, 500));
            command.Parameters["@parSHORT_NAME_POST"].Value = pCL_POST.propSHORT_NAME_POST;

            command.Parameters.Add(new SqlParameter("@parFK_ID_NUMBER_ORDER", SqlDbType.BigInt, 8));
            command.Parameters["@parFK_ID_NUMBER_ORDER"].Value = pCL_POST.propFK_ID_NUMBER_ORDER;

            command.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            command.Parameters["@parDATE_CREATE"].Value = pCL_POST.propDATE_CREATE;

            // Int parameters have a fixed size of 4 bytes, so the size argument does not limit
            // these values the way VarChar sizes do.
            command.Parameters.Add(new SqlParameter("@parNUMBER_VACANCY", SqlDbType.Int, 4));
            command.Parameters["@parNUMBER_VACANCY"].Value = pCL_POST.propNUMBER_VACANCY;

            // The status is sent as a plain int; this method does not check the value, so any
            // meaning or allowed range is left to the procedure.
            command.Parameters.Add(new SqlParameter("@parSTATUS", SqlDbType.Int, 4));
            command.Parameters["@parSTATUS"].Value = pCL_POST.propSTATUS;

            command.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            catch (SqlException exc)
            {
                throw new System.ApplicationException("INSERT_POST error. " + exc.Message);
            }
            finally
            {
                connection.Close();
            }
            returnCOD = (Int32)command.Parameters["@parRETURN_COD"].Value;
            return returnCOD;
        }

        //***************************************************** Моделирование
        //Занесение Заголовка Моделирования
        public static int INSERT_MODELING_HEAD(string pConnectionString, Cl_MODELING_HEAD pMODELING_HEAD, string PLAN_PROCESS, string PLAN_CENTER)
        {
            // Stores the header for one modeling run. Most fields come from the Cl_MODELING_HEAD
            // object, but the two large plan texts arrive as separate string arguments.
            Int32 returnCOD = default(Int32);
            var connection = new System.Data.SqlClient.SqlConnection(pConnectionString);
            var command = new System.Data.SqlClient.SqlCommand("valtavanSP_INSERT_MODELING_HEAD", connection);
            command.CommandType = CommandType.StoredProcedure;

            // The run's date-time is sent as a string of at most 15 characters, not as a DateTime.
            // The modeling methods below pass their own date-time string under the same parameter
            // name and size.
            command.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
            command.Parameters["@parDATE_TIME"].Value = pMODELING_HEAD.propDATE_TIME;

            command.Parameters.Add(new SqlParameter("@parNUMBER_EVENT", SqlDbType.Int, 4));
            command.Parameters["@parNUMBER_EVENT"].Value = pMODELING_HEAD.propNUMBER_EVENT;

            command.Parameters.Add(new SqlParameter("@parPERIOD", SqlDbType.Int, 4));
            command.Parameters["@parPERIOD"].Value = pMODELING_HEAD.propPERIOD;

            command.Parameters.Add(new SqlParameter("@parSTRING_EVENT", SqlDbType.VarChar, 1000));
            command.Parameters["@parSTRING_EVENT"].Value = pMODELING_HEAD.propSTRING_EVENT;

            // The NVarChar size of 300000000 characters is the only cap on the plan text, so any
            // plan string of a realistic length is sent whole and as Unicode.
            command.Parameters.Add(new SqlParameter("@parPLAN_PROCESS_MODEL", SqlDbType.NVarChar, 300000000));
            command.Parameters["@parPLAN_PROCESS_MODEL"].Value = PLAN_PROCESS;

            command.Parameters.Add(new SqlParameter("@parTYPE_STREAM", SqlDbType.Int, 4));
            command.Parameters["@parTYPE_STREAM"].Value = pMODELING_HEAD.propTYPE_STREAM;

            // The value comes from the PLAN_CENTER argument rather than from the header object, so
            // the caller chooses what text is stored here.
            command.Parameters.Add(new SqlParameter("@parPLAN_CENTER", SqlDbType.NVarChar, 300000000));
            command.Parameters["@parPLAN_CENTER"].Value =  PLAN_CENTER;

            command.Parameters.Add(new SqlParameter("@parSIGN_UNIT_TIME", SqlDbType.Int, 4));
            command.Parameters["@parSIGN_UNIT_TIME"].Value = pMODELING_HEAD.propSIGN_UNIT_TIME;

            // The parameter name and the property name differ: the procedure's
            // @parID_START_EVENT_TOTAL_PROCESS is filled from propID_START_EVENT.
            command.Parameters.Add(new SqlParameter("@parID_START_EVENT_TOTAL_PROCESS", SqlDbType.BigInt, 8));
            command.Parameters["@parID_START_EVENT_TOTAL_PROCESS"].Value = pMODELING_HEAD.propID_START_EVENT;

            command.Parameters.Add(new SqlParameter("@parMARK_RUN", SqlDbType.Int, 4));
            command.Parameters["@parMARK_RUN"].Value = pMODELING_HEAD.propMARK_RUN;

            command.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            catch (SqlException exc)
            {
                // As in the other wrappers, the procedure's output is read only when this rethrow
                // does not happen.
                throw new System.ApplicationException("INSERT_MODELING_HEAD error. " + exc.Message);
            }
            finally
            {
                connection.Close();
            }
            returnCOD = (Int32)command.Parameters["@parRETURN_COD"].Value;
            return returnCOD;
        }

        //***************************************************** Моделирование
        //Занесение должности для прогона моделирования
        public static int INSERT_MODELING_POST_FOR_RUN(string pConnectionString, string pDATE_TIME, Int64 pID_POST, string pNAME_POST, int pNUMBER_VACANCY)
        {
            // Records one post taking part in a modeling run. Instead of an entity object it takes
            // four separate arguments, which are bound in the order shown.
            Int32 returnCOD = default(Int32);
            var connection = new System.Data.SqlClient.SqlConnection(pConnectionString);
            var command = new System.Data.SqlClient.SqlCommand("valtavanSP_INSERT_MODELING_POST_FOR_RUN", connection);
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
            command.Parameters["@parDATE_TIME"].Value = pDATE_TIME;

            // The post's id goes under @parFK_ID_POST, so here it acts as a foreign key to a post
            // row and not as this row's own key.
            command.Parameters.Add(new SqlParameter("@parFK_ID_POST", SqlDbType.BigInt, 8));
            command.Parameters["@parFK_ID_POST"].Value = pID_POST;

            // The pNAME_POST argument fills the short-name parameter, so a name longer than 500
            // characters is cut before sending.
            command.Parameters.Add(new SqlParameter("@parSHORT_NAME_POST", SqlDbType.VarChar, 500));
            command.Parameters["@parSHORT_NAME_POST"].Value = pNAME_POST;

            command.Parameters.Add(new SqlParameter("@parNUMBER_VACANCY", SqlDbType.Int, 4));
            command.Parameters["@parNUMBER_VACANCY"].Value = pNUMBER_VACANCY;

            command.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            catch (SqlException exc)
            {
                throw new System.ApplicationException("INSERT_MODELING_POST_FOR_RUN error. " + exc.Message);
            }
            finally
            {
                connection.Close();
            }
            returnCOD = (Int32)command.Parameters["@parRETURN_COD"].Value;
            return returnCOD;
        }

        //***************************************************** Моделирование
        //Занесение в БД данных моделирования
        public static int INSERT_MODELING_DATA(string pConnectionString    , Cl_MODELING_DATA pMODELING_DATA)
        {
            // Writes one modeling data row taken from a Cl_MODELING_DATA object. It pairs the ids
            // of a role, a process and an event with their names and with integer timing values.
            Int32 returnCOD = default(Int32);
            var connection = new System.Data.SqlClient.SqlConnection(pConnectionString);
            var command = new System.Data.SqlClient.SqlCommand("valtavanSP_INSERT_MODELING_DATA", connection);
            command.CommandType = CommandType.StoredProcedure;
            // Unlike the other methods, this one has no blank line between setting the command
            // type and adding the first parameter; the flow is otherwise the same.
            command.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
            command.Parameters["@parDATE_TIME"].Value = pMODELING_DATA.propDATE_TIME;

            command.Parameters.Add(new SqlParameter("@parID_ROLE", SqlDbType.BigInt, 8));
            command.Parameters["@parID_ROLE"].Value = pMODELING_DATA.propID_ROLE;

            command.Parameters.Add(new SqlParameter("@parNAME_ROLE", SqlDbType.VarChar, 500));
            command.Parameters["@parNAME_ROLE"].Value = pMODELING_DATA.propNAME_ROLE;

            command.Parameters.Add(new SqlParameter("@parITEM_RES", SqlDbType.Int, 4));
            command.Parameters["@parITEM_RES"].Value = pMODELING_DATA.propITEM_RES;

            command.Parameters.Add(new SqlParameter("@parNAME_PROC", SqlDbType.VarChar, 1000));
            command.Parameters["@parNAME_PROC"].Value = pMODELING_DATA.propNAME_PROC;

            command.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            command.Parameters["@parID_PROC"].Value = pMODELING_DATA.propID_PROC;

            command.Parameters.Add(new SqlParameter("@parNAME_EVENT", SqlDbType.VarChar, 1000));
            command.Parameters["@parNAME_EVENT"].Value = pMODELING_DATA.propNAME_EVENT;

            command.Parameters.Add(new SqlParameter("@parID_EVENT", SqlDbType.BigInt, 8));
            command.Parameters["@parID_EVENT"].Value = pMODELING_DATA.propID_EVENT;

            // The size argument 4 does not matter here, because Int is a fixed-length type.
            command.Parameters.Add(new SqlParameter("@parH_KOD", SqlDbType.Int,   4));
            command.Parameters["@parH_KOD"].Value = pMODELING_DATA.propH_KOD;

            command.Parameters.Add(new SqlParameter("@parINT_TIME", SqlDbType.Int, 4));
            command.Parameters["@parINT_TIME"].Value = pMODELING_DATA.propINT_TIME;

            // The kind of event is sent with a 20-character limit, the tightest string limit in
            // this method.
            command.Parameters.Add(new SqlParameter("@parKIND_EVENT", SqlDbType.VarChar, 20));
            command.Parameters["@parKIND_EVENT"].Value = pMODELING_DATA.propKIND_EVENT;

            command.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            catch (SqlException exc)
            {
                throw new System.ApplicationException("INSERT_MODELING_DATA error. " + exc.Message);
            }
            finally
            {
                connection.Close();
            }
            returnCOD = (Int32)command.Parameters["@parRETURN_COD"].Value;
            return returnCOD;
        }

        //***************************************************** Моделирование
        //Занесение в БД данных для анимации
        public static int INSERT_MODELING_TIME_LINE(string pConnectionString, string DATE_TIME, int TIME_POINT, long ID_ROLE, int BUSY_RES, int EVENT_TAIL, string xml_Queue)
        {
            // Stores one point of a modeling time line, built entirely from plain arguments. Each
            // call sends one role's busy resources and event tail at one time point, together with
            // a queue snapshot given as an XML string.
            Int32 returnCOD = default(Int32);
            var connection = new System.Data.SqlClient.SqlConnection(pConnectionString);
            var command = new System.Data.SqlClient.SqlCommand("valtavanSP_INSERT_MODELING_TIME_LINE", connection);
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
            command.Parameters["@parDATE_TIME"].Value = DATE_TIME;

            // TIME_POINT and the other int arguments go through unchanged; this method does not
            // check whether they are in any range.
            command.Parameters.Add(new SqlParameter("@parTIME_POINT", SqlDbType.Int, 4));
            command.Parameters["@parTIME_POINT"].Value = TIME_POINT;

            command.Parameters.Add(new SqlParameter("@parID_ROLE", SqlDbType.BigInt, 8));
            command.Parameters["@parID_ROLE"].Value = ID_ROLE;

            command.Parameters.Add(new SqlParameter("@parBUSY_RES", SqlDbType.Int, 4));
            command.Parameters["@parBUSY_RES"].Value = BUSY_RES;

            command.Parameters.Add(new SqlParameter("@parEVENT_TAIL", SqlDbType.Int, 4));
            command.Parameters["@parEVENT_TAIL"].Value = EVENT_TAIL;

            // The queue XML is passed as a plain string; nothing here parses or validates it, and
            // with the very large NVarChar size it is sent as Unicode, not cut.
            command.Parameters.Add(new SqlParameter("@parXML_QUEUE", SqlDbType.NVarChar, 300000000));
            command.Parameters["@parXML_QUEUE"].Value = xml_Queue;


            command.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            catch (SqlException exc)
            {
                // Because every call opens and closes its own connection, a failure at one time
                // point leaves the points written by earlier calls already in the database.
                throw new System.ApplicationException("INSERT_MODELING_TIME_LINE error. " + exc.Message);
            }
            finally
            {
                connection.Close();
            }
            returnCOD = (Int32)command.Parameters["@parRETURN_COD"].Value;
            return returnCOD;
        }

        //***************************************************** Структура организации
        //Занесение назначения на должность в БД
        public static int INSERT_EMPLOYEE(string pConnectionString, CL_EMPLOYEE pCL_EMPLOYEE)
        {
            // Writes a post assignment from a CL_EMPLOYEE object. It links a post, a person, a
            // status and a base document by their ids, and records a creation date.
            Int32 returnCOD = default(Int32);
            var connection = new System.Data.SqlClient.SqlConnection(pConnectionString);
            var command = new System.Data.SqlClient.SqlCommand("valtavanSP_INSERT_EMPLOYEE", connection);
            command.CommandType = CommandType.StoredProcedure;

            command.Parameters.Add(new SqlParameter("@parID_EMPLOYEE", SqlDbType.BigInt, 8));
            command.Parameters["@parID_EMPLOYEE"].Value = pCL_EMPLOYEE.propID_EMPLOYEE;

            // The four foreign-key ids are copied straight from the object; whether they must
            // point to existing rows is decided in the database.
            command.Parameters.Add(new SqlParameter("@parFK_ID_POST", SqlDbType.BigInt, 8));
            command.Parameters["@parFK_ID_POST"].Value = pCL_EMPLOYEE.propFK_ID_POST;

            command.Parameters.Add(new SqlParameter("@parFK_ID_PERSON", SqlDbType.BigInt, 8));
            command.Parameters["@parFK_ID_PERSON"].Value = pCL_EMPLOYEE.propFK_ID_PERSON;

            command.Parameters.Add(new SqlParameter("@parFK_ID_STATUS", SqlDbType.BigInt, 8));
            command.Parameters["@parFK_ID_STATUS"].Value = pCL_EMPLOYEE.propFK_ID_STATUS;

            command.Parameters.Add(new SqlParameter("@parFK_ID_DOC_BASE", SqlDbType.BigInt, 8));
            command.Parameters["@parFK_ID_DOC_BASE"].Value = pCL_EMPLOYEE.propFK_ID_DOC_BASE;

            // The creation date is the last input; the only other parameter added is the output
            // code.
            command.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            command.Parameters["@parDATE_CREATE"].Value = pCL_EMPLOYEE.propDATE_CREATE;



            command.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            catch (SqlException exc)
            {
                // The INSERT_EMPLOYEE prefix separates this failure from UPDATA_EMPLOYEE, which
                // sends exactly the same parameters to a different procedure.
                throw new System.ApplicationException("INSERT_EMPLOYEE error. " + exc.Message);
            }
            finally
            {
                connection.Close();
            }
            returnCOD = (Int32)command.Parameters["@parRETURN_COD"].Value;
            return returnCOD;
        }

        //***************************************************** Структура организации
        //Изменение назначения на должность в БД
        public static int UPDATA_EMPLOYEE(string pConnectionString, CL_EMPLOYEE pCL_EMPLOYEE)
        {
            // Sends the same six parameters as INSERT_EMPLOYEE, taken from the same kind of
            // object, to the UPDATA procedure. The only other differences are the procedure name
            // and the error prefix.
            Int32 returnCOD = default(Int32);
            var connection = new System.Data.SqlClient.SqlConnection(pConnectionString);
            var command = new System.Data.SqlClient.SqlCommand("valtavanSP_UPDATA_EMPLOYEE", connection);
            command.CommandType = CommandType.StoredProcedure;

            // The employee id is sent in the same way as in the insert; how the procedure uses it
            // to find or change a row is decided in the database.
            command.Parameters.Add(new SqlParameter("@parID_EMPLOYEE", SqlDbType.BigInt, 8));
            command.Parameters["@parID_EMPLOYEE"].Value = pCL_EMPLOYEE.propID_EMPLOYEE;

            command.Parameters.Add(new SqlParameter("@parFK_ID_POST", SqlDbType.BigInt, 8));
            command.Parameters["@parFK_ID_POST"].Value = pCL_EMPLOYEE.propFK_ID_POST;

            command.Parameters.Add(new SqlParameter("@parFK_ID_PERSON", SqlDbType.BigInt, 8));
            command.Parameters["@parFK_ID_PERSON"].Value = pCL_EMPLOYEE.propFK_ID_PERSON;

            command.Parameters.Add(new SqlParameter("@parFK_ID_STATUS", SqlDbType.BigInt, 8));
            command.Parameters["@parFK_ID_STATUS"].Value = pCL_EMPLOYEE.propFK_ID_STATUS;

            command.Parameters.Add(new SqlParameter("@parFK_ID_DOC_BASE", SqlDbType.BigInt, 8));
            command.Parameters["@parFK_ID_DOC_BASE"].Value = pCL_EMPLOYEE.propFK_ID_DOC_BASE;

            command.Parameters.Add(new SqlParameter("@parDATE_CREATE", SqlDbType.DateTime, 8));
            command.Parameters["@parDATE_CREATE"].Value = pCL_EMPLOYEE.propDATE_CREATE;



            // As in every method here, a call counts as successful only once this output is set to
            // an int; a NULL output ends in the cast failure described above.
            command.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));

            try
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            catch (SqlException exc)
            {
                // The UPDATA_EMPLOYEE prefix is the only thing in the error message that shows the
                // update path failed rather than the insert path.
                throw new System.ApplicationException("UPDATA_EMPLOYEE error. " + exc.Message);
            }
            finally
            {
                connection.Close();
            }
            // The code is returned to the caller unchanged; this method gives no meaning to
            // particular values.
            returnCOD = (Int32)command.Parameters["@parRETURN_COD"].Value;
            return returnCOD;
        }

        

        #endregion
    }
}

/*
 * Computes summary figures of a named parameter or resource over a chain of processes in a
 * modeling run: minimum, maximum, average or plain sum. Each figure comes from a SQL Server stored
 * procedure and is returned as a string with four decimals. The chain-based parameter methods
 * first fetch the ordered process list between an input and an output event. They drop the leading
 * processes until one that accepts the input event, load the rest into a DataTable, and send it as
 * a table-valued parameter of type dbo.ProcRunType. Resource methods build that table from an
 * '='-separated string of process IDs, and token methods send only the run, name and unit. Each
 * call opens and closes its own connection, and the class keeps no fields, so the methods share no
 * state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace GaldaZa
{
    /// <summary>
    /// Holds only static methods. Each catches SqlException and rethrows it as ApplicationException
    /// with a method or procedure name in the message. Other exception types, such as
    /// InvalidCastException from a reader or a cast, pass through unwrapped.
    /// </summary>
    public class Cl_MODEL_SUM_PARAM_FOR_REPORT
    {
        //----------------------------------------------------------------------
        //Минимальное значение СУММ параметра для всей цепочки
        //----------------------------------------------------------------------
        public static string GET_MIN_SUM_PARAM_FOR_CHAIN(string pConnectionString, string ID_RUN, long ID_EVENT_IN, long ID_EVENT_OUT, string pNAME_PARAM, string pUNIT_MEASURE)
        {
            // Only prepares the filtered process list and formats the result. The minimum itself
            // is computed by valtavanSP_GET_MIN_SUM_PARAM_FOR_CHAIN on the server from the rows it
            // receives.
            double vREZ = 0.0;

            //-------------------------------------------------------------------
            //Получаем список ID процессов входим в цепочку та, от ID_EVENT_OUT 
            //до ID_EVENT_IN
            //-------------------------------------------------------------------
            List<CL_ID1_ID2> pListIdProc = GET_LIST_PROC_OF_MODELING_CHAIN(pConnectionString, ID_RUN, ID_EVENT_IN, ID_EVENT_OUT);

            //-------------------------------------------------------------------
            //Удаляем процессы, которые относятся к процессам ветки (B_input = 1) и 
            //лежат ДО процесса в котором есть вход ID_EVENT_IN
            //Score_Part_1
            //-------------------------------------------------------------------
            int i = 0;
            // pListIdProc_1 receives the tail of the chain list, starting at the first process
            // whose inputs contain ID_EVENT_IN. The flag i switches from 0 to 1 at that process,
            // and later processes are then added without any lookup. Example: chain [P10, P11,
            // P12] with inputs "5$7", "3$9" and "9", and ID_EVENT_IN = 9. P10 is skipped, P11
            // matches and is kept, and P12 is kept unchecked. If no process matches, the list
            // stays empty and an empty table is sent.
            List<CL_ID1_ID2> pListIdProc_1 = new List<CL_ID1_ID2>();
            String vSTR_ID_EVENT;
            String vSTR_INPUT_EVENT;
            int vIND_pos;
            foreach (CL_ID1_ID2 pIdProc in pListIdProc)
            {
                if (i == 0)
                {
                    // The event ID is turned into text because the inputs come back as one
                    // '$'-joined string. Both sides use Convert.ToString on a long, so the same
                    // number yields the same digits.
                    vSTR_ID_EVENT = Convert.ToString(ID_EVENT_IN);
                    vSTR_INPUT_EVENT = ListInputEventForProc(pConnectionString, pIdProc.propID1);
                    // Array.IndexOf compares whole tokens, so 9 does not match 19 or 90. An empty
                    // input string splits into one empty token and also gives -1.
                    vIND_pos = Array.IndexOf(vSTR_INPUT_EVENT.Split('$'), vSTR_ID_EVENT); //Если -1, то входа с таким IDEvent нет
                    if(vIND_pos == -1)
                        continue;
                    i = 1;
                }
                pListIdProc_1.Add(pIdProc);
            }
            //-------------------------------------------------------------------
            //Заполняем таблицу с информацией по процессам из цепочки
            //-------------------------------------------------------------------
            DataTable vTableListProcRun = new DataTable();
            // A DataTable sent as a table-valued parameter is mapped to the server type's columns
            // by position. The order ID_PROC then H_KOD, and the types long and int, must
            // therefore line up with dbo.ProcRunType.
            vTableListProcRun.Columns.Add("ID_PROC", typeof(long));
            vTableListProcRun.Columns.Add("H_KOD", typeof(int));
            vTableListProcRun.Clear();

            long vID_PROC;
            int vH_KOD;
            foreach (CL_ID1_ID2 vID1_ID2 in pListIdProc_1)
            {
                vID_PROC = vID1_ID2.propID1;
                // propID2 holds an Int32 read by the list method and widened to long, so narrowing
                // it back fits. A value outside the Int32 range would make Convert.ToInt32 throw
                // OverflowException.
                vH_KOD = Convert.ToInt32(vID1_ID2.propID2);
                // Rows keep chain order and any duplicates; nothing here sorts or deduplicates
                // them.
                vTableListProcRun.Rows.Add(vID_PROC, vH_KOD);
            }

            //-------------------------------------------------------------------
            //Вычисляем сумму параметра
            //-------------------------------------------------------------------
            SqlConnection conn = new SqlConnection(pConnectionString);
            // The finally block closes the connection on success and on failure. The output
            // parameter can still be read after the close because it is filled when
            // ExecuteNonQuery returns.
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_MIN_SUM_PARAM_FOR_CHAIN", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            // SqlClient cuts a string value to the declared Size when sending it. An ID_RUN longer
            // than 15 characters, a name longer than 500 or a unit longer than 150 therefore
            // reaches the procedure truncated.
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            cmd.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
            cmd.Parameters["@NAME_PARAM"].Value = pNAME_PARAM;
            cmd.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            cmd.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
            cmd.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
            cmd.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
            cmd.Parameters["@ProcRun"].Value = vTableListProcRun;
            // The procedure hands back its result through this float output parameter rather than
            // a result set, so ExecuteNonQuery is enough to run it.
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8, ParameterDirection.Output, false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                // Only the SqlException message text is carried over; the original exception is
                // not attached as InnerException, so its error number and stack are lost to
                // callers.
                throw new System.ApplicationException("GET_MIN_SUM_PARAM_FOR_CHAIN error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
            // The unboxing cast requires the procedure to set the output. If it is left as
            // DBNull.Value, the cast raises InvalidCastException, which is not caught here.
            vREZ = (double)cmd.Parameters["@parRETURN_VALUE"].Value;
            // The f4 format rounds to four decimals using the current culture's separator.
            // Example: 12.34567 becomes "12.3457", or "12,3457" under a culture with a decimal
            // comma.
            string vSTR_REZ = String.Format("{0:f4}", vREZ);
            return vSTR_REZ;
        }
        //----------------------------------------------------------------------
        //Максимальное знач
        //----------------------------------------------------------------------
        public static string GET_MAX_SUM_PARAM_FOR_CHAIN(string pConnectionString, string ID_RUN, long ID_EVENT_IN, long ID_EVENT_OUT, string pNAME_PARAM, string pUNIT_MEASURE)
        {
            // Mirrors GET_MIN_SUM_PARAM_FOR_CHAIN step for step; only the procedure name and error
            // text differ. A change to the filtering or table layout in one method is not seen by
            // the other.
            double vREZ = 0.0;

            //-------------------------------------------------------------------
            //Получаем список ID процессов входим в цепочку та, от ID_EVENT_OUT 
            //до ID_EVENT_IN
            //-------------------------------------------------------------------
            List<CL_ID1_ID2> pListIdProc = GET_LIST_PROC_OF_MODELING_CHAIN(pConnectionString, ID_RUN, ID_EVENT_IN, ID_EVENT_OUT);

            //-------------------------------------------------------------------
            //Удаляем процессы, которые относятся к процессам ветки (B_input = 1) и 
            //лежат ДО процесса в котором есть вход ID_EVENT_IN
            //Score_Part_1
            //-------------------------------------------------------------------
            int i = 0;
            // Applies the same prefix filter: keep the chain from the first process listing
            // ID_EVENT_IN among its inputs. Example: inputs "4", "9$11" and "2" with ID_EVENT_IN
            // 11 keep the second and third processes.
            List<CL_ID1_ID2> pListIdProc_1 = new List<CL_ID1_ID2>();
            String vSTR_ID_EVENT;
            String vSTR_INPUT_EVENT;
            int vIND_pos;
            foreach (CL_ID1_ID2 pIdProc in pListIdProc)
            {
                if (i == 0)
                {
                    vSTR_ID_EVENT = Convert.ToString(ID_EVENT_IN);
                    vSTR_INPUT_EVENT = ListInputEventForProc(pConnectionString, pIdProc.propID1);
                    // The split uses '$' to match the separator ListInputEventForProc writes
                    // between event IDs. Token order does not matter, only presence.
                    vIND_pos = Array.IndexOf(vSTR_INPUT_EVENT.Split('$'), vSTR_ID_EVENT); //Если -1, то входа с таким IDEvent нет
                    if (vIND_pos == -1)
                        continue;
                    i = 1;
                }
                pListIdProc_1.Add(pIdProc);
            }
            //-------------------------------------------------------------------
            //Заполняем таблицу с информацией по процессам из цепочки
            //-------------------------------------------------------------------
            DataTable vTableListProcRun = new DataTable();
            // Uses the same two-column layout as the MIN variant, ID_PROC then H_KOD, because the
            // server type is matched by position.
            vTableListProcRun.Columns.Add("ID_PROC", typeof(long));
            vTableListProcRun.Columns.Add("H_KOD", typeof(int));
            vTableListProcRun.Clear();

            long vID_PROC;
            int vH_KOD;
            foreach (CL_ID1_ID2 vID1_ID2 in pListIdProc_1)
            {
                vID_PROC = vID1_ID2.propID1;
                vH_KOD = Convert.ToInt32(vID1_ID2.propID2);
                vTableListProcRun.Rows.Add(vID_PROC, vH_KOD);
            }

            //-------------------------------------------------------------------
            //Вычисляем сумму параметра
            //-------------------------------------------------------------------
            SqlConnection conn = new SqlConnection(pConnectionString);
            // Only the procedure name differs from the MIN variant. The parameter names and sizes
            // are identical, so both procedures are called with the same signature.
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_MAX_SUM_PARAM_FOR_CHAIN", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            cmd.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
            cmd.Parameters["@NAME_PARAM"].Value = pNAME_PARAM;
            cmd.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            cmd.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
            cmd.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
            cmd.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
            cmd.Parameters["@ProcRun"].Value = vTableListProcRun;
            // The result again comes back only through @parRETURN_VALUE, so nothing is read from a
            // result set.
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8, ParameterDirection.Output, false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_MAX_SUM_PARAM_FOR_CHAIN error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
            // Formats to four decimals like the MIN variant. A DBNull output would fail this cast
            // in the same way.
            vREZ = (double)cmd.Parameters["@parRETURN_VALUE"].Value;
            string vSTR_REZ = String.Format("{0:f4}", vREZ);
            return vSTR_REZ;
        }
        //----------------------------------------------------------------------
        //Среднее значение СУММ параметра для всей цепочки
        //----------------------------------------------------------------------
        public static string GET_AVG_SUM_PARAM_FOR_CHAIN_FROM_XP(string pConnectionString, string ID_RUN, long ID_EVENT_IN, long ID_EVENT_OUT, string pNAME_PARAM, string pUNIT_MEASURE, DataTable par_dTableListProc)
        {
            // Does no chain lookup or filtering itself. The chain is defined entirely by
            // par_dTableListProc, which goes to valtavanSP_GET_AVG_SUM_PARAM_FOR_CHAIN as the
            // @ProcRun table-valued parameter.
            double vREZ = 0.0;
            SqlConnection conn = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_AVG_SUM_PARAM_FOR_CHAIN", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            cmd.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
            cmd.Parameters["@NAME_PARAM"].Value = pNAME_PARAM;
            cmd.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            cmd.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
            cmd.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
            cmd.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
            // The caller's table needs columns ID_PROC (long) and H_KOD (int) in that order, as
            // GET_AVG_SUM_PARAM_FOR_CHAIN builds it, since the server type is matched by position.
            cmd.Parameters["@ProcRun"].Value = par_dTableListProc;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8, ParameterDirection.Output, false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_MIN_SUM_PARAM_FOR_CHAIN error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
            // The average arrives as a float and is rounded to four decimals, e.g. 3.14159 gives
            // "3.1416".
            vREZ = (double)cmd.Parameters["@parRETURN_VALUE"].Value;
            string vSTR_REZ = String.Format("{0:f4}", vREZ);
            return vSTR_REZ;
        }
        //----------------------------------------------------------------------
        //Среднее значение СУММ параметра для всей цепочки
        //----------------------------------------------------------------------
        public static string GET_AVG_SUM_PARAM_FOR_CHAIN(string pConnectionString, string pID_RUN, long ID_EVENT_IN, long ID_EVENT_OUT, string pNAME_PARAM, string pUNIT_MEASURE)
        {
            //---------------------------------------------------------
            //Получаем список процессов модели. То есть в первой строке 
            //входной узел ID_EVENT_IN, а последней выходной ID_EVENT_OUT.
            //В результате, на вход к ID_EVENT_OUT приходят все процессы модели, 
            //так как не может быть цепочки проиесса которые не соединены с 
            //входным узлом 
            //---------------------------------------------------------
            List<CL_ID1_ID2> pListIdProc = GET_LIST_PROC_OF_MODELING_FOR_SUM_PARAM(pConnectionString, pID_RUN, ID_EVENT_IN, ID_EVENT_OUT);

            //-------------------------------------------------------------------
            //Удаляем процессы, которые относятся к процессам ветки (B_input = 1) и 
            //лежат ДО процесса в котором есть вход ID_EVENT_IN
            //Score_Part_2
            //-------------------------------------------------------------------
            int i = 0;
            // The list comes from GET_LIST_PROC_OF_MODELING_FOR_SUM_PARAM, which runs the same
            // stored procedure as GET_LIST_PROC_OF_MODELING_CHAIN. The filter below therefore sees
            // the same rows and trims them the same way as in the MIN and MAX methods.
            List<CL_ID1_ID2> pListIdProc_1 = new List<CL_ID1_ID2>();
            String vSTR_ID_EVENT;
            String vSTR_INPUT_EVENT;
            int vIND_pos;
            foreach (CL_ID1_ID2 pIdProc in pListIdProc)
            {
                if (i == 0)
                {
                    vSTR_ID_EVENT = Convert.ToString(ID_EVENT_IN);
                    // There is one lookup per process until the match. With 50 processes and the
                    // input event first on the 50th, this makes 50 calls to
                    // valtavanSP_LIST_INPUT_EVENT_FOR_CHECKLIST; if the first process already has
                    // it, only one.
                    vSTR_INPUT_EVENT = ListInputEventForProc(pConnectionString, pIdProc.propID1);
                    vIND_pos = Array.IndexOf(vSTR_INPUT_EVENT.Split('$'), vSTR_ID_EVENT); //Если -1, то входа с таким IDEvent нет
                    if (vIND_pos == -1)
                        continue;
                    i = 1;
                }
                pListIdProc_1.Add(pIdProc);
            }
            //-------------------------------------------------------------------
            //Записываем DataTable последовательность процессов модели
            //-------------------------------------------------------------------
            DataTable vTableListProcRun = new DataTable();
            // The table is built exactly as in the MIN and MAX variants. It is then handed to
            // GET_AVG_SUM_PARAM_FOR_CHAIN_FROM_XP, which performs the averaging call.
            vTableListProcRun.Columns.Add("ID_PROC", typeof(long));
            vTableListProcRun.Columns.Add("H_KOD", typeof(int));
            vTableListProcRun.Clear();

            long vID_PROC;
            int vH_KOD;
            foreach (CL_ID1_ID2 vID1_ID2 in pListIdProc_1)
            {
                vID_PROC = vID1_ID2.propID1;
                vH_KOD = Convert.ToInt32(vID1_ID2.propID2);
                vTableListProcRun.Rows.Add(vID_PROC, vH_KOD);
            }
            //-------------------------------------------------------------------
            //Вычисляем сумму параметра
            //-------------------------------------------------------------------
            return GET_AVG_SUM_PARAM_FOR_CHAIN_FROM_XP(pConnectionString, pID_RUN, ID_EVENT_IN, ID_EVENT_OUT, pNAME_PARAM, pUNIT_MEASURE, vTableListProcRun);
        }
        //---------------------------------------------------
        //Получаем сумму(среднее) параметра для маркера та 
        //процесса I_KOD вида "'myMarka' 0"
        //---------------------------------------------------
        public static string GET_AVG_SUM_PARAM_FOR_CHAIN_TOKEN(string pConnectionString, string ID_RUN, string pNAME_PARAM, string pUNIT_MEASURE)
        {
            // No process list is built or sent. The procedure receives only the run ID, parameter
            // name and unit, so it selects the processes that count from the run alone.
            double vREZ = 0.0;

            //-------------------------------------------------------------------
            //Вычисляем сумму параметра
            //-------------------------------------------------------------------
            SqlConnection conn = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_AVG_SUM_PARAM_FOR_CHAIN_TOKEN", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            cmd.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
            cmd.Parameters["@NAME_PARAM"].Value = pNAME_PARAM;
            cmd.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            cmd.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8, ParameterDirection.Output, false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("valtavanSP_GET_AVG_SUM_PARAM_FOR_CHAIN_TOKEN error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
            // As elsewhere, the output must be set by the procedure for this cast to succeed. The
            // value is rounded to four decimals in the current culture.
            vREZ = (double)cmd.Parameters["@parRETURN_VALUE"].Value;
            string vSTR_REZ = String.Format("{0:f4}", vREZ);
            return vSTR_REZ;
        }
        //----------------------------------------------------------------------
        //Сумму ресурса для процесса ROLL_PROC_CHAIN (ID1@ID2=ID1@ID2= ...=ID1@ID2) цепочки 
        //процессов (бп E_PROC_FRAGM) 
        //----------------------------------------------------------------------
        public static string GET_AVG_SUM_RESOURCE_OPERATION_FOR_CHAIN(string pConnectionString, string ID_RUN, string pNAME_RESOURCE, string pUNIT_MEASURE, string ROLL_PROC_CHAIN)
        {
            // Builds the process table from the ROLL_PROC_CHAIN string rather than from events. No
            // chain lookup or input-event filter runs, and every listed process is sent.
            double vREZ = 0.0;
            // Each piece between '=' signs must be a whole number, because it goes straight to
            // Convert.ToInt64. Example: "101=102=205" gives rows (101,1), (102,1) and (205,1). An
            // empty string yields one empty piece and a FormatException, as does a trailing '='. A
            // null string throws NullReferenceException at Split.
            string[] vStrArr = ROLL_PROC_CHAIN.Split('=');
            DataTable vTableListProcRun = new DataTable();
            vTableListProcRun.Columns.Add("ID_PROC", typeof(long));
            vTableListProcRun.Columns.Add("H_KOD", typeof(int));
            vTableListProcRun.Clear();

            long vID_PROC;
            foreach (string vS in vStrArr)
            {
                vID_PROC = Convert.ToInt64(vS);
                // H_KOD is fixed at 1 for every row here, unlike the parameter methods, where it
                // comes from the chain list. A repeated ID becomes a second row.
                vTableListProcRun.Rows.Add(vID_PROC, 1);
            }

            SqlConnection conn = new SqlConnection(pConnectionString);
            // Sends @NAME_RESOURCE where the parameter methods send @NAME_PARAM. The other
            // parameters and the connection handling are the same.
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_AVG_SUM_RESOURCE_OPERATION_FOR_CHAIN", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            cmd.Parameters.Add(new SqlParameter("@NAME_RESOURCE", SqlDbType.VarChar, 500));
            cmd.Parameters["@NAME_RESOURCE"].Value = pNAME_RESOURCE;
            cmd.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            cmd.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
            cmd.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
            cmd.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
            cmd.Parameters["@ProcRun"].Value = vTableListProcRun;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8, ParameterDirection.Output, false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("valtavanSP_GET_AVG_SUM_RESOURCE_OPERATION_FOR_CHAIN error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
            // The procedure's float output is rounded to four decimals; a DBNull output makes this
            // cast throw.
            vREZ = (double)cmd.Parameters["@parRETURN_VALUE"].Value;
            string vSTR_REZ = String.Format("{0:f4}", vREZ);
            return vSTR_REZ;
        }
        //----------------------------------------------------------------------
        //Сумму ресурса для процесса ROLL_PROC_CHAIN (ID1@ID2=ID1@ID2= ...=ID1@ID2) цепочки 
        //процессов (бп E_PROC_FRAGM) 
        //----------------------------------------------------------------------
        public static string GET_SUM_RESOURCE_OPERATION_FOR_CHAIN(string pConnectionString, string ID_RUN, string pNAME_RESOURCE, string pUNIT_MEASURE, string ROLL_PROC_CHAIN)
        {
            // Uses the same table building as GET_AVG_SUM_RESOURCE_OPERATION_FOR_CHAIN but asks
            // for the total instead of the average. Only the procedure name and error text differ.
            double vREZ = 0.0;
            // Int64 parsing accepts leading and trailing spaces and a sign. So "101 = 102" parses
            // as 101 and 102, while "101;102" throws FormatException.
            string[] vStrArr = ROLL_PROC_CHAIN.Split('=');
            DataTable vTableListProcRun = new DataTable();
            vTableListProcRun.Columns.Add("ID_PROC", typeof(long));
            vTableListProcRun.Columns.Add("H_KOD", typeof(int));
            vTableListProcRun.Clear();

            long vID_PROC;
            foreach (string vS in vStrArr)
            {
                vID_PROC = Convert.ToInt64(vS);
                // Every row gets H_KOD 1, so the procedure cannot tell processes apart by that
                // column in this path.
                vTableListProcRun.Rows.Add(vID_PROC, 1);
            }

            SqlConnection conn = new SqlConnection(pConnectionString);
            // valtavanSP_GET_SUM_RESOURCE_OPERATION_FOR_CHAIN receives the same four inputs as the
            // AVG, MAX and MIN resource procedures.
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_SUM_RESOURCE_OPERATION_FOR_CHAIN", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            cmd.Parameters.Add(new SqlParameter("@NAME_RESOURCE", SqlDbType.VarChar, 500));
            cmd.Parameters["@NAME_RESOURCE"].Value = pNAME_RESOURCE;
            cmd.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            cmd.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
            cmd.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
            cmd.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
            cmd.Parameters["@ProcRun"].Value = vTableListProcRun;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8, ParameterDirection.Output, false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("valtavanSP_GET_SUM_RESOURCE_OPERATION_FOR_CHAIN error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
            // The total is rounded to four decimals; e.g. 250.00005 formats as "250.0001" under an
            // invariant-style culture.
            vREZ = (double)cmd.Parameters["@parRETURN_VALUE"].Value;
            string vSTR_REZ = String.Format("{0:f4}", vREZ);
            return vSTR_REZ;
        }
        //----------------------------------------------------------------------
        //Максмальную сумму ресурса для процесса ROLL_PROC_CHAIN (ID1@ID2=ID1@ID2= ...=ID1@ID2) цепочки 
        //процессов (бп E_PROC_FRAGM) 
        //----------------------------------------------------------------------
        public static string GET_MAX_SUM_RESOURCE_OPERATION_FOR_CHAIN(string pConnectionString, string ID_RUN, string pNAME_RESOURCE, string pUNIT_MEASURE, string ROLL_PROC_CHAIN)
        {
            // Parses ROLL_PROC_CHAIN exactly like the SUM and AVG resource methods; only
            // valtavanSP_GET_MAX_SUM_RESOURCE_OPERATION_FOR_CHAIN is called instead.
            double vREZ = 0.0;
            string[] vStrArr = ROLL_PROC_CHAIN.Split('=');
            DataTable vTableListProcRun = new DataTable();
            vTableListProcRun.Columns.Add("ID_PROC", typeof(long));
            vTableListProcRun.Columns.Add("H_KOD", typeof(int));
            vTableListProcRun.Clear();

            long vID_PROC;
            foreach (string vS in vStrArr)
            {
                vID_PROC = Convert.ToInt64(vS);
                // Each ID becomes one row with H_KOD 1, in the order the IDs appear in the string.
                vTableListProcRun.Rows.Add(vID_PROC, 1);
            }

            SqlConnection conn = new SqlConnection(pConnectionString);
            // Passes the maximum request by procedure name alone. The parameters are the same as
            // in the other resource methods.
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_MAX_SUM_RESOURCE_OPERATION_FOR_CHAIN", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            cmd.Parameters.Add(new SqlParameter("@NAME_RESOURCE", SqlDbType.VarChar, 500));
            cmd.Parameters["@NAME_RESOURCE"].Value = pNAME_RESOURCE;
            cmd.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            cmd.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
            cmd.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
            cmd.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
            cmd.Parameters["@ProcRun"].Value = vTableListProcRun;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8, ParameterDirection.Output, false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("valtavanSP_GET_MAX_SUM_RESOURCE_OPERATION_FOR_CHAIN error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
            // The unboxing cast requires a non-null float output from the procedure.
            vREZ = (double)cmd.Parameters["@parRETURN_VALUE"].Value;
            string vSTR_REZ = String.Format("{0:f4}", vREZ);
            return vSTR_REZ;
        }
        //----------------------------------------------------------------------
        //Минимальную сумму ресурса для процесса ROLL_PROC_CHAIN (ID1@ID2=ID1@ID2= ...=ID1@ID2) цепочки 
        //процессов (бп E_PROC_FRAGM) 
        //----------------------------------------------------------------------
        public static string GET_MIN_SUM_RESOURCE_OPERATION_FOR_CHAIN(string pConnectionString, string ID_RUN, string pNAME_RESOURCE, string pUNIT_MEASURE, string ROLL_PROC_CHAIN)
        {
            // This is the minimum counterpart of the MAX resource method. Parsing, table layout
            // and parameters are identical.
            double vREZ = 0.0;
            string[] vStrArr = ROLL_PROC_CHAIN.Split('=');
            DataTable vTableListProcRun = new DataTable();
            vTableListProcRun.Columns.Add("ID_PROC", typeof(long));
            vTableListProcRun.Columns.Add("H_KOD", typeof(int));
            vTableListProcRun.Clear();

            long vID_PROC;
            foreach (string vS in vStrArr)
            {
                vID_PROC = Convert.ToInt64(vS);
                // A piece that parses to a value but is not a process in the run is still sent.
                // Nothing in C# checks the IDs against the database.
                vTableListProcRun.Rows.Add(vID_PROC, 1);
            }

            SqlConnection conn = new SqlConnection(pConnectionString);
            // The minimum is computed entirely by
            // valtavanSP_GET_MIN_SUM_RESOURCE_OPERATION_FOR_CHAIN from the rows sent.
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_MIN_SUM_RESOURCE_OPERATION_FOR_CHAIN", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            cmd.Parameters.Add(new SqlParameter("@NAME_RESOURCE", SqlDbType.VarChar, 500));
            cmd.Parameters["@NAME_RESOURCE"].Value = pNAME_RESOURCE;
            cmd.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            cmd.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
            cmd.Parameters.Add(new SqlParameter("@ProcRun", SqlDbType.Structured));
            cmd.Parameters["@ProcRun"].TypeName = "dbo.ProcRunType";
            cmd.Parameters["@ProcRun"].Value = vTableListProcRun;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8, ParameterDirection.Output, false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("valtavanSP_GET_MIN_SUM_RESOURCE_OPERATION_FOR_CHAIN error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
            // The minimum is rounded to four decimals in the current culture before it is
            // returned.
            vREZ = (double)cmd.Parameters["@parRETURN_VALUE"].Value;
            string vSTR_REZ = String.Format("{0:f4}", vREZ);
            return vSTR_REZ;
        }
        //---------------------------------------------------
        //Получаем минимальную сумму параметра цепочки процессов.
        //Проверяем все следы (токены) за один проход цепочки 
        //---------------------------------------------------
        public static string GET_MIN_SUM_PARAM_FOR_CHAIN_TOKEN(string pConnectionString, string ID_RUN, string pNAME_PARAM, string pUNIT_MEASURE)
        {
            // Sends only the run, name and unit, like the AVG token method. The server decides
            // which processes and tokens are covered.
            double vREZ = 0.0;

            //-------------------------------------------------------------------
            //Вычисляем сумму параметра
            //-------------------------------------------------------------------
            SqlConnection conn = new SqlConnection(pConnectionString);
            // Only the procedure name separates this from the other token methods; the three
            // inputs and the float output are the same.
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_MIN_SUM_PARAM_FOR_CHAIN_TOKEN", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            cmd.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
            cmd.Parameters["@NAME_PARAM"].Value = pNAME_PARAM;
            cmd.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            cmd.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8, ParameterDirection.Output, false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_MIN_SUM_PARAM_FOR_CHAIN error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
            // A DBNull output makes this cast throw InvalidCastException outside the try block.
            vREZ = (double)cmd.Parameters["@parRETURN_VALUE"].Value;
            string vSTR_REZ = String.Format("{0:f4}", vREZ);
            return vSTR_REZ;
        }
        //---------------------------------------------------
        //Получаем максимальную сумму параметра цепочки процессов.
        //Проверяем все следы (токены) за один проход цепочки 
        //---------------------------------------------------
        public static string GET_MAX_SUM_PARAM_FOR_CHAIN_TOKEN(string pConnectionString, string ID_RUN, string pNAME_PARAM, string pUNIT_MEASURE)
        {
            // Same inputs and flow as GET_MIN_SUM_PARAM_FOR_CHAIN_TOKEN; only the procedure name
            // differs.
            double vREZ = 0.0;

            //-------------------------------------------------------------------
            //Вычисляем сумму параметра
            //-------------------------------------------------------------------
            SqlConnection conn = new SqlConnection(pConnectionString);
            // valtavanSP_GET_MAX_SUM_PARAM_FOR_CHAIN_TOKEN returns its maximum through
            // @parRETURN_VALUE.
            SqlCommand cmd = new SqlCommand("valtavanSP_GET_MAX_SUM_PARAM_FOR_CHAIN_TOKEN", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
            cmd.Parameters["@parID_RUN"].Value = ID_RUN;
            cmd.Parameters.Add(new SqlParameter("@NAME_PARAM", SqlDbType.VarChar, 500));
            cmd.Parameters["@NAME_PARAM"].Value = pNAME_PARAM;
            cmd.Parameters.Add(new SqlParameter("@UNIT_MEASURE", SqlDbType.VarChar, 150));
            cmd.Parameters["@UNIT_MEASURE"].Value = pUNIT_MEASURE;
            cmd.Parameters.Add(new SqlParameter("@parRETURN_VALUE", SqlDbType.Float, 8, ParameterDirection.Output, false, 0, 0, "RETURN_VALUE", DataRowVersion.Default, null));

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("GET_MIN_SUM_PARAM_FOR_CHAIN error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
            // The maximum is rounded to four decimals, e.g. 7.99996 gives "8.0000".
            vREZ = (double)cmd.Parameters["@parRETURN_VALUE"].Value;
            string vSTR_REZ = String.Format("{0:f4}", vREZ);
            return vSTR_REZ;
        }
        //-----------------------------------------------------------------------------
        //Получим список ID процессов(бп) входим в цепочку, который начинается ID_EVENT_IN и 
        //законччивается ID_EVENT_OUT
        //-----------------------------------------------------------------------------
        public static List<CL_ID1_ID2> GET_LIST_PROC_OF_MODELING_CHAIN(string connectionString, string pID_RUN, Int64 ID_EVENT_IN, Int64 ID_EVENT_OUT)
        {
            // i only tags the error message. It is set to 1 before the first statement that can
            // raise a SqlException, so a caught failure always reports 1.
            int i = 0;
            try
            {
                    i = 1;
                    // Rows are added in the order the reader returns them. The callers depend on
                    // that order, because their filter keeps everything after the first process
                    // that holds ID_EVENT_IN.
                    List<CL_ID1_ID2> list = new List<CL_ID1_ID2>();
                    SqlConnection conn = new SqlConnection(connectionString);
                    SqlCommand comm = new SqlCommand("valtavanSP_GET_LIST_PROC_OF_MODELING_CHAIN", conn);
                    comm.CommandType = CommandType.StoredProcedure;
                    comm.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
                    comm.Parameters["@parID_RUN"].Value = pID_RUN;
                    comm.Parameters.Add(new SqlParameter("@parID_EVENT_IN", SqlDbType.BigInt, 8));
                    comm.Parameters["@parID_EVENT_IN"].Value = ID_EVENT_IN;
                    comm.Parameters.Add(new SqlParameter("@parID_EVENT_OUT", SqlDbType.BigInt, 8));
                    comm.Parameters["@parID_EVENT_OUT"].Value = ID_EVENT_OUT;
                    // using disposes the connection, which closes it even when reading throws. The
                    // reader is closed explicitly only on the normal path.
                    using (conn)
                    {
                        conn.Open();
                        SqlDataReader rdr = comm.ExecuteReader();
                        while (rdr.Read())
                        {
                            // Column 0 must be a bigint process ID and column 1 an int code,
                            // because GetInt64 and GetInt32 do not convert. A different server
                            // type or a NULL throws here, and that exception is not a
                            // SqlException, so it is not wrapped.
                            Int64 vIdProc = rdr.GetInt64(0);
                            Int32 vKod = rdr.GetInt32(1);
                            CL_ID1_ID2 vID1_ID2 = new CL_ID1_ID2();
                            vID1_ID2.propID1 = vIdProc;
                            // The int code is widened into propID2. Callers narrow it back with
                            // Convert.ToInt32 when they fill H_KOD.
                            vID1_ID2.propID2 = Convert.ToInt64(vKod);
                            list.Add(vID1_ID2);
                        }
                        rdr.Close();
                    }
                    // An empty result set gives an empty list, not null, so the callers' foreach
                    // loops simply add nothing.
                    return list;
                }
            catch (SqlException ex)
            {
                string vS = Convert.ToString(i);
                throw new System.ApplicationException("GET_LIST_PROC_OF_MODELING_CHAIN: " + vS + " error." + ">>" + ex.Message);
            }
        }
        //-----------------------------------------------------------------------------
        //Получим список ID процессов модели. То есть в первой строке 
        //входной узел ID_EVENT_IN, а последней выходной ID_EVENT_OUT.
        //В результате, на вход к ID_EVENT_OUT приходят все процессы модели, 
        //так как не может быть цепочки проиесса которые не соединены с 
        //входным узлом 
        //-----------------------------------------------------------------------------
        public static List<CL_ID1_ID2> GET_LIST_PROC_OF_MODELING_FOR_SUM_PARAM(string connectionString, string pID_RUN, Int64 ID_EVENT_IN, Int64 ID_EVENT_OUT)
        {
            // Identical in steps to GET_LIST_PROC_OF_MODELING_CHAIN. i again reports 1 for any
            // caught SqlException.
            int i = 0;
            try
            {
                i = 1;
                List<CL_ID1_ID2> list = new List<CL_ID1_ID2>();
                SqlConnection conn = new SqlConnection(connectionString);
                // Calls valtavanSP_GET_LIST_PROC_OF_MODELING_CHAIN, so for equal arguments it
                // returns the same rows as GET_LIST_PROC_OF_MODELING_CHAIN.
                SqlCommand comm = new SqlCommand("valtavanSP_GET_LIST_PROC_OF_MODELING_CHAIN", conn);
                comm.CommandType = CommandType.StoredProcedure;
                comm.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
                comm.Parameters["@parID_RUN"].Value = pID_RUN;
                comm.Parameters.Add(new SqlParameter("@parID_EVENT_IN", SqlDbType.BigInt, 8));
                comm.Parameters["@parID_EVENT_IN"].Value = ID_EVENT_IN;
                comm.Parameters.Add(new SqlParameter("@parID_EVENT_OUT", SqlDbType.BigInt, 8));
                comm.Parameters["@parID_EVENT_OUT"].Value = ID_EVENT_OUT;
                using (conn)
                {
                    conn.Open();
                    SqlDataReader rdr = comm.ExecuteReader();
                    while (rdr.Read())
                    {
                        // Reads a bigint ID from column 0 and an int code from column 1; a NULL or
                        // other type throws without being wrapped.
                        Int64 vIdProc = rdr.GetInt64(0);
                        Int32 vKod = rdr.GetInt32(1);
                        CL_ID1_ID2 vID1_ID2 = new CL_ID1_ID2();
                        vID1_ID2.propID1 = vIdProc;
                        vID1_ID2.propID2 = Convert.ToInt64(vKod);
                        list.Add(vID1_ID2);
                    }
                    rdr.Close();
                }
                // The list keeps reader order and is empty, not null, when no rows come back.
                return list;
            }
            catch (SqlException ex)
            {
                string vS = Convert.ToString(i);
                throw new System.ApplicationException("GET_LIST_PROC_OF_MODELING_CHAIN: " + vS + " error." + ">>" + ex.Message);
            }
        }
        //-----------------------------------------------
        //Строк со всеми входами процесса
        //-----------------------------------------------
        public static string ListInputEventForProc(string pConnectionString, long pIdProc)
        {
            int i = 0;
            // Builds a '$'-separated list of the process's input event IDs from column 1 of each
            // row, in reader order. Example: rows holding 12, NULL and 40 give "12$0$40"; no rows
            // give an empty string.
            string vST_RESULTS = "";
            try
            {
                i = 1;

                SqlConnection conn = new SqlConnection(pConnectionString);
                // The only input is the process ID, sent as @parID_BP; the run is not part of this
                // lookup.
                SqlCommand cmd = new SqlCommand("valtavanSP_LIST_INPUT_EVENT_FOR_CHECKLIST", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataReader rdr = null;
                cmd.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt, 8));
                cmd.Parameters["@parID_BP"].Value = pIdProc;

                using (conn)
                {
                    conn.Open();
                    rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        String vS = "";
                        if (!rdr.IsDBNull(0))
                        {
                            String vIValue = rdr.GetString(0);
                        }
                        // A NULL event becomes "0", so a process with an unset input can match
                        // only when ID_EVENT_IN is 0.
                        if (rdr.IsDBNull(1))
                            vS = "0";
                        else
                        {
                            // Column 1 must be bigint; GetInt64 does not convert other integer
                            // types and throws InvalidCastException.
                            vS = Convert.ToString(rdr.GetInt64(1));
                        }
                        // Each row appends its ID plus a separator. The extra separator after the
                        // last ID is removed by the TrimEnd below.
                        vST_RESULTS = vST_RESULTS + vS + "$";
                    }
                    rdr.Close();
                }
                // TrimEnd strips every trailing '$'. Only one exists here, because each piece
                // before a separator is a non-empty number.
                vST_RESULTS = vST_RESULTS.TrimEnd(new char[] { '$' });
                return vST_RESULTS;
            }
            catch (SqlException ex)
            {
                string vS = Convert.ToString(i);
                throw new System.ApplicationException("valtavanSP_LIST_INPUT_EVENT_FOR_CHECKLIST: " + vS + " error." + ">>" + ex.Message);
            }
        }
        //------------------------------------------------------
        //Очищиаем таблицу для работы [dbo].[ListProcRun]
        //------------------------------------------------------
        public static void TRUNCATE_TableListProcRun(string pConnectionString)
        {
            // Runs valtavanSP_TRUNCATE_TableListProcRun with no parameters and no result. None of
            // the summary methods in this class call it or the insert method below; they pass
            // their process lists as dbo.ProcRunType values instead.
            SqlConnection conn = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_TRUNCATE_TableListProcRun", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                // Only SqlException is wrapped; an InvalidOperationException from Open passes
                // through unchanged.
                throw new System.ApplicationException("TRUNCATE_TableListProcRun error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
        }
        //------------------------------------------------------------------
        //Записать модель <<ID_PROC, H_KOD>> в таблицу [dbo].[ListProcRun]
        //------------------------------------------------------------------
        public static int INSERT_MODELING_TableListProcRun(string pConnectionString, long pID_PROC, int pH_KOD)
        {
            // Writes one (ID_PROC, H_KOD) row per call, each on its own connection, so loading a
            // chain of n processes costs n round trips. The returned i is 0 on every path that
            // returns; failures surface only as exceptions.
            int i = 0;
            SqlConnection conn = new SqlConnection(pConnectionString);
            SqlCommand cmd = new SqlCommand("valtavanSP_INSERT_MODELING_TableListProcRun", conn);
            cmd.CommandType = CommandType.StoredProcedure;
            // BigInt and Int match the long and int arguments, so no conversion happens before
            // sending.
            cmd.Parameters.Add(new SqlParameter("@ID_PROC", SqlDbType.BigInt, 8));
            cmd.Parameters["@ID_PROC"].Value = pID_PROC;
            cmd.Parameters.Add(new SqlParameter("@H_KOD", SqlDbType.Int, 4));
            cmd.Parameters["@H_KOD"].Value = pH_KOD;

            try
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new System.ApplicationException("INSERT_MODELING_TableListProcRun error. " + ex.Message);
            }
            finally
            {
                conn.Close();
            }
            return i;
        }

    }
}

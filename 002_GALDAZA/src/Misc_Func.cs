/*
 * Static helpers that read a process's operations and the links between them through stored
 * procedures, and then work on those lists in memory. FuncCheckConnectionOperationNew and
 * CheckConnectionOperation each read the same two lists, from ReadRollBO_AUX and
 * GetConnectionOperation, exactly once. The first checks how many links each operation has, and
 * the second walks the links breadth-first from the start operation. ReadRollBO_WITH_ATTR builds
 * on ReadRollBO_AUX and asks ReadBD for the timing, loop or queue attributes of each operation,
 * depending on its type code. The remaining helpers read a process priority, list roles as one
 * delimited string, and find a free resource slot. A SqlException is rethrown as an
 * ApplicationException whose message starts with a label for the failing method.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml;

namespace GaldaZa
{
    /// <summary>
    /// Stateless: every member is static and no fields are shared between calls.
    /// </summary>
    public class CLASS_MISC_FUNC
    {

        /// <summary>
        /// Проверка логической связности операций для процесса
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="pId_BP"></param>
        /// <returns></returns>
        public static int FuncCheckConnectionOperationNew(string connectionString, long pId_BP)
        {
            // Step marker written into the error message; it becomes 1 before any database read,
            // so a failure reports 1.
            int cSqlExecute = 0;
            // -1 means a check failed and 0 means all passed; the final value is chosen after the
            // loop.
            int vBPResult = -1;  //проверки не прошли успешно
            // Cleared to 0 by the first operation that lacks its required links; nothing sets it
            // back to 1.
            int verifyFlag = 1;
            try
            {

                cSqlExecute = 1;
                // Both lists are loaded once here; every check below only filters them in memory.
                List<Cl_Name_Id_Kod_Sygn> vListOperation = ReadRollBO_AUX(connectionString, pId_BP);
                List<CL_CONNECT_OPER> vListConnectOper = GetConnectionOperation(connectionString, pId_BP);
                List<long> vOperation_Processing = new List<long>();
                List<long> vVibrateOperation = new List<long>();

                foreach (Cl_Name_Id_Kod_Sygn vCurrentRec in vListOperation)
                {
                    // Stops the scan at the first failure, because the result can no longer become
                    // 0.
                    if (verifyFlag == 0)
                    {
                        break;
                    }
                    Int64 id_OP = vCurrentRec.propID_BO;

                    // Type codes not listed in the switch are never checked, so they cannot fail.
                    // For example, operation 7 with code 1 passes if at least one link has
                    // propID_START_BO equal to 7.
                    switch (vCurrentRec.propKOD_TYPE_BO)
                    {
                        case 1: //выполнение операции
                            {
                                // Codes 1, 4, 5 and 8 to 13 need at least one outgoing link.
                                int cBO = vListConnectOper.Where(find_BO => find_BO.propID_START_BO == id_OP).Count();
                                if (cBO == 0)
                                {
                                    verifyFlag = 0;
                                }
                                break;
                            }

                        case 8:  //подпроцесс
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                            {
                                int cBO = vListConnectOper.Where(find_BO => find_BO.propID_START_BO == id_OP).Count();
                                if (cBO == 0)
                                {
                                    verifyFlag = 0;
                                }

                                break;
                            }
                        case 4:
                        case 5: //начало
                            {
                                int cBO = vListConnectOper.Where(find_BO4 => find_BO4.propID_START_BO == id_OP).Count();
                                if (cBO == 0)
                                {
                                    verifyFlag = 0;
                                }
                                break;
                            }
                        case 6:
                        case 7:
                        case 73: // конец                               
                            {
                                // End codes 6, 7 and 73 are checked on incoming links instead: at
                                // least one link must have this operation as propID_FIN_BO, and
                                // outgoing links are not required.
                                int cBO = vListConnectOper.Where(find_BO6 => find_BO6.propID_FIN_BO == id_OP).Count();
                                if (cBO == 0)
                                {
                                    verifyFlag = 0;
                                }
                                break;
                            }
                        case 2:
                        case 3: //условия
                            {
                                // Codes 2, 3, 14, 15 and 17 need at least two outgoing links; an
                                // operation linked to 11 and 12 passes, while one linked only to
                                // 11 fails.
                                int cBO = vListConnectOper.Where(find_BO2 => find_BO2.propID_START_BO == id_OP).Count();
                                if (cBO < 2)
                                {
                                    verifyFlag = 0;
                                }
                                break;
                            }
                        case 14:
                        case 15:
                            {
                                int cBO = vListConnectOper.Where(find_BO14 => find_BO14.propID_START_BO == id_OP).Count();
                                if (cBO < 2)
                                {
                                    verifyFlag = 0;
                                }
                                break;
                            }
                        case 17:
                            {
                                int cBO = vListConnectOper.Where(find_BO17 => find_BO17.propID_START_BO == id_OP).Count();
                                if (cBO < 2)
                                {
                                    verifyFlag = 0;
                                }
                                break;
                            }
                    }

                }

                // An empty operation list never clears the flag, so it yields 0.
                if (verifyFlag == 0)
                {
                    vBPResult = -1;
                }
                else
                {
                    vBPResult = 0;
                }
                return vBPResult;
            }
            catch (SqlException vSQLException)
            {
                String message_Error_Sql = System.Convert.ToString(cSqlExecute);
                throw new System.ApplicationException
                    ("FuncCheckConnectionOperation: " + message_Error_Sql + " error.>>" + vSQLException.Message);

            }

        }




        /// <summary>
        /// Проверка логической связности операций для процесса
        /// </summary>
        public static string CheckConnectionOperation(string connectionString, long pId_BP)
        {
            int cSqlExecute = 0;
            // Collects the report; the format is completed at the end of the method.
            string vBPResult = "";
            try
            {
                cSqlExecute = 1;
                List<Cl_Name_Id_Kod_Sygn> vListOperation = ReadRollBO_AUX(connectionString, pId_BP);
                List<CL_CONNECT_OPER> vListConnectOper = GetConnectionOperation(connectionString, pId_BP);

                // The loop ends only when the queue of nodes to visit is empty.
                int exit = 1;
                long vib_NODE = 0;

                // vListNODE is a FIFO queue, because nodes are taken from index 0. visited_NODE
                // keeps the order of visits. Together they make a breadth-first walk from the
                // start operation.
                List<long> vListNODE = new List<long>();
                List<long> visited_NODE = new List<long>();


                //определяем всех потомков для начала процесса

                Cl_Name_Id_Kod_Sygn vOperation_Start =
                vListOperation.FirstOrDefault(find_CR => find_CR.propKOD_TYPE_BO == 4)
                ?? vListOperation.FirstOrDefault(find_CR => find_CR.propKOD_TYPE_BO == 5);
                // The start is the first operation with code 4 or, if there is none, the first
                // with code 5, in the order ReadRollBO_AUX returned them.
                long pId_Begin = vOperation_Start.propID_BO;
                vListNODE.Add(pId_Begin);

                while (exit == 1)
                {
                    //цикл по поиску необходимых узлов для включения в расчет
                    if (vListNODE.Count > 0)
                    {
                        vib_NODE = vListNODE[0];
                        vListNODE.RemoveAt(0);
                        // A node reached by several links is processed once, which also stops a
                        // cycle from looping forever.
                        if (visited_NODE.Contains(vib_NODE))
                        {
                            continue;
                        }
                        visited_NODE.Add(vib_NODE);

                        //получаем для операции тип события             
                        Cl_Name_Id_Kod_Sygn vCurrentRec =
                                vListOperation.FirstOrDefault(find_BO => find_BO.propID_BO == vib_NODE);
                        int kod_Type_BO = vCurrentRec.propKOD_TYPE_BO;
                        // Code 6 nodes are recorded as visited, but their outgoing links are not
                        // followed.
                        if (kod_Type_BO == 6)
                        {
                            //прерываем, если дошли до конца 
                            continue;
                        }

                    }
                    else
                    {
                        exit = 0;
                        break;
                    }



                    //отбираем из таблицы пары узлов для данного узла
                    IEnumerable<CL_CONNECT_OPER> query_BO =
                            vListConnectOper.Where(rcon => rcon.propID_START_BO == vib_NODE);

                    // Every destination is queued, even one already visited; repeats are dropped
                    // when they are dequeued.
                    foreach (CL_CONNECT_OPER curr_Relation in query_BO)
                    {
                        Int64 id_Fin_Node = curr_Relation.propID_FIN_BO;
                        vListNODE.Add(id_Fin_Node);
                    }
                }

                // Writes the ids in visit order, each followed by "--".
                foreach (Int64 curr_Id in visited_NODE)
                {
                    vBPResult = vBPResult + curr_Id.ToString() + "--";
                }

                IEnumerable<Cl_Name_Id_Kod_Sygn> query_BO_End =
                            vListOperation.Where(rBO => rBO.propKOD_TYPE_BO == 6);

                int vCountEventEnd = query_BO_End.Count();
                int vCountverif = 0;

                foreach (Cl_Name_Id_Kod_Sygn vItemEventEnd in query_BO_End)
                {
                    Int64 idEventEnd = vItemEventEnd.propID_BO;
                    bool exist_id = visited_NODE.Contains(idEventEnd);
                    if (exist_id)
                    {
                        vCountverif++;
                    }
                }

                // Appends the total number of code 6 operations and how many of them were reached.
                // Example: links 1→2 and 2→5, where 5 is the only code 6 operation, give
                // "1--2--5--===1===1". Equal counts mean every code 6 operation is reachable from
                // the start.
                vBPResult = vBPResult + "===" + vCountEventEnd + "===" + vCountverif;

                return vBPResult;
            }
            catch (SqlException vSQLException)
            {
                String message_Error_Sql = System.Convert.ToString(cSqlExecute);
                throw new System.ApplicationException
                    ("CheckConnectionOperation: " + message_Error_Sql + " error.>>" + vSQLException.Message);

            }
        }


        /// <summary>
        /// Чтение информации о связях
        /// </summary>
        public static List<CL_CONNECT_OPER> GetConnectionOperation(string connectionString, Int64 IdCurrentProc)
        {
            int cSqlExecute = 0;
            List<CL_CONNECT_OPER> result = new List<CL_CONNECT_OPER>();
            try
            {
                cSqlExecute = 1;
                // The using block below disposes the connection; the command is prepared before
                // the connection opens.
                SqlConnection vSqlConn =new System.Data.SqlClient.SqlConnection(connectionString);
                SqlCommand vSqlComm = new SqlCommand("valtavanSP_READ_DATA_CONNECTION", vSqlConn);
                vSqlComm.CommandType = CommandType.StoredProcedure;
                vSqlComm.Parameters.Add(new SqlParameter("@parID_BP", SqlDbType.BigInt,8));
                vSqlComm.Parameters["@parID_BP"].Value = IdCurrentProc;

                using (vSqlConn)
                {
                    vSqlConn.Open();
                    SqlDataReader vReader = vSqlComm.ExecuteReader();

                    while (vReader.Read())
                    {
                        CL_CONNECT_OPER newItem = new CL_CONNECT_OPER();
                        // Column 1 is skipped, and columns 0, 2, 3 and 4 fill the id, start,
                        // finish and tag. The typed getters throw on a DBNull value, so these
                        // columns must not be null.
                        newItem.propID_CONNECT = vReader.GetInt64(0);
                        newItem.propID_START_BO = vReader.GetInt64(2);
                        newItem.propID_FIN_BO = vReader.GetInt64(3);
                        newItem.propTAG_Y_N = vReader.GetInt32(4);
                        result.Add(newItem);
                    }
                    vReader.Close();

                }
                // Returns an empty list when the process has no links.
                return result;

            }
            catch (SqlException vSQLException)
            {
                String message_Error_Sql = System.Convert.ToString(cSqlExecute);
                throw new System.ApplicationException
                    ("GetTimePerfomProc: " + message_Error_Sql + " error.>>" + vSQLException.Message);

            }

        }


        /// <summary>       
        /// Чтение бизнес - операций для БП
        /// </summary>
        /// <returns></returns>
        public static List<Cl_Name_Id_Kod_Sygn> ReadRollBO_AUX(string connectionString, Int64 pId_BP)
        {
            int cSqlExecute = 0;
            try
            {
                List<Cl_Name_Id_Kod_Sygn> vBONameAndId = new List<Cl_Name_Id_Kod_Sygn>();

                cSqlExecute = 1;
                SqlConnection vSqlConn = new System.Data.SqlClient.SqlConnection(connectionString);
                SqlCommand vSqlComm = new SqlCommand("valtavanSP_Read_Roll_BO_FULL", vSqlConn);
                vSqlComm.CommandType = CommandType.StoredProcedure;
                vSqlComm.Parameters.Add(new SqlParameter("@parFK_ID_BP", SqlDbType.BigInt, 8));
                vSqlComm.Parameters["@parFK_ID_BP"].Value = pId_BP;

                using (vSqlConn)
                {
                    vSqlConn.Open();
                    SqlDataReader vReader = vSqlComm.ExecuteReader();


                    // Columns 0 to 3 are read in order as name, id, type code and the sygn flag,
                    // each with a typed getter that throws on DBNull.
                    while (vReader.Read())
                    {
                        string name_BO = vReader.GetString(0);
                        long id_BO = vReader.GetInt64(1);
                        int kod_type_bo = vReader.GetInt32(2);
                        int sygn_y = vReader.GetInt32(3);

                        Cl_Name_Id_Kod_Sygn lineBO = new Cl_Name_Id_Kod_Sygn();
                        lineBO.propNAME_BO = name_BO;
                        lineBO.propID_BO = id_BO;
                        lineBO.propKOD_TYPE_BO = kod_type_bo;
                        lineBO.propSYGN_Y = sygn_y;
                        vBONameAndId.Add(lineBO);
                    }
                    vReader.Close();

                }
                // Keeps the row order of the stored procedure; CheckConnectionOperation depends on
                // that order when it picks the first start operation.
                return vBONameAndId;
            }
            catch (SqlException vSQLException)
            {
                String message_Error_Sql = System.Convert.ToString(cSqlExecute);
                throw new System.ApplicationException
                    ("ReadRollBO_AUX: " + message_Error_Sql + " error.>>" + vSQLException.Message);

            }
        }


        /// <summary>       
        /// Чтение бизнес - операций для БП
        /// с учетом их кода(атрибутов) 
        /// будет использоваться для Модели
        /// </summary>
        /// <returns></returns>
        public static List<Cl_BO_for_Model> ReadRollBO_WITH_ATTR(string connectionString, Int64 pId_BP)
        {
            int cSqlExecute = 0;
            List<Cl_BO_for_Model> resultListBO = new List<Cl_BO_for_Model>();

            try
            {

                cSqlExecute = 1;
                //необходимо получить перечень БО для заполнения атрибутов                                
                List<Cl_Name_Id_Kod_Sygn> vBOName_Id = ReadRollBO_AUX(connectionString, pId_BP);
                // Passed as 1 to every timing attribute read below.
                int mod_K = 1;

                //формируем перечень операции с кодами и добавляем все  атрибуты
                foreach (Cl_Name_Id_Kod_Sygn rec in vBOName_Id)
                {
                    Cl_BO_for_Model vLine = new Cl_BO_for_Model();

                    vLine.propNAME_BO = rec.propNAME_BO;
                    vLine.propID_BO = rec.propID_BO;
                    long id_BO = rec.propID_BO;
                    vLine.propKOD_TYPE_BO = rec.propKOD_TYPE_BO;
                    vLine.propSYGN_Y = rec.propSYGN_Y;
                    // propKOD_M is set to 0 for every operation.
                    vLine.propKOD_M = 0;

                    // Code 1 expects a "min-max" string: "5-10" gives min 5 and max 10. A string
                    // without '-' fails on strAttrib[1], and a non-numeric part fails in
                    // Convert.ToInt32. Only SqlException is caught here, so these errors reach the
                    // caller unchanged.
                    if (rec.propKOD_TYPE_BO == 1)
                    {


                        string attribBO_Time =
                                ReadBD.TAKE_ATTRIB_BO_TIME(connectionString, id_BO, mod_K);
                        string[] strAttrib = attribBO_Time.Split('-');
                        vLine.propMIN_DURATION = Convert.ToInt32(strAttrib[0]);
                        vLine.propMAX_DURATION = Convert.ToInt32(strAttrib[1]);
                    }

                    // Codes 2 and 3 expect three parts, min-max-probability; "2-4-70" gives 2, 4
                    // and 70.
                    if (rec.propKOD_TYPE_BO == 2 || rec.propKOD_TYPE_BO == 3)
                    {
                        string attribIF_Time =
                                ReadBD.TAKE_ATTRIB_IF_TIME(connectionString, id_BO, mod_K);
                        string[] strAttrib = attribIF_Time.Split('-');
                        vLine.propMIN_DURATION = Convert.ToInt32(strAttrib[0]);
                        vLine.propMAX_DURATION = Convert.ToInt32(strAttrib[1]);
                        vLine.propPROBABILITY_YES = Convert.ToInt32(strAttrib[2]);
                    }

                    // Loop codes 14 and 15 copy the parameter name and value from the loop
                    // attribute object.
                    if (rec.propKOD_TYPE_BO == 14 || rec.propKOD_TYPE_BO == 15)
                    {
                        CL_ATTR_LOOP vAttr_Loop =
                                                 ReadBD.TAKE_ATTRIB_LOOP(connectionString, id_BO);
                        vLine.propNAME_PARAM = vAttr_Loop.propNAME_PARAM;
                        vLine.propVALUE_PARAM = vAttr_Loop.propVALUE_PARAM;

                    }

                    // Code 17 copies the role id and the queue bounds from the queue attribute
                    // object.
                    if (rec.propKOD_TYPE_BO == 17)
                    {
                        Cl_ATTR_IF_QUEUE vAttr_if_queue =
                                                 ReadBD.TAKE_ATTRIB_IF_QUEUE(connectionString, id_BO);
                        vLine.propID_ROLE = vAttr_if_queue.propID_ROLE;
                        vLine.propMAX_VALUE_QUEUE = vAttr_if_queue.propMAX_VALUE_QUEUE;
                        vLine.propMIN_VALUE_QUEUE = vAttr_if_queue.propMIN_VALUE_QUEUE;
                    }


                    // Code 6 gets its min and max from CL_PERFOM_PROC_DAY rather than from ReadBD,
                    // using the same "min-max" format.
                    if (rec.propKOD_TYPE_BO == 6)
                    {
                        //необходимо получить атрибуты события финиша
                        string attribEFin =
                                CL_PERFOM_PROC_DAY.TAKE_ATTRIB_EVENT_OUTPUT_DELAY_DAY(connectionString, id_BO, mod_K);
                        string[] strAttrib = attribEFin.Split('-');
                        vLine.propMIN_DURATION = Convert.ToInt32(strAttrib[0]);
                        vLine.propMAX_DURATION = Convert.ToInt32(strAttrib[1]);
                    }

                    // Code 7 needs at least four parts, since strAttrib[3] is read; only the first
                    // two are stored on vLine.
                    if (rec.propKOD_TYPE_BO == 7)  //task_output_delay
                    {

                        string attrEFin =
                                ReadBD.TAKE_ATTR_EVENT_OUT_TIME_DELAY(connectionString, id_BO, mod_K);
                        string[] strAttrib = attrEFin.Split('-');
                        vLine.propMIN_DURATION = Convert.ToInt32(strAttrib[0]);
                        vLine.propMAX_DURATION = Convert.ToInt32(strAttrib[1]);
                        int prob = Convert.ToInt32(strAttrib[2]);
                        string source = strAttrib[3];
                    }

                    // Code 8 gets zero durations explicitly.
                    if (rec.propKOD_TYPE_BO == 8)
                    {
                        vLine.propMIN_DURATION = 0;
                        vLine.propMAX_DURATION = 0;
                    }


                    resultListBO.Add(vLine);
                }

                return resultListBO;
            }
            catch (SqlException vSQLException)
            {
                String message_Error_Sql = System.Convert.ToString(cSqlExecute);
                throw new System.ApplicationException
                    ("ReadRollBO_WITH_ATTR: " + message_Error_Sql + " error.>>" + vSQLException.Message);

            }

        }


        /// <summary>
        /// проверка показаний счетчика ресурсов
        /// </summary>
        /// <param name="ViborCenterRole"></param>
        /// <returns></returns>
        public static int verify_busy_resource(Center ViborCenterRole)
        {

            int cSqlExecute = 0;
            try
            {

                cSqlExecute = 1;

                int count_resurs = ViborCenterRole.count_resource;
                string name_role = ViborCenterRole.NAME_ROLE;
                string id_role = Convert.ToString(ViborCenterRole.ID_ROLE);
                int result = -1;
                cSqlExecute = 132;

                // Scans the first count_resource entries of resources and returns the index of the
                // first 0, or -1 if none is 0; {3,0,0} with a count of 3 gives 1. count_resource
                // must not exceed the length of resources.
                for (int i = 0; i < count_resurs; i++)
                {
                    int resource = ViborCenterRole.resources[i];
                    if (resource == 0)
                    {
                        result = i;
                        break;
                    }


                }
                return result;

            }
            catch (SqlException vSQLException)
            {
                String message_Error_Sql = System.Convert.ToString(cSqlExecute);
                throw new System.ApplicationException
                    ("verify_busy_resource: " + message_Error_Sql + " error.>>" + vSQLException.Message);

            }

        }

        /// <summary>
        /// получаем приоритет процесса
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="ID_Proc"></param>
        /// <returns></returns>
        public static int Get_priority_proc_by_IdProc(string connectionString, Int64 ID_Proc)
        {
            int priority = 0;

            SqlConnection cConn = new System.Data.SqlClient.SqlConnection(connectionString);
            SqlCommand cComm = new SqlCommand("valtavanSP_GET_PRIORITY_PROC", cConn);
            cComm.CommandType = CommandType.StoredProcedure;


            cComm.Parameters.Add(new SqlParameter("@parID_PROC", SqlDbType.BigInt, 8));
            cComm.Parameters["@parID_PROC"].Value = ID_Proc;

            // Output parameter that the stored procedure fills with the priority.
            cComm.Parameters.Add(new SqlParameter("@parPRIORITY_PROC", SqlDbType.Int, 0, ParameterDirection.Output, false, ((System.Byte)(0)), ((System.Byte)(0)), "PRIORITY_PROC", DataRowVersion.Default, null));

            try
            {
                cConn.Open();
                cComm.ExecuteNonQuery();
            }
            catch (SqlException vSQLException)
            {
                throw new System.ApplicationException
                      ("Get_priority_proc_by_IdProc error. " + vSQLException.Message);
            }
            finally
            {
                // The connection is closed whether or not the call failed; the output value stays
                // on the command and is read afterwards.
                cConn.Close();
            }

            // The cast needs a non-null int; a DBNull value makes it throw InvalidCastException.
            priority = (int)cComm.Parameters["@parPRIORITY_PROC"].Value;
            return priority;

        }




        /// <summary>
        /// Важная функция!!!!!
        /// Определяем состояние ролей - занятые - нет
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <returns></returns>
        public static String StringListRole(string pConnectionString)
        {
            int cSqlExecute = 0;
            string result = "";
            string name_role = "";
            Int64 id_role = 0;
            string result_IdRole = "";
            try
            {
                cSqlExecute = 1;
                SqlConnection vSqlConn = new System.Data.SqlClient.SqlConnection(pConnectionString);
                SqlCommand vSqlComm = new SqlCommand("valtavanSP_GET_LIST_POST", vSqlConn);
                vSqlComm.CommandType = CommandType.StoredProcedure;

                using (vSqlConn)
                {
                    vSqlConn.Open();
                    SqlDataReader vReader = vSqlComm.ExecuteReader();


                    while (vReader.Read())
                    {
                        // A null name becomes "-" and a null id becomes 0, so every row adds an
                        // entry.
                        if (vReader.IsDBNull(0)) name_role = "-";
                        else name_role = vReader.GetString(0);
                        if (vReader.IsDBNull(1)) id_role = 0;
                        else id_role = vReader.GetInt64(1);

                        result_IdRole = id_role.ToString();

                        // Each row appends name@id$; rows (A,3) and (B,null) give "A@3$B@0$".
                        result = result + name_role + "@" + result_IdRole + "$";
                    }
                    vReader.Close();
                }
                // Drops the trailing '$', so the example becomes "A@3$B@0"; with no rows the
                // result is an empty string.
                result = result.TrimEnd('$');


                return result;
            }
            catch (SqlException vSQLException)
            {
                String message_Error_Sql = System.Convert.ToString(cSqlExecute);
                throw new System.ApplicationException
                    ("StringListRole: " + message_Error_Sql + " error.>>" + vSQLException.Message);

            }
        }



    }
}

/*
 * Builds role-load rows for a labor-cost table of a modelled run. Finish events are taken from the
 * run's plan XML as out events with no in event of the same name. The main finish event is set
 * aside, the main chain's role rows are parsed, and side role loads are read from a stored
 * procedure for every other finish event. Side loads are added onto matching main roles, roles
 * seen only in side rows are appended, and each result is an '='-separated string with a running
 * row number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Data;
using System.Data.SqlClient;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;

namespace GaldaZa
{
    /// <summary>
    /// Функциии построения отчета "Производительность ТС"
    /// </summary>
    public class Cl_REPORT_AUX_PERF
    {
        /// <summary>
        /// Список всех завершающих событий
        /// 22/03/2015  еще условие - Выходные события для которых не создаются входные события (время смоделированной цепи меняется -
        /// без этого нового условия работать не будет)
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pDATE_TIME_RUN"></param>
        /// <returns></returns>
        public static List<long> LIST_FINISH_EVENT(string pConnectionString, string pDATE_TIME_RUN)
        {
            // Records the last step reached. It goes into the error message if an SqlException is
            // caught.
            int iMessage = 0;
            List<long> LIST_FINISH_EVENT = new List<long>();
            string strPLAN_PROCESS_RUN = "";
            // Reads the run's stored plan as an XML string. This call is outside the try, so its
            // failures are not wrapped here.
            strPLAN_PROCESS_RUN = ReadBD.READ_PLAN_PROCESS_RUN_BY_DATE_TIME(pConnectionString, pDATE_TIME_RUN);
            XElement CurPLAN_PROCESS_RUN;
            try
            {
                iMessage = 1;

                // Malformed XML makes Parse throw XmlException, which the SqlException handler
                // below does not catch.
                CurPLAN_PROCESS_RUN = XElement.Parse(strPLAN_PROCESS_RUN);
                // Lazy query over every event element at any depth whose type attribute equals
                // "out". Elements without the attribute compare as null and are skipped.
                var refXeOutEvents_Main_BD = from elem_out_event in CurPLAN_PROCESS_RUN.Descendants("event")
                                             where (string)elem_out_event.Attribute("type") == "out"
                                             select elem_out_event;
                foreach (XElement CurOutEvent in refXeOutEvents_Main_BD)
                {
                    // An out event must carry Name and id attributes. A missing one makes Value
                    // throw NullReferenceException, and a non-numeric id makes Convert.ToInt64
                    // throw FormatException.
                    string NameOutEvent = CurOutEvent.Attribute("Name").Value;
                    long extId_ExEvent = Convert.ToInt64(CurOutEvent.Attribute("id").Value);
                    // Looks for an in event with exactly the same Name, compared case-sensitively.
                    // The whole tree is scanned again for each out event.
                    var refInEvent = from elem_in_event in CurPLAN_PROCESS_RUN.Descendants("event")
                                     where (string)elem_in_event.Attribute("type") == "in" &&
                                        (string)elem_in_event.Attribute("Name") == NameOutEvent
                                     select elem_in_event;
                    //+++++++++
                    if (refInEvent.Count() <= 0)
                    {
                        // An id is kept only when no in event shares its name. For example, out
                        // "A" with id 7 and no in "A" adds 7, while out "B" with an in "B" is
                        // skipped. Ids are added in document order and duplicates are not removed.
                        LIST_FINISH_EVENT.Add(extId_ExEvent);
                    }
                }//foreach (XElement CurOutEvent in refXeOutEvents_Main_BD)

            }
            catch (SqlException exc)
            {
                string strMessage = Convert.ToString(iMessage);
                throw new ApplicationException("LIST_FINISH_EVENT: " + strMessage + " error.>>" + exc.Message);
            }
            return LIST_FINISH_EVENT;
        }//public static List<long> LIST_FINISH_EVENT( string pConnectionString,
        /// <summary>
        /// Объединенный список для создания итоговой таблицы - пользуюсь этим в русурсах для создания рабочих таблиц
        /// 07/07/2015 добавлено pPOINT_FINISH_STATIC_MODE, pPOINT_START_STATIC_MODE
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pID_RUN"></param>
        /// <param name="ID_FINISH_EVENT"></param>
        /// <param name="strSPAN_MODELING_TOTAL_RUN"></param>
        /// <returns></returns>
        public static List<string> UNITED_LIST_ZAGRUZKA_ALL_CHAIN_FOR_MAKE_TABLE(
            string pConnectionString,
            string pID_RUN,
            /// <summary>
            /// 11/05/2015 переход в статический режим
            /// 20/07/2015 переход в статический режим* - должно быть только в описании цепи не для самой цепи
            /// </summary>
            long pPOINT_START_STATIC_MODE,
            long pPOINT_FINISH_STATIC_MODE,
            /// <summary>
            /// Исходный FINISH_EVENT для статической цепи - выпиливаю его из списка сохраняя в переменной ID_FINISH_EVENT
            /// для финального обращения 
            /// </summary>
            long ID_FINISH_EVENT,
            string strSPAN_MODELING_TOTAL_RUN
            )
        {
            // Flow: list all finish events, drop ID_FINISH_EVENT, parse the main chain rows, and
            // collect side rows for the remaining finish events. Then emit the main roles with
            // side loads added, followed by roles seen only in side rows.
            int iMessage = 0;
            List<string> UNITED_LIST_ZAGRUZKA_ALL_CHAIN_FOR_MAKE_TABLE = new List<string>();
            List<Cl_RowRoleLoad> UNITED_LIST_ZAGRUZKA_NOT_BASIC = null;
            // JOB на статической цепи + SIDE для всех кроме ID_FINISH_EVENT
            iMessage = 1;
            //---------------------
            List<long> LIST_FINISH_EVENT_ALL = LIST_FINISH_EVENT(pConnectionString, pID_RUN);
            // FirstOrDefault returns 0 when the id is absent, so an id of 0 or below is never
            // removed. If the id is listed twice, Remove deletes only the first occurrence.
            long extRemove = LIST_FINISH_EVENT_ALL.FirstOrDefault<long>(x => x == ID_FINISH_EVENT);
            if (extRemove > 0)
            {
                LIST_FINISH_EVENT_ALL.Remove(extRemove);
            }
            //---------------------
            List<Cl_RowRoleLoad> UNITED_LIST_ZAGRUZKA_CHAIN_WITH_ONLY_SIDE_ROLE = new List<Cl_RowRoleLoad>(); //роли остальных завершающих событий
            List<Cl_RowRoleLoad> UNITED_LIST_ZAGRUZKA = new List<Cl_RowRoleLoad>(); //ALL roles
            //
            try
            {
                iMessage = 2;

                //Получим копию для static_mode_chain - она отличается от orijin_chain но содержит только FINISH_EVENT  - ID_FINISH_EVENT
                //orijin_chain - им будет модель без любого статистического режима
                //LIST_LOAD_LABORCOST case
                List<string> LIST_LOAD_ROLE_AND_LABORCOST_ROLE_ALL_CHAIN = Cl_MODEL_GRAF_CHAIN.UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW_AUX(
                    pConnectionString, pID_RUN, 
                    pPOINT_START_STATIC_MODE, 
                    pPOINT_FINISH_STATIC_MODE, 
                    ID_FINISH_EVENT);

                iMessage = 3;
                // Each main-chain row must have at least six '='-separated fields in the order
                // noted below. Fewer fields throw IndexOutOfRangeException, and a role name
                // containing '=' shifts the later fields.
                foreach (string CurRow in LIST_LOAD_ROLE_AND_LABORCOST_ROLE_ALL_CHAIN)
                {
                    string[] arrRow = CurRow.Split('='); //0-ID_CROSS  1-ID_ROLE  2-NAME_ROLE  3-SALARY_TYPE_ROLE  4-VACANCY_ROLE  5-LOADING_LEVEL                                                                                                              
                    string cID_CROSS = arrRow[0];
                    string cID_ROLE = arrRow[1];
                    string cNAME_ROLE = arrRow[2];
                    string cSALARY_TYPE_ROLE = arrRow[3];
                    string cVACANCY_ROLE = arrRow[4];
                    string cLOADING_LEVEL = arrRow[5];
                    iMessage = 4;
                    Cl_RowRoleLoad rowZAGRUZKA_ROLE = new Cl_RowRoleLoad();
                    // Output rows get fresh numbers from iAllCount, so the incoming field 0 does
                    // not reach the result.
                    rowZAGRUZKA_ROLE.propID_ROLE = Convert.ToInt64(cID_ROLE);
                    rowZAGRUZKA_ROLE.propNAME_ROLE = cNAME_ROLE;
                    rowZAGRUZKA_ROLE.propSALARY_TYPE_ROLE = Convert.ToInt32(cSALARY_TYPE_ROLE);
                    rowZAGRUZKA_ROLE.propVACANCY_ROLE = Convert.ToInt32(cVACANCY_ROLE);
                    // Parsed with the current culture, so the decimal separator must match the one
                    // used when the row string was built.
                    rowZAGRUZKA_ROLE.propLOADING_LEVEL = Convert.ToDouble(cLOADING_LEVEL);
                    UNITED_LIST_ZAGRUZKA.Add(rowZAGRUZKA_ROLE);
                }//foreach (string CurRow in LIST_LOAD_ROLE_AND_LABORCOST_ROLE_ALL_CHAIN)
                //-----------------
                iMessage = 5;
                foreach (long CurFINISH_EVENT in LIST_FINISH_EVENT_ALL)
                {
                    // One stored-procedure call per remaining finish event. The same role can come
                    // back from several events, and all rows are kept for summing.
                    UNITED_LIST_ZAGRUZKA_NOT_BASIC = UNITED_LIST_ZAGRUZKA_NOT_BASIC_CHAIN_FOR_FINISH_EVENT(
                        pConnectionString, pID_RUN, 
                        pPOINT_START_STATIC_MODE, 
                        pPOINT_FINISH_STATIC_MODE, 
                        CurFINISH_EVENT, strSPAN_MODELING_TOTAL_RUN);
                    iMessage = 6;
                    UNITED_LIST_ZAGRUZKA_CHAIN_WITH_ONLY_SIDE_ROLE.AddRange(UNITED_LIST_ZAGRUZKA_NOT_BASIC);
                }//foreach (long CurFINISH_EVENT in LIST_FINISH_EVENT_ALL)
                //-----------------
                iMessage = 7;
                // Remembers every main-chain role id so the side-only pass below can skip those
                // roles.
                List<long> ListRole2016 = new List<long>();
                /// Вариант 2016 года подсчета трудозатрат. Как и в выполнении проога есть статически режим
                int iAllCount = 0;
                // iAllCount numbers output rows from 1 and keeps counting through the side-only
                // rows, so numbering is continuous across both parts.
                iMessage = 8;
                foreach (Cl_RowRoleLoad ItemZAGRUZKA_ROLE in UNITED_LIST_ZAGRUZKA)
                {
                    iAllCount++;
                    iMessage = 9;
                    ListRole2016.Add(ItemZAGRUZKA_ROLE.propID_ROLE);
                    long lID_ROLE = ItemZAGRUZKA_ROLE.propID_ROLE;
                    int ijSALARY_TYPE_ROLE = ItemZAGRUZKA_ROLE.propSALARY_TYPE_ROLE;
                    string roleNAME = ItemZAGRUZKA_ROLE.propNAME_ROLE;
                    int ijVACANCY_ROLE = ItemZAGRUZKA_ROLE.propVACANCY_ROLE;
                    double rowLOADING_LEVEL_ROLE = ItemZAGRUZKA_ROLE.propLOADING_LEVEL;
                    //И теперь в UNITED_LIST_ZAGRUZKA_CHAIN_WITH_ONLY_SIDE_ROLE отберем только строки для текущей роли...
                    var refRolesNotBasic = from pz in UNITED_LIST_ZAGRUZKA_CHAIN_WITH_ONLY_SIDE_ROLE
                                           where pz.propID_ROLE == ItemZAGRUZKA_ROLE.propID_ROLE
                                           select pz;
                    iMessage = 10;
                    // Adds every side load of the same role onto the main row's load. If the main
                    // list holds a role twice, each copy receives the full side total.
                    foreach (Cl_RowRoleLoad CurItemRolesNotBasic in refRolesNotBasic)
                    {
                        rowLOADING_LEVEL_ROLE = rowLOADING_LEVEL_ROLE + CurItemRolesNotBasic.propLOADING_LEVEL;
                    }//foreach - заканчивается обход UNITED_LIST_ZAGRUZKA_NOT_BASIC - все загрузки Role(AB) по строкам моделирования ещедвигаюсь по роли

                    // Formats with up to six decimals, trailing zeros dropped, in the current
                    // culture. For example, 0.25 + 0.1 gives "0.35" and 1.0 gives "1".
                    string strrowLOADING_LEVEL_ROLE = string.Format("{0:0.######}", rowLOADING_LEVEL_ROLE);
                    // Row layout is number=ID_ROLE=NAME_ROLE=SALARY_TYPE_ROLE=VACANCY_ROLE=load.
                    // For example, a third main role 5 named X with salary type 1, vacancy 2 and
                    // load 0.35 becomes "3=5=X=1=2=0.35".
                    string ItemLoadingTotalTime = Convert.ToString(iAllCount) + "=" +
                        Convert.ToString(lID_ROLE) + "=" + roleNAME + "=" + Convert.ToString(ijSALARY_TYPE_ROLE) + "=" +
                        Convert.ToString(ijVACANCY_ROLE) + "=" + strrowLOADING_LEVEL_ROLE;
                    UNITED_LIST_ZAGRUZKA_ALL_CHAIN_FOR_MAKE_TABLE.Add(ItemLoadingTotalTime);
                    //
                }//foreach - заканчивается обход UNITED_LIST_ZAGRUZKA  - все загрузки Role(AB) по строкам моделирования ещедвигаюсь по роли
                //---------- Здесь еще нужно посчитать роли которые относятся только к финишному событию...
                List<long> SideRoleList = new List<long>();
                iMessage = 11;
                // Collects distinct ids of roles that occur in side rows but not in the main
                // chain, in order of first appearance.
                foreach (Cl_RowRoleLoad itemRol in UNITED_LIST_ZAGRUZKA_CHAIN_WITH_ONLY_SIDE_ROLE)
                {
                    iMessage = 12;
                    long rtRoleMain = itemRol.propID_ROLE;
                    iMessage = 13;
                    bool isRol = ListRole2016.Contains(rtRoleMain);
                    if (!isRol)
                    {
                        iMessage = 14;
                        bool isRolSid = SideRoleList.Contains(rtRoleMain);
                        if (!isRolSid)
                        {
                            iMessage = 15;
                            SideRoleList.Add(rtRoleMain);
                        }
                    }
                }//foreach (Cl_RowRoleLoad itemRol in UNITED_LIST_ZAGRUZKA_CHAIN_WITH_ONLY_SIDE_ROLE)
                //--Готово теперь формирую по ним строки...- === =  =  =   =   =    =     = = ==   = =  = == = = ==
                string RoleNotBasicSideName = "";
                int RoleNotBasicjSALARY_TYPE_ROLE = 0;
                int RoleNotBasicjVACANCY_ROLE = 0;
                //
                iMessage = 16;
                // Assigned inside the loop from the matched rows. Every id in SideRoleList has at
                // least one match, so this holds the current role when its row is built.
                long RoleNotBasicID = 0;
                // For each side-only role, sums all its side loads and takes name, salary type and
                // vacancy from the last matching row. For example, role 9 with loads 0.3 and 0.2
                // yields 0.5.
                foreach (long RoleNotBasicSide in SideRoleList)
                {
                    iMessage = 17;
                    double RoleNotBasicLoad = 0;
                    var refRolesNotBasicSide = from pzS in UNITED_LIST_ZAGRUZKA_CHAIN_WITH_ONLY_SIDE_ROLE
                                               where pzS.propID_ROLE == RoleNotBasicSide
                                               select pzS;
                    iMessage = 18;
                    foreach (Cl_RowRoleLoad CurItemRolNotBasic in refRolesNotBasicSide)
                    {
                        RoleNotBasicID = CurItemRolNotBasic.propID_ROLE;
                        RoleNotBasicSideName = CurItemRolNotBasic.propNAME_ROLE;
                        RoleNotBasicjSALARY_TYPE_ROLE = CurItemRolNotBasic.propSALARY_TYPE_ROLE;
                        RoleNotBasicjVACANCY_ROLE = CurItemRolNotBasic.propVACANCY_ROLE;
                        RoleNotBasicLoad = RoleNotBasicLoad + CurItemRolNotBasic.propLOADING_LEVEL;
                    }//foreach - заканчивается обход загрузок текущей роли
                    //
                    iAllCount++;
                    iMessage = 19;
                    string strRoleNotBasicSide = string.Format("{0:0.######}", RoleNotBasicLoad);
                    // Same layout as the main rows, with numbering continuing after the last main
                    // row.
                    string WrkItemLoadingTotalTime = Convert.ToString(iAllCount)
                        + "=" + Convert.ToString(RoleNotBasicID) + "=" + RoleNotBasicSideName + "=" +
                        Convert.ToString(RoleNotBasicjSALARY_TYPE_ROLE) + "=" + Convert.ToString(RoleNotBasicjVACANCY_ROLE) + "=" + strRoleNotBasicSide;
                    iMessage = 20;
                    UNITED_LIST_ZAGRUZKA_ALL_CHAIN_FOR_MAKE_TABLE.Add(WrkItemLoadingTotalTime);//элемент для одной роли - AB - ... - === =  =  =   =   =    =     = = ==   = =  = == = = ==
                }//foreach (long RoleNotBasicSide in SideRoleList)
                //+++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++++
            }
            catch (SqlException exc)
            {
                // Only SqlException is wrapped with the step number. Format errors from Convert
                // and index errors propagate as they are.
                string strMessage = Convert.ToString(iMessage);
                throw new ApplicationException("UNITED_LIST_ZAGRUZKA_ALL_CHAIN_FOR_MAKE_TABLE: " + strMessage + " error.>>" + exc.Message);
            }
            //
            return UNITED_LIST_ZAGRUZKA_ALL_CHAIN_FOR_MAKE_TABLE;
        }//public static List< string> UNITED_LIST_ZAGRUZKA_ALL_CHAIN_FOR_MAKE_TABLE
        /// <summary>
        /// Загрузка Role(AB) для строк базы без данныхз для пар Role+Operation основной (ID_Operation_Main)
        /// 07/07/2015  (pPOINT_START_STATIC_MODE, pPOINT_FINISH_STATIC_MODE)
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pID_RUN"></param>
        /// <param name="pPOINT_START_STATIC_MODE"></param>
        /// <param name="pPOINT_FINISH_STATIC_MODE"></param>
        /// <param name="ID_FINISH_EVENT"></param>
        /// <param name="strSPAN_MODELING_TOTAL_RUN"></param>
        /// <returns></returns>
        public static List<Cl_RowRoleLoad> UNITED_LIST_ZAGRUZKA_NOT_BASIC_CHAIN_FOR_FINISH_EVENT(
            string pConnectionString,
            string pID_RUN,
            long pPOINT_START_STATIC_MODE, //07/07/2015
            long pPOINT_FINISH_STATIC_MODE,
            long ID_FINISH_EVENT,
            string strSPAN_MODELING_TOTAL_RUN)
        {
            // Runs DOC_MODEL_ZAGRUZKA_ROLE_NOT_BASIC_CHAIN for one run and finish event. Each
            // returned row becomes a Cl_RowRoleLoad whose load is its time to load divided by
            // vacancy times the total modelled span.
            int iMessage = 0;
            long RoleID;
            string RoleName;
            int VACANCY_ROLE;
            int SALARY_TYPE_ROLE;
            int TIME_TO_LOAD;
            iMessage = 1;
            List<Cl_RowRoleLoad> RESULT_ZAGRUZKA_ALL_CHAIN_FOR_MAKE_TABLE = new List<Cl_RowRoleLoad>();
            // The span arrives as a string. A non-numeric value throws FormatException here,
            // outside the try.
            long lSPAN_MODELING_TOTAL_RUN = Convert.ToInt64(strSPAN_MODELING_TOTAL_RUN);
            //
            try
            {
                iMessage = 1;
                SqlConnection Conn = new SqlConnection(pConnectionString);
                SqlCommand cmd = new SqlCommand("DOC_MODEL_ZAGRUZKA_ROLE_NOT_BASIC_CHAIN", Conn);
                // Allows up to 600 seconds for the procedure instead of the default 30.
                cmd.CommandTimeout = 600;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@parID_RUN", SqlDbType.VarChar, 15));
                cmd.Parameters["@parID_RUN"].Value = pID_RUN;
                cmd.Parameters.Add(new SqlParameter("@parID_EVENT_FINISH", SqlDbType.BigInt));
                cmd.Parameters["@parID_EVENT_FINISH"].Value = ID_FINISH_EVENT;

                // The using block disposes the connection even if reading throws.
                using (Conn)
                {
                    Conn.Open();
                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        // Columns are read by position: 0 role id as bigint, 1 name, then 2 salary
                        // type, 3 vacancy and 4 time to load as int. A different SQL type makes
                        // the Get call throw.
                        if (rdr.IsDBNull(0))
                            RoleID = 0;
                        else
                            RoleID = rdr.GetInt64(0);

                        if (rdr.IsDBNull(1))
                            RoleName = "-";
                        else
                            RoleName = rdr.GetString(1);

                        // A NULL salary type becomes 1, and 0 is forced to 1 below, so the value
                        // is never 0 afterwards. Other values pass through.
                        if (rdr.IsDBNull(2))
                            SALARY_TYPE_ROLE = 1;
                        else
                            SALARY_TYPE_ROLE = rdr.GetInt32(2);

                        //Если 0 то обязательно приводим к 1
                        //19/08/2013
                        if (SALARY_TYPE_ROLE == 0)
                        {
                            SALARY_TYPE_ROLE = 1;
                        }

                        if (rdr.IsDBNull(3))
                            VACANCY_ROLE = 0;
                        else
                            VACANCY_ROLE = rdr.GetInt32(3);

                        if (rdr.IsDBNull(4))
                            TIME_TO_LOAD = 0;
                        else
                            TIME_TO_LOAD = rdr.GetInt32(4);

                        // Load = TIME_TO_LOAD / (VACANCY_ROLE × span). For example, 3600 / (2 ×
                        // 7200) = 0.25. Vacancy 0 gives 0, while a span of 0 with nonzero vacancy
                        // gives double infinity or NaN instead of an exception.
                        double LOADING_LEVEL_ROLE = (VACANCY_ROLE == 0) ? 0 : TIME_TO_LOAD / ((double)VACANCY_ROLE * (double)lSPAN_MODELING_TOTAL_RUN); //будем хранить набирать в double и конвертить в строку при записи на диск
                        //
                        Cl_RowRoleLoad rowZAGRUZKA_ROLE = new Cl_RowRoleLoad();
                        rowZAGRUZKA_ROLE.propID_ROLE = RoleID;
                        rowZAGRUZKA_ROLE.propNAME_ROLE = RoleName;
                        rowZAGRUZKA_ROLE.propSALARY_TYPE_ROLE = SALARY_TYPE_ROLE;
                        rowZAGRUZKA_ROLE.propVACANCY_ROLE = VACANCY_ROLE;
                        rowZAGRUZKA_ROLE.propLOADING_LEVEL = LOADING_LEVEL_ROLE;
                        //
                        RESULT_ZAGRUZKA_ALL_CHAIN_FOR_MAKE_TABLE.Add(rowZAGRUZKA_ROLE);
                    }//while (rdr.Read())
                    rdr.Close();
                }//using (Conn)
            }
            catch (SqlException exc)
            {
                string strMessage = Convert.ToString(iMessage);
                // Wraps the server error with the method name. The step number is always 1 in this
                // method.
                throw new ApplicationException("UNITED_LIST_ZAGRUZKA_NOT_BASIC_CHAIN_FOR_FINISH_EVENT: " + strMessage + " error.>>" + exc.Message);
            }
            // Rows keep the order the procedure returned them in. An empty result gives an empty
            // list.
            return RESULT_ZAGRUZKA_ALL_CHAIN_FOR_MAKE_TABLE;
        }//public static List<Cl_RowRoleLoad> UNITED_LIST_ZAGRUZKA_NOT_BASIC_CHAIN_FOR_FINISH_EVENT(
    }
}

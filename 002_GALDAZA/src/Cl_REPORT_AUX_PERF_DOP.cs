using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Data.SqlClient;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;

namespace GaldaZa
{
    /// <summary>
    /// Функциии построения отчета "Производительность ТС"
    /// </summary>
    public class Cl_REPORT_AUX_PERF_DOP
    {
        /// <summary>
        /// Таблица трудозатрат по ролям цепи:
        /// для каждой роли подсчитываем нормо-часы и оплату, в конце строка "Итого"
        /// </summary>
        /// <param name="pDATE_TIME_RUN"></param>
        /// <param name="pFINISH_EVENT"></param>
        /// <param name="United_List_ZAGRUZKA"></param>
        /// <returns></returns>
        public static List<string> CHAIN_MAKE_TABLE_LABOR_COST_ALL_CHAIN(
            string pConnectionString,
            string pDATE_TIME_RUN,
            long pFINISH_EVENT,
            List<string> United_List_ZAGRUZKA, //LIST_LOAD_ROLE_AND_LABORCOST_ROLE_ALL_CHAIN
            long TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN,
            long TIME_POINT_EXIT_FROM_STATIC_CHAIN,
            //
            double par_dbAVG_TIME_EXEC_CHAIN,
            string sSPAN_MODELING_TOTAL_RUN)
        {
            // iMessage records the last step reached and goes into the message of a wrapped
            // SqlException. Only SqlException is wrapped, so format and index errors propagate
            // unchanged.
            int iMessage = 0;
            //Получим список ID всех SIDE для данной ЦЕПИ (на этой цепи)
            List<long> lstOnlySIDE = LIST_ROLE_ONLY_SIDE_CHAIN(pConnectionString, pDATE_TIME_RUN, TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN,
                TIME_POINT_EXIT_FROM_STATIC_CHAIN, pFINISH_EVENT, sSPAN_MODELING_TOTAL_RUN);
            //
            List<string> ReturnList = new List<string>();
            //
            int cntRows = 0;
            double SumLoad = 0;
            double SumREZULTAT = 0;
            //
            try
            {
                iMessage = 1;
                // Each input row needs at least six '='-separated fields: id, role id, name,
                // salary type, vacancy count and loading level. A '=' inside the name shifts every
                // later field.
                foreach (string CurRow in United_List_ZAGRUZKA)
                {
                    string[] arrIdStroka = CurRow.Split('=');
                    string IDStroka = arrIdStroka[0];
                    string ID_ROLE = arrIdStroka[1];
                    string NAME_ROLE = arrIdStroka[2];
                    string SALARY_TYPE_ROLE = arrIdStroka[3];
                    string VACANCY_ROLE = arrIdStroka[4];
                    string LOADING_LEVEL = arrIdStroka[5];
                    //
                    long pID_ROLE = Convert.ToInt64(ID_ROLE);
                    string PayMan = Cl_REPORT_AUX_DOP.GET_PAY_ROLE(pConnectionString, pID_ROLE);
                    // GET_PAY_ROLE must return at least two '='-separated values, read as minimum
                    // and maximum pay.
                    string[] arrPayMan = PayMan.Split('=');
                    string strMinPayMan = arrPayMan[0];
                    string strMaxPayMan = arrPayMan[1];            
                    //Расчет часть 1 - вместо par_dbAVG_TIME_EXEC_CHAIN - статистическое время выполнения цепи
                    //если данная роль принадлежит только последней цепи, то берем время длительности всей концепции
                    double par_dbAVG_TIME_EXEC_CHAIN_WRK = 0;
                    long lWRK_ID_ROLE = Convert.ToInt64(ID_ROLE);
                    // Roles found only on other chains are charged for the whole modelling span.
                    // All other roles use the average chain execution time.
                    bool bIs_lWRK_ID_ROLE = lstOnlySIDE.Contains(lWRK_ID_ROLE);//true - выбираем время модели, иначе время статистическое
                    if (bIs_lWRK_ID_ROLE)
                    {
                        // The span string must parse as a whole number. Otherwise Convert throws
                        // FormatException, which is not wrapped.
                        par_dbAVG_TIME_EXEC_CHAIN_WRK = Convert.ToInt64(sSPAN_MODELING_TOTAL_RUN);
                    }
                    else
                    {
                        par_dbAVG_TIME_EXEC_CHAIN_WRK = par_dbAVG_TIME_EXEC_CHAIN;
                    }
                    double wrkSALARY_TYPE_ROLE = Convert.ToDouble(LOADING_LEVEL);
                    string STR_SALARY_TYPE_ROLE = "";
                    int iSALARY_TYPE_ROLE = Convert.ToInt32(SALARY_TYPE_ROLE);
                    double dbPART_1 = 0;
                    // Salary type 1 ignores the loading level, and any other value multiplies by
                    // it. For example, 7200 s with 2 vacancies gives 7200/3600*2 = 4 norm-hours,
                    // and with loading 0.5 the other type gives 2.
                    if (iSALARY_TYPE_ROLE == 1)
                    {
                        STR_SALARY_TYPE_ROLE = "Повременная"; //Временная
                        dbPART_1 =
                            (par_dbAVG_TIME_EXEC_CHAIN_WRK / (double)3600) * Convert.ToDouble(VACANCY_ROLE);
                    }
                    else
                    {
                        STR_SALARY_TYPE_ROLE = "Сдельная";
                        dbPART_1 =
                                (par_dbAVG_TIME_EXEC_CHAIN_WRK / (double)3600) * wrkSALARY_TYPE_ROLE * Convert.ToDouble(VACANCY_ROLE);
                    }
                    dbPART_1 = Math.Round(dbPART_1, 6);// количество выполненных нормо-часов для текущей роли

                    string strPART_1 = string.Format("{0:0.######}", dbPART_1);
                    //Расчет часть 2 - ПОПРАВляю НЕПРАВИЛЬНЫЙ расчет - strMinPayMan+strMaxPayMan/2- получаем tmp1
                    //- зарплата за час далее tmp1 / 164 - зарплата за нормочас -
                    // БЫЛО -  количество выполненных нормо-часов для текущей роли * зарплату за нормочас для данной роли
                    double dbPART_2_TMP = ((Convert.ToDouble(strMaxPayMan) + Convert.ToDouble(strMinPayMan)) / (double)2);
                    // Pay per norm-hour is the midpoint of the minimum and maximum pay divided by
                    // 164. For example, min 30000 and max 50000 give 40000/164 ≈ 243.902439, so 4
                    // norm-hours cost ≈ 975.609756.
                    double dbPART_2 = dbPART_2_TMP / (double)164;//30/07/2015 - БыЛО 26.4
                    double dbPART_3 = dbPART_1 * dbPART_2;
                    dbPART_3 = Math.Round(dbPART_3, 6);
                    string strPART_3 = string.Format("{0:0.######}", dbPART_3);

                    // The total counts vacancies, not rows.
                    cntRows = cntRows + Convert.ToInt32(VACANCY_ROLE);
                    SumLoad = SumLoad + dbPART_1;
                    SumREZULTAT = SumREZULTAT + dbPART_3;

                    // Output rows have six fields and drop the role id and the loading level. The
                    // total row uses the same layout, with "-" in the id and salary-type slots.
                    string NEW_United_List_ZAGRUZKA = IDStroka + "=" + NAME_ROLE + "=" +
                        STR_SALARY_TYPE_ROLE + "=" + VACANCY_ROLE + "=" + strPART_1 + "=" + strPART_3;
                    ReturnList.Add(NEW_United_List_ZAGRUZKA);
                }//foreach (string CurRow in United_List_ZAGRUZKA)

                // Добавляем строчку "Итого"
                string strcntRows = Convert.ToString(cntRows);
                // The totals add the already rounded per-role values and are written unrounded
                // with Convert.ToString, so they can show more than six decimals.
                string strSumLoad = Convert.ToString(SumLoad);
                string strSumREZULTAT = Convert.ToString(SumREZULTAT);
                string strIT0G = "-" + "=" + "Итого:" + "=" + "-" + "=" + strcntRows + "=" + strSumLoad + "=" + strSumREZULTAT;

                ReturnList.Add(strIT0G);
                //
            }
            catch (SqlException exc)
            {
                string strMessage = Convert.ToString(iMessage);
                throw new ApplicationException("CHAIN_MAKE_TABLE_LABOR_COST_ALL_CHAIN: " + strMessage + " error.>>" + exc.Message);
            }

            return ReturnList;
        }//public static List< string> CHAIN_MAKE_TABLE_LABOR_COST_ALL_CHAIN

        /// <summary>
        /// Список ролей для данной моделируемой цепи - которые относятся только к ней
        /// (используем для вычисления реального времени)
        /// </summary>
        /// <param name="pConnectionString"></param>
        /// <param name="pID_RUN"></param>
        /// <param name="pPOINT_START_STATIC_MODE"></param>
        /// <param name="pPOINT_FINISH_STATIC_MODE"></param>
        /// <param name="ID_FINISH_EVENT"></param>
        /// <param name="sSPAN_MODELING_TOTAL_RUN"></param>
        /// <returns></returns>
        public static List<long> LIST_ROLE_ONLY_SIDE_CHAIN(string pConnectionString,
            string pID_RUN,
            long pPOINT_START_STATIC_MODE,
            long pPOINT_FINISH_STATIC_MODE,
            long ID_FINISH_EVENT,
            string sSPAN_MODELING_TOTAL_RUN)
        {
            int iMessage = 0;            
            //
            List<long> ReturnList = new List<long>();
            List<long> ReturnList_OnlySide = new List<long>();
            List<string> LIST_ZAGRUZKA_ALL_CHAIN = null;
            List<Cl_RowRoleLoad> CurLIST_ZAGRUZKA_NOT_BASIC = null;
            //
            iMessage = 1;
            // These calls run before the try block, so a SqlException raised here is not wrapped.
            List<long> LIST_FINISH_EVENT_ALL = Cl_REPORT_AUX_PERF.LIST_FINISH_EVENT(pConnectionString, pID_RUN);
            iMessage = 2;
            // FirstOrDefault yields 0 when the event is absent, and the > 0 test then skips
            // removal. Remove drops only the first match, leaving the other finish events in the
            // list.
            long extRemove = LIST_FINISH_EVENT_ALL.FirstOrDefault<long>(x => x == ID_FINISH_EVENT);
            if (extRemove > 0)
            {
                LIST_FINISH_EVENT_ALL.Remove(extRemove);
            }
            List<Cl_RowRoleLoad> UNITED_LIST_ZAGRUZKA_NOT_BASIC = new List<Cl_RowRoleLoad>();
            //            
            try
            {
                //Расчет 1 Достаем все роли для данной моделюруемой цепи (статической AB-ADGCFH)
                //LABOR_COST case
                iMessage = 2;
                LIST_ZAGRUZKA_ALL_CHAIN = Cl_MODEL_GRAF_CHAIN.UNITED_LIST_ZAGRUZKA_CHAIN_FOR_MAKE_TABLE_NEW_AUX(
                    pConnectionString, pID_RUN,
                    pPOINT_START_STATIC_MODE,
                    pPOINT_FINISH_STATIC_MODE,
                    ID_FINISH_EVENT);

                iMessage = 3;
                // This collects the role ids of the chain ending at ID_FINISH_EVENT, taken from
                // the second field of each row. Duplicates are kept, which only affects the
                // Contains checks below.
                foreach (string CurRow in LIST_ZAGRUZKA_ALL_CHAIN)
                {
                    string[] arrRow = CurRow.Split('='); //1-ID_ROLE
                    string cID_CROSS = arrRow[0];
                    string cID_ROLE = arrRow[1];                    
                    ReturnList.Add(Convert.ToInt64(cID_ROLE));
                }//foreach (string CurRow in LIST_ZAGRUZKA_ALL_CHAIN)
                //-----------------                
                iMessage = 4;
                //Расчет Роли каждой цепи, которые должны входить в расчет трудозатрат 
                //но только для тех ролей, которые не входят в список Основной цепи. 
                //Для этого получим:

                //
                foreach (long CurFINISH_EVENT in LIST_FINISH_EVENT_ALL)
                {
                    //  Список всех ролей которые необходимы для запуска цепи в целом
                    CurLIST_ZAGRUZKA_NOT_BASIC = Cl_REPORT_AUX_PERF.UNITED_LIST_ZAGRUZKA_NOT_BASIC_CHAIN_FOR_FINISH_EVENT(
                        pConnectionString, pID_RUN,
                        pPOINT_START_STATIC_MODE,
                        pPOINT_FINISH_STATIC_MODE,
                        CurFINISH_EVENT, sSPAN_MODELING_TOTAL_RUN);
                    //
                    iMessage = 5;
                    // Role rows from every other finish event are pooled before filtering.
                    UNITED_LIST_ZAGRUZKA_NOT_BASIC.AddRange(CurLIST_ZAGRUZKA_NOT_BASIC);
                }//foreach (long CurFINISH_EVENT in LIST_FINISH_EVENT_ALL)

                //
                iMessage = 6;
                //----------------------------- полученных Ролей по обоим циклам
                //----------- но только тех ролей строки которых не встречаются в NORRADEX (совпадений: ВПЕРВЫЕ - в этих моделируемых цепях)
                //

                foreach (Cl_RowRoleLoad itemRol in UNITED_LIST_ZAGRUZKA_NOT_BASIC)
                {
                    //Для проверки по списку Role(AB) основой цепи
                    iMessage = 7;
                    long rtRoleMain = itemRol.propID_ROLE;
                    //--Новое условие по ID_ROLE
                    iMessage = 8;
                    // A role counts as side-only when it is missing from the main chain list. Each
                    // such id is added once, in order of first appearance. An empty result means
                    // every pooled role also appears on the main chain.
                    bool isRol = ReturnList.Contains(rtRoleMain);
                    if (!isRol)
                    {
                        iMessage = 9;
                        //( Такого ID_ROLE - еще не было УЧИТЫВАЕТ [исключает дубли] 
                        //тут начинаем создавать список ролей относящихся к цепи только
                        bool isRolSid = ReturnList_OnlySide.Contains(rtRoleMain);
                        if (!isRolSid)
                        {
                            iMessage = 10;
                            ReturnList_OnlySide.Add(rtRoleMain);
                        }//bool isRolSid = ReturnList_OnlySide.Contains(rtRoleMain);
                    }//bool isRol = ReturnList.Contains(rtRoleMain);
                }//foreach (Cl_RowRoleLoad itemRol in UNITED_LIST_ZAGRUZKA_NOT_BASIC)

                //
            }
            catch (SqlException exc)
            {
                string strMessage = Convert.ToString(iMessage);
                throw new ApplicationException("LIST_ROLE_ONLY_SIDE_CHAIN: " + strMessage + " error.>>" + exc.Message);
            }
            //
            return ReturnList_OnlySide;
        }//public static List<long> LIST_ROLE_ONLY_SIDE_CHAIN(string pConnectionString
    }
}

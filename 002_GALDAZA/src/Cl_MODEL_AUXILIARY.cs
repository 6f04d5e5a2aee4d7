using System;

namespace GaldaZa
{
    /// <summary>
    /// Вспомогательные функции модели: сводят вызовы моделирования и отчетов к уже существующим функциям
    /// (CLASS_MISC_FUNC, ReadBD, Cl_REPORT_AUX_DOP)
    /// </summary>
    public class Cl_MODEL_AUXILIARY
    {
        // Свободное рабочее место центра: индекс или -1, если все заняты
        public static int Get_free_resurce(Center ViborCenterRole)
        {
            return CLASS_MISC_FUNC.verify_busy_resource(ViborCenterRole);
        }

        // Время модели (сек.) в виде строки чч:мм:сс; часы не ограничены сутками
        public static string TransformTime(string sTime)
        {
            // Convert.ToInt64 throws FormatException on text that is not an integer and turns a
            // null string into 0, which formats as "00:00:00".
            long lTime = Convert.ToInt64(sTime);
            // Hours are not wrapped at 24. For "3725": 3725 / 3600 = 1, 3725 % 3600 / 60 = 2, 3725
            // % 60 = 5, giving "01:02:05"; "90000" gives "25:00:00".
            return String.Format("{0:00}:{1:00}:{2:00}", lTime / 3600, lTime % 3600 / 60, lTime % 60);
        }

        // Число вакансий должности
        public static int GET_COUNT_NUMBER_VACANCY_POST(string connectionString, long pID_POST)
        {
            return ReadBD.GET_NUMBER_VACANCY_POST(connectionString, pID_POST);
        }

        // Продолжительность моделирования цепочки: от ее начала до ее окончания
        public static int GET_SPAN_MODELING_CHAIN(string pConnectionString, string ID_RUN, long pSTART_EVENT, long pFINISH_EVENT)
        {
            // The finish time is read by pFINISH_EVENT alone and the start by pSTART_EVENT alone;
            // a negative result means the finish read is earlier than the start.
            return Cl_REPORT_AUX_DOP.TAKE_TIME_FINISH_CHAIN(pConnectionString, ID_RUN, pFINISH_EVENT)
                - Cl_REPORT_AUX_DOP.TAKE_TIME_START_CHAIN(pConnectionString, ID_RUN, pSTART_EVENT);
        }

        // Продолжительность входа в статику: от начала цепочки до точки входа в статику
        public static int GET_SPAN_ENTER_TO_STATIC_CHAIN(string pConnectionString, string ID_RUN, long pSTART_EVENT, long pFINISH_EVENT)
        {
            return Cl_REPORT_AUX_DOP.TAKE_TIME_POINT_FINISH_ENTER_TO_STATIC_CHAIN(pConnectionString, ID_RUN, pSTART_EVENT, pFINISH_EVENT)
                - Cl_REPORT_AUX_DOP.TAKE_TIME_START_CHAIN(pConnectionString, ID_RUN, pSTART_EVENT);
        }

        // Продолжительность выхода из статики: от точки выхода из статики до окончания цепочки
        public static int GET_SPAN_EXIT_FROM_STATIC_CHAIN(string pConnectionString, string ID_RUN, long pSTART_EVENT, long pFINISH_EVENT)
        {
            return Cl_REPORT_AUX_DOP.TAKE_TIME_FINISH_CHAIN(pConnectionString, ID_RUN, pFINISH_EVENT)
                - Cl_REPORT_AUX_DOP.TAKE_TIME_POINT_EXIT_FROM_STATIC_CHAIN(pConnectionString, ID_RUN, pSTART_EVENT, pFINISH_EVENT);
        }
    }
}

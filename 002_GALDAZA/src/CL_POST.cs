using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.CodeDom.Compiler;

namespace GaldaZa
    {
    /// <summary>
    /// Plain holder for one position row. Setters store values as given: nothing checks STATUS or
    /// SALARY_TYPE codes, a negative NUMBER_VACANCY, or null strings. A DATE_CREATE or
    /// FK_ID_NUMBER_ORDER that is never set keeps DateTime.MinValue or 0.
    /// </summary>
    public class CL_POST
        {
        #region ОПИСАНИЕ ПЕРЕМЕННЫХ 
        // Индекс должности
        private Int64 ID_POST;
        //	Код должности
        private String KOD_POST;
        //	Наименование должности
        private String NAME_POST;
        //	Сокращённое наименввание должности
        private String SHORT_NAME_POST;
        //	Ссылка на документ о создании должности
        private Int64 FK_ID_NUMBER_ORDER;
        //	Текущая дата создания
        private DateTime DATE_CREATE;
        // Количество ставок по щтатному расписанию
        private int NUMBER_VACANCY;
        // Статус должности
        private int STATUS;
        // Тип оплаты
        private int SALARY_TYPE;

        #endregion
        #region ОПИСАНИЕ СВОЙСТВ 
        //Индекс должности
        public Int64 propID_POST { get { return ID_POST; } set { ID_POST = value; } }
        //	Код должности
        public String propKOD_POST { get { return KOD_POST; } set { KOD_POST = value; } }
        //	Наименование должности
        public String propNAME_POST { get { return NAME_POST; } set { NAME_POST = value; } }
        //	Сокращённое наименввание должности
        public String propSHORT_NAME_POST { get { return SHORT_NAME_POST; } set { SHORT_NAME_POST = value; } }
        //	Ссылка на документ о создании должности
        public Int64 propFK_ID_NUMBER_ORDER { get { return FK_ID_NUMBER_ORDER; } set { FK_ID_NUMBER_ORDER = value; } }
        //	Текущая дата создания
        public DateTime propDATE_CREATE { get { return DATE_CREATE; } set { DATE_CREATE = value; } }
        // Количество ставок по щтатному расписанию
        public int propNUMBER_VACANCY { get { return NUMBER_VACANCY; } set { NUMBER_VACANCY = value; } }
        // Статус должности
        public int propSTATUS { get { return STATUS; } set { STATUS = value; } }
        // Тип оплаты
        public int propSALARY_TYPE { get { return SALARY_TYPE; } set { SALARY_TYPE = value; } }
        #endregion



        }//CL_POST
    }//GaldaZa

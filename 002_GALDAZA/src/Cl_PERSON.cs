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
    /// Plain holder for one employee row, with no validation. INIT_NAME and INIT_PATRON are set
    /// separately and are never derived from FAMILY, NAME_PERSON and PATRONYMIC, so they can
    /// disagree with them. DATE_BIRTH, DOC_GIVE_DATE and DATE_CREATE keep DateTime.MinValue when
    /// never set. EDUC_GOD_FINISH is a string, so no year range is enforced. Every string may be
    /// null.
    /// </summary>
    public class CL_PERSON
        {
        #region ОПИСАНИЕ ПЕРЕМЕННЫХ 
        // Индекс сотрудника
        private Int64 ID_PERSON;
        // Табельный номер 
        private String CLOCK_NUMBER;
        // Фамилия 
        private String FAMILY;
        // Имя 
        private String NAME_PERSON;
        // Отчество 
        private String PATRONYMIC;
        // И.О.Ф  
        private String INIT_NAME;
        // Ф.И.О.
        private String INIT_PATRON;
        // Дата рождения 
        private DateTime DATE_BIRTH;
        //  Телефон 
        private String TEL;
        // E- мейл  
        private String EMAIL;
        // Вид документа, дающий право занимать должность
        private String DOC_NAME;
        // Серия документа, дающий право занимать должность
        private String DOC_SERIES;
        // Номер документа, дающий право занимать должность
        private String DOC_NUMBER;
        // Орган выдачи документа, дающий право занимать должность
        private String DOC_GIVE_ORG;
        // Дата выдачи документа, дающий право занимать должность
        private DateTime DOC_GIVE_DATE;
        // Образование
        private String EDUC;
        // Образовательная организация
        private String EDUC_ORG;
        // Год окончания
        private String EDUC_GOD_FINISH;
        // Текущая дата
        private DateTime DATE_CREATE;
        #endregion
        #region ОПИСАНИЕ СВОЙСТВ
        /// <summary>
        /// ID_PERSON is 0 until set; nothing here treats 0 as an unsaved record or rejects it.
        /// </summary>
        public Int64 propID_PERSON { get { return ID_PERSON; } set { ID_PERSON = value; } }
        // Табельный номер 
        public String propCLOCK_NUMBER { get { return CLOCK_NUMBER; } set { CLOCK_NUMBER = value; } }
        // Фамилия 
        public String propFAMILY { get { return FAMILY; } set { FAMILY = value; } }
        // Имя 
        public String propNAME_PERSON { get { return NAME_PERSON; } set { NAME_PERSON = value; } }
        // Отчество 
        public String propPATRONYMIC { get { return PATRONYMIC; } set { PATRONYMIC = value; } }
        // И.О.Ф  
        public String propINIT_NAME { get { return INIT_NAME; } set { INIT_NAME = value; } }
        // Ф.И.О.
        public String propINIT_PATRON { get { return INIT_PATRON; } set { INIT_PATRON = value; } }
        // Дата рождения 
        public DateTime propDATE_BIRTH { get { return DATE_BIRTH; } set { DATE_BIRTH = value; } }
        //  Телефон 
        public String propTEL { get { return TEL; } set { TEL = value; } }
        // E- мейл  
        public String propEMAIL { get { return EMAIL; } set { EMAIL = value; } }
        // Вид документа, дающий право занимать должность
        public String propDOC_NAME { get { return DOC_NAME; } set { DOC_NAME = value; } }
        // Серия документа, дающий право занимать должность
        public String propDOC_SERIES { get { return DOC_SERIES; } set { DOC_SERIES = value; } }
        // Номер документа, дающий право занимать должность
        public String propDOC_NUMBER { get { return DOC_NUMBER; } set { DOC_NUMBER = value; } }
        // Орган выдачи документа, дающий право занимать должность
        public String propDOC_GIVE_ORG { get { return DOC_GIVE_ORG; } set { DOC_GIVE_ORG = value; } }
        // Дата выдачи документа, дающий право занимать должность
        public DateTime propDOC_GIVE_DATE { get { return DOC_GIVE_DATE; } set { DOC_GIVE_DATE = value; } }
        // Образование
        public String propEDUC { get { return EDUC; } set { EDUC = value; } }
        // Образовательная организация
        public String propEDUC_ORG { get { return EDUC_ORG; } set { EDUC_ORG = value; } }
        // Год окончания
        public String propEDUC_GOD_FINISH { get { return EDUC_GOD_FINISH; } set { EDUC_GOD_FINISH = value; } }
        // Текущая дата
        public DateTime propDATE_CREATE { get { return DATE_CREATE; } set { DATE_CREATE = value; } }
        #endregion



        }//CL_PERSON
    }//GaldaZa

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
    /// Public fields, not properties. ID_PROC is described as a PERSON_ID, and priority_proc is
    /// stored without a range check.
    /// </summary>
    public class Cl_Proc_Center
        {
        #region ОПИСАНИЕ ПЕРЕМЕННЫХ 
        // Имя назначенной роли
        public String NAME_ROLE;
        // Id назначенной роли
        public Int64 ID_ROLE;
        // Имя процедуры (ФИО)
        public String NAME_PROC;
        // Id процедуры (PERSON_ID)
        public Int64 ID_PROC;
        // ПРИОРИТЕТ ПРОЦЕДУРЫ (В СТРУКТУРЕ ЦСУ)
        public Int32 priority_proc;
        #endregion
        }//Cl_Proc_Center
    }//GaldaZa

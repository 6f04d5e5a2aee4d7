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
    /// Same fields as CL_PROC_EVENT plus ID_EVENT. The two classes are not related by inheritance,
    /// so a change to one is not picked up by the other.
    /// </summary>
    public class CL_PROC_EVENT_ID
        {
        #region ОПИСАНИЕ ПЕРЕМЕННЫХ
        // IdProc - индекс процедуры
        private Int64 IdProc;
        // Событие в процедуре
        private String EVENT;
        // Тип события -   1 -  Бизнес процедура
        //                 2 -  Бизнес событие
        private Int32 KOD_TYPE_BO;
        // Индекс бизнес событий
        private Int64 ID_EVENT;
        #endregion

        #region ОПИСАНИЕ СВОЙСТВ
        public Int64 propIdProc { get { return IdProc; } set { IdProc = value; } }
        public String propEVENT { get { return EVENT; } set { EVENT = value; } }
        /// <summary>
        /// Only 1 and 2 are described as type codes, but any Int32 is stored.
        /// </summary>
        public Int32 propKOD_TYPE_BO { get { return KOD_TYPE_BO; } set { KOD_TYPE_BO = value; } }
         //Индекс бизнес событий
        public Int64 propID_EVENT { get { return ID_EVENT; } set { ID_EVENT = value; } }
        #endregion
        }//CL_PROC_EVENT_ID
    }//GaldaZa

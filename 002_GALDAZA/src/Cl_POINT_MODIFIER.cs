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
    /// Plain holder for one modifier row. Values are stored as given, with no range check on
    /// minutes or on the value.
    /// </summary>
    public class Cl_POINT_MODIFIER
        {
        #region ОПИСАНИЕ ПЕРЕМЕННЫХ
        // id - индекс
        private Int64 ID_AUX;
        // Время нормативной процедуры (в минутах)
        private Int64 TIME_POINT;
        // Значение ЦС (определяется ссылочным коэффициентом)
        private Double VALUE_POINT;
        #endregion

        #region ОПИСАНИЕ СВОЙСТВ
        /// <summary>
        /// ID_AUX is Int64, matching the BigInt ids used elsewhere in this code.
        /// </summary>
        public Int64 propID_AUX { get { return ID_AUX; } set { ID_AUX = value; } }
        // Время нормативной процедуры (в минутах)
        public Int64 propTIME_POINT { get { return TIME_POINT; } set { TIME_POINT = value; } }
        // Значение ЦС (определяется ссылочным коэффициентом)
        public Double propVALUE_POINT { get { return VALUE_POINT; } set { VALUE_POINT = value; } }
        #endregion


        }//Cl_POINT_MODIFIER
    }//GaldaZa

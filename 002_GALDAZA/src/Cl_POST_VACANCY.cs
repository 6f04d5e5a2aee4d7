/*
 * Pairs a post id and name with an Int32 count and an Int64 P_P value, each behind a get/set
 * property that passes values through unchanged.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.CodeDom.Compiler;

namespace GaldaZa
    {
    public class Cl_POST_VACANCY
        {
        #region ОПИСАНИЕ ПЕРЕМЕННЫХ
        private Int64 P_P;
        private Int64 ID_POST;
        private String NAME_POST;
        private Int32 NUMBER_VACANCY;
        #endregion

        #region ОПИСАНИЕ СВОЙСТВ
        public Int64 propP_P { get { return P_P; } set { P_P = value; } }
        public Int64 propID_POST { get { return ID_POST; } set { ID_POST = value; } }
        public String propNAME_POST { get { return NAME_POST; } set { NAME_POST = value; } }
        /// <summary>
        /// There is no range check, so zero and negative counts are stored as given.
        /// </summary>
        public Int32 propNUMBER_VACANCY { get { return NUMBER_VACANCY; } set { NUMBER_VACANCY = value; } }
        #endregion

        }//Cl_POST_VACANCY
    }//GaldaZa

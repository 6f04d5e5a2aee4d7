/*
 * Pairs a procedure index with an Int32 mark as public fields, with no properties or checks.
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
    public class Cl_PROC_MARK
        {
        public Int64 Id_Proc;
        public Int32 mark;
        }//Cl_PROC_MARK
    }//GaldaZa

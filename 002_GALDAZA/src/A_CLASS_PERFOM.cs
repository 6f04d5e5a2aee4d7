/*
 * Fetches the modeling head string for a run from Cl_MODELING.TAKE_MODELING_HEAD, splits it on '@'
 * and returns the first field as an int; a non-numeric field makes Convert.ToInt32 throw.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms.DataVisualization.Charting;

namespace GaldaZa
{
    public class A_CLASS_PERFOM
    {
        public static int TAKE_COUNT_FLOW_START_EVENT(string pConnectionString, string ID_RUN)
        {
            string strHead = "";
            strHead = Cl_MODELING.TAKE_MODELING_HEAD(pConnectionString, ID_RUN);
            string[] arrOUT = strHead.Split('@');
            
            string code_1 = arrOUT[0];
            int kol_1 = System.Convert.ToInt32(code_1);
            return kol_1;
        } // конец метода
    }//конец класса
}

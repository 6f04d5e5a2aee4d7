/*
 * Holds two independent static helpers: one appends a text line to a file under the web
 * application's folder and returns 0 or -1, the other runs a stored procedure for a date-time key
 * and mark and returns its output code.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using System.Web;

namespace GaldaZa
{
    public class Cl_NEW_RUN
    {
        /// <summary>
        /// Needs a current web request, because the context and path are read before the try. For
        /// an application path C:\App\ the target is C:\App\Signalbook\Signal_file.txt.
        /// </summary>
        public static Int32 WriteSignalFile(string param_string)
        {
          
            Int32 RETURN_VALUE;
            RETURN_VALUE = 0;

            HttpContext objHttpContext = System.Web.HttpContext.Current;
       
            string strCustFilePath = "";
            string strRootFilePath = "";

            strCustFilePath  = objHttpContext.Request.PhysicalApplicationPath  +   "Signalbook"  ;
            strRootFilePath  = "\\Signal_file.txt";

            string file = strCustFilePath  + strRootFilePath ;
            try
            {
                // AppendText creates a missing file but not a missing Signalbook folder; any
                // failure here becomes -1.
                using (StreamWriter sw = File.AppendText(file))
                {
                    sw.WriteLine(param_string);
                }
            }
            catch (Exception)
            {
                RETURN_VALUE = -1;
            }
            return RETURN_VALUE;

        }


        public static int UPDATE_MARK_RUN_IN_MODELING_HEAD(string pConnectionString, string pDATE_TIME, int pMARK_RUN)
        {
            int RETURN_VALUE;
            RETURN_VALUE = 0;

            SqlConnection myConnection = new SqlConnection(pConnectionString);
            SqlCommand myCommand = new SqlCommand("valtavanSP_UPDATE_MARK_RUN_IN_MODELING_HEAD", myConnection);

            myCommand.CommandType = CommandType.StoredProcedure;

            myCommand.Parameters.Add(new SqlParameter("@parDATE_TIME", SqlDbType.VarChar, 15));
            myCommand.Parameters["@parDATE_TIME"].Value = pDATE_TIME;

            myCommand.Parameters.Add(new SqlParameter("@parMARK_RUN", SqlDbType.Int, 4));
            myCommand.Parameters["@parMARK_RUN"].Value = pMARK_RUN;

            // Set by the procedure and read only after execution; a null value would make the
            // conversion below throw.
            myCommand.Parameters.Add(new SqlParameter("@parRETURN_COD",
                SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0,
                "RETURN_COD", DataRowVersion.Default, null));  // Output


            try
            {
                myConnection.Open();
                myCommand.ExecuteNonQuery();
            }

            catch (SqlException Except)
            {
                // Only SQL errors are wrapped here, with the server message kept; exceptions of
                // other types pass up unchanged.
                throw new ApplicationException("UPDATA_EMPLOYEE error. " + Except.Message);
            }
            finally
            {
                // Closing before the read below is fine, since the output value is already filled
                // once ExecuteNonQuery returns.
                myConnection.Close();
            }

            RETURN_VALUE = Convert.ToInt32(myCommand.Parameters["@parRETURN_COD"].Value);
            return RETURN_VALUE;
        }



     
    }
}

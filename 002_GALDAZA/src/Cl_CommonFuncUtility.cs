/*
 * Static helpers: decode_string maps letters to digits and subtracts the resulting number from a
 * constant, and two methods run login-keyed stored procedures. Each database method opens its own
 * connection, rethrows SqlException as ApplicationException and closes the connection in finally.
 * Update_Online_User also returns the procedure's output code.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace GaldaZa
{
    /// <summary>
    /// Общие процедуры и фнукции для работы. Используются разными клаассами
    /// </summary>
    public class Cl_CommonFuncUtility
    {
        /// <summary>
        /// Each character becomes the digit of its position in decode_mass, the digits are joined
        /// and parsed as one int, and the result is start_num minus that int, returned as text;
        /// characters at positions 1, 0 and 4 join to "104".
        /// </summary>
        public static string decode_string(string source_string)
        {
            string out_string = "";
            string decode_mass = "xycdefghjk";
            int start_num = 8971354;
            int index = -1;
            string str_values = "";
            char source_char;
            int num_value;
            int num_result;
            string str_res;

            foreach (char s_c in source_string)
            {
                source_char = s_c;
                // A character missing from decode_mass gives -1; as the first character this
                // parses as a minus sign, but anywhere else Convert.ToInt32 throws
                // FormatException.
                index = decode_mass.IndexOf(source_char);
                str_values = str_values + Convert.ToString(index);

            }

            // Empty input leaves the text empty and throws FormatException here; input long enough
            // to exceed int range throws OverflowException.
            num_value = Convert.ToInt32(str_values);

            num_result = start_num - num_value;

            out_string = Convert.ToString(num_result);

            return out_string;
        }

        public static void Remove_Online_User(string pConnectionString,string LoginCurrentUser)
        {
            SqlConnection Cur_Connect = new SqlConnection(pConnectionString);
            SqlCommand Cur_Connect_Command = new SqlCommand("valtavanSP_Remove_Online_User", Cur_Connect);

            Cur_Connect_Command.CommandType = CommandType.StoredProcedure;
            
            Cur_Connect_Command.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 100));
            Cur_Connect_Command.Parameters["@parLOGIN"].Value = LoginCurrentUser;
            

            try
            {
                Cur_Connect.Open();

                Cur_Connect_Command.ExecuteNonQuery();
            }
            catch (SqlException sqlEx)
            {
                // Only SqlException is rewrapped; other exceptions pass through unchanged, and
                // finally still closes the connection.
                throw new ApplicationException("Remove_Online_User error. " + sqlEx.Message);
            }
            finally
            {
                Cur_Connect.Close();
            }
        }

        public static int Update_Online_User(string pConnectionString,  string LoginCurrentUser)
        {
            int Out_ResultCode=1;

            SqlConnection Cur_Connect = new SqlConnection(pConnectionString);
            SqlCommand Cur_Connect_Command = new SqlCommand("valtavanSP_Update_Online_User", Cur_Connect);

            Cur_Connect_Command.CommandType = CommandType.StoredProcedure;

            Cur_Connect_Command.Parameters.Add(new SqlParameter("@parLOGIN", SqlDbType.VarChar, 100));
            Cur_Connect_Command.Parameters["@parLOGIN"].Value = LoginCurrentUser;

            Cur_Connect_Command.Parameters.Add(new SqlParameter("@parRETURN_COD", SqlDbType.Int, 0, ParameterDirection.Output, false, 0, 0, "RETURN_COD", DataRowVersion.Default, null));
           
            try
            {
                Cur_Connect.Open();

                Cur_Connect_Command.ExecuteNonQuery();
            }
            catch (SqlException sqlEx)
            {
                throw new ApplicationException("UPDATE_USER_STATE_FOR_CHECKLIST error. " + sqlEx.Message);
            }
            finally
            {
                Cur_Connect.Close();
            }

            // The output value stays on the parameter after the connection closes. The unboxing
            // cast needs the procedure to assign an int, since a DBNull value would throw
            // InvalidCastException.
            Out_ResultCode = (int)(Cur_Connect_Command.Parameters["@parRETURN_COD"].Value);

            return Out_ResultCode;
        }

    }
}

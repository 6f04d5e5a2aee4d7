/*
 * Static helpers with no shared state: stored-procedure wrappers for the online-user list and
 * TSELECT rows, MD5 hex hashing and checking, and random helpers. The random helpers give 0 to 99
 * integers, a value spread around the midpoint of two bounds and exponential time gaps. Each
 * database method builds its own connection and command per call and rethrows SqlException as
 * ApplicationException with the SqlException message appended. ReadRollOnlinetUser returns
 * Cl_CurrentUser objects, and GetRandomValueNew and DeltaTimePuassonValue draw from a Random the
 * caller owns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.IO;


namespace GaldaZa
{
    public class Cl_CommonFunction
    {
        /// <summary>
        /// Maps each result row to a Cl_CurrentUser, column 0 to propID_CURRENT_USER and column 1
        /// to propID_USER; a result with no rows gives an empty list, never null.
        /// </summary>
        public static List<Cl_CurrentUser> ReadRollOnlinetUser(string pConnectionString)
        {
            int flag = 0;
            List<Cl_CurrentUser> list_Current_User;
            SqlConnection Cur_Connect;
            SqlCommand Cur_Connect_Command;
            SqlDataReader Cur_DataReader;

            Cl_CurrentUser CurUser;
            string ErrFlag;

            try
            {
                flag = 1;
                list_Current_User = new List<Cl_CurrentUser>();

                Cur_Connect = new SqlConnection(pConnectionString);
                Cur_Connect_Command = new SqlCommand("valtavanSP_Read_List_ONLINE_USER", Cur_Connect);
                Cur_Connect_Command.CommandType = CommandType.StoredProcedure;

                using (Cur_Connect)
                {
                    Cur_Connect.Open();

                    Cur_DataReader = Cur_Connect_Command.ExecuteReader();

                    while (Cur_DataReader.Read())
                    {
                        CurUser = new Cl_CurrentUser();

                        // GetInt64 needs both columns to be non-null bigint; a NULL or another
                        // type throws an exception that is not a SqlException, so it passes out
                        // unwrapped.
                        CurUser.propID_CURRENT_USER = (Cur_DataReader.GetInt64(0));
                        CurUser.propID_USER = (Cur_DataReader.GetInt64(1));

                        list_Current_User.Add(CurUser);
                    }

                    Cur_DataReader.Close();
                }

                return list_Current_User;
            }
            catch (SqlException sqlEx)
            {
                ErrFlag = Convert.ToString(flag);
                throw new ApplicationException("ReadRollOnlinetUser: " + ErrFlag + " error.>>" + sqlEx.Message);
            }
        }

        public static void TRUNCATE_Table_OnlinetUser(string pConnectionString)
        {
            SqlConnection Cur_Connect = new SqlConnection(pConnectionString);
            SqlCommand Cur_Connect_Command = new SqlCommand("valtavanSP_TRUNCATE_Table_OnlineUser", Cur_Connect);

            Cur_Connect_Command.CommandType = CommandType.StoredProcedure;

            try
            {
                Cur_Connect.Open();

                Cur_Connect_Command.ExecuteNonQuery();
            }
            catch (SqlException sqlEx)
            {
                throw new ApplicationException("TRUNCATE_Table_OnlinetUser error. " + sqlEx.Message);
            }
            finally
            {
                Cur_Connect.Close();
            }
        }

        public static void DeleteOnlineUser(string pConnectionString, long IdCurrentUser)
        {

            SqlConnection Cur_Connect = new SqlConnection(pConnectionString);
            SqlCommand Cur_Connect_Command = new SqlCommand("valtavanSP_Delete_Online_User", Cur_Connect);

            Cur_Connect_Command.CommandType = CommandType.StoredProcedure;

            Cur_Connect_Command.Parameters.Add(new SqlParameter("@parID_CURRENT_USER", SqlDbType.BigInt, 8));
            Cur_Connect_Command.Parameters["@parID_CURRENT_USER"].Value = IdCurrentUser;

            try
            {
                Cur_Connect.Open();

                Cur_Connect_Command.ExecuteNonQuery();
            }
            catch (SqlException sqlEx)
            {
                throw new ApplicationException("DeleteOnlineUser error. " + sqlEx.Message);
            }
            finally
            {
                Cur_Connect.Close();
            }
        }

        /// <summary>
        /// Writes one character per bit in index order, "1" for true and "0" for false; false,
        /// true, true yields "011", and an empty BitArray yields "".
        /// </summary>
        public static string  ImageArray(System.Collections.BitArray pBitArray)
        {
            bool B_out=false;
            string s_out="";
            foreach (bool value in pBitArray)
            {
                B_out = (bool)value;

                if (B_out == true)
                {   s_out = s_out + "1";  }
                else
                {   s_out = s_out + "0";  }
                
            }

            return s_out;
        }

        /// <summary>
        /// Sends both the user id and the unit id as bigint, whereas CLEAR_TSELECT_FOR_USER below
        /// sends only the user id.
        /// </summary>
        public static void DELETE_FROM_TSELECT(string pConnectionString, long pID_USER, long pID_UNIT)
        {

            SqlConnection Cur_Connect = new SqlConnection(pConnectionString);
            SqlCommand Cur_Connect_Command = new SqlCommand("valtavanSP_DELETE_FROM_TSELECT", Cur_Connect);

            Cur_Connect_Command.CommandType = CommandType.StoredProcedure;

            Cur_Connect_Command.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            Cur_Connect_Command.Parameters["@parID_USER"].Value = pID_USER;
            Cur_Connect_Command.Parameters.Add(new SqlParameter("@parID_UNIT", SqlDbType.BigInt, 8));
            Cur_Connect_Command.Parameters["@parID_UNIT"].Value = pID_UNIT;

            try
            {
                Cur_Connect.Open();

                Cur_Connect_Command.ExecuteNonQuery();
            }
            catch (SqlException sqlEx)
            {
                throw new ApplicationException("DeleteOnlineUser error. " + sqlEx.Message);
            }
            finally
            {
                Cur_Connect.Close();
            }
        }

        public static void CLEAR_TSELECT_FOR_USER(string pConnectionString, long pID_USER)
        {
            SqlConnection Cur_Connect = new SqlConnection(pConnectionString);
            SqlCommand Cur_Connect_Command = new SqlCommand("valtavanSP_CLEAR_TSELECT_FOR_USER", Cur_Connect);

            Cur_Connect_Command.CommandType = CommandType.StoredProcedure;

            Cur_Connect_Command.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            Cur_Connect_Command.Parameters["@parID_USER"].Value = pID_USER;

            try
            {
                Cur_Connect.Open();

                Cur_Connect_Command.ExecuteNonQuery();
            }
            catch (SqlException sqlEx)
            {
                throw new ApplicationException("DeleteOnlineUser error. " + sqlEx.Message);
            }
            finally
            {
                Cur_Connect.Close();
            }

        }

        /// <summary>
        /// Returns the 16-byte MD5 digest as 32 lowercase hexadecimal characters, two per byte via
        /// "x2".
        /// </summary>
        public static string GetMd5Hash(string input_str)
        {
            using (System.Security.Cryptography.MD5 md5Hasher =  System.Security.Cryptography.MD5.Create())
            {
                // Encoding.Default is the ANSI code page on .NET Framework and UTF-8 on .NET Core,
                // so non-ASCII input can hash differently between the two.
                byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input_str));

                StringBuilder sBuilder = new StringBuilder();

                for (int i = 0; i < data.Length; i++)
                {
                    sBuilder.Append(data[i].ToString("x2"));
                }

                return sBuilder.ToString();
            }

        }

        /// <summary>
        /// Hashes the input with GetMd5Hash and compares ordinally while ignoring case, so an
        /// uppercase stored hash still matches; any other difference returns false.
        /// </summary>
        public static bool VerifyMd5Hash(string input, string hash)
        {
            string hashOfInput = GetMd5Hash(input);

            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            if (comparer.Compare(hashOfInput, hash) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns 0 to 99 inclusive because the upper bound of Next is exclusive; each call also
        /// blocks the thread for 10 ms.
        /// </summary>
        public static int GetRandomValue()
        {
            int out_rand_value=0;
            System.Threading.Thread.Sleep(10);
            // Only the low 16 bits of the tick count seed the generator, so there are at most
            // 65536 seeds, and calls that read the same low bits return the same value.
            Random randgen = new Random(unchecked((int)DateTime.Now.Ticks & 0x0000FFFF));
            out_rand_value = randgen.Next(0, 100); ;


            return out_rand_value;
        }
        /// <summary>
        /// Gives the same 0 to 99 range, but draws from the caller's Random so consecutive calls
        /// continue one sequence; the 10 ms pause does not change the value.
        /// </summary>
        public static int GetRandomValueNew(Random rand)
        {
            int out_rand_value = 0;
            System.Threading.Thread.Sleep(10);
            out_rand_value = rand.Next(0, 100); ;


            return out_rand_value;
        }

        /// <summary>
        /// Sums six draws from Cl_Random_VALTAVAN.GetRandom_0_1, subtracts 3, scales by (maxValue -
        /// minValue) / 6 times the square root of 2, then adds the midpoint. For 10 and 70 the
        /// scale is 10 and the midpoint is 40, so a sum of 3 gives 40 and a sum of 4 gives about
        /// 54.14.
        /// </summary>
        public static double GetRandomNormValue(double minValue, double maxValue)
        {
         double out_Norm_Random_value = 0;
             
          // Equal bounds skip the generator and return minValue; otherwise the result is not
          // clamped to the bounds.
          if (minValue != maxValue)
            {
               double avg_value =  (maxValue - minValue) / 6;
               double avg_value_index = (maxValue + minValue) / 2;
                
               double[] rand_mass = new double[6];
               double Sum_rand_value = 0;

               for (int i = 0; i < rand_mass.Length; i++) 
                  {
                    rand_mass[i] = Cl_Random_VALTAVAN.GetRandom_0_1();
                    Sum_rand_value = Sum_rand_value + rand_mass[i];
                    }

                out_Norm_Random_value = avg_value * Math.Sqrt(2) * (Sum_rand_value - 3) + avg_value_index; 

            }

          else
            { 
             out_Norm_Random_value = minValue;
            }

           return out_Norm_Random_value;
        }

        /// <summary>
        /// Computes -ln(u) / Lymbda, inverse-transform sampling of the exponential distribution,
        /// which gives Poisson inter-arrival gaps with mean 1/Lymbda; Lymbda 2 with u 0.5 gives
        /// about 0.347.
        /// </summary>
        public static double DeltaTimePuassonValue(double Lymbda, Random rand)
        {
            double rand_new_value;
            double delta_time_poisson;

            // NextDouble lies in [0, 1), so a u of 0 makes the gap positive infinity; a Lymbda of
            // 0 also gives infinity, and a negative Lymbda gives a negative gap.
            rand_new_value = rand.NextDouble();

            delta_time_poisson = (1 / Lymbda) * Math.Log(rand_new_value) * (-1);

            return delta_time_poisson;

        }


        public static double formTime(int t_min, int t_max)
        {
            double t_date;

            
            // The sum is divided as an int before widening to double, so 3 and 4 give 3.0 rather
            // than 3.5, and a sum beyond int range wraps.
            t_date = (t_min + t_max) / 2;

            return t_date;
        }
    }
}

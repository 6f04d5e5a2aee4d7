/*
 * Static helpers return random numbers, either from two clock-seeded Random instances or from a
 * cryptographic provider created on each call.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.CodeDom.Compiler;

namespace GaldaZa
    {
    public class Cl_Random_VALTAVAN
        {
        static Random randGLOB_D;
        static Random randGLOB;
        static Cl_Random_VALTAVAN()
            {
            DateTime DataGen = DateTime.Now;
            // Ticks is cut to int and masked to its low 16 bits, so each seed lies in 0..65535,
            // and both generators are seeded from the clock at nearly the same moment.
            randGLOB_D = new Random((int)DataGen.Ticks & 0x0000ffff);
            randGLOB = new Random((int)(System.DateTime.Now.Ticks & 0x0000ffff));
            }

        public static double dbGetRandomNumber()
            {
            return randGLOB_D.NextDouble();
            }

        public static int iGetRandomNumber()
            {
            // The upper bound of Next is exclusive, so results run from 1 to 100.
            return randGLOB.Next(1, 101);
            }

        public static int GetRandomNum(int minValue, int maxValue)
            {
            var rng = new System.Security.Cryptography.RNGCryptoServiceProvider(new System.Security.Cryptography.CspParameters());
            var data = new byte[sizeof(uint)];
            rng.GetBytes(data);
            var rand = BitConverter.ToUInt32(data, 0) / (double)UInt32.MaxValue;
            // rand lies in 0..1; for example, with minValue 1, maxValue 6 and rand 0.5, the result
            // is 1 + (int)(6 * 0.5) = 4.
            var result = minValue + (int)((maxValue - minValue + 1) * rand);
            return result;
            }

        public static double GetRandom_0_1()
            {
            var rng = new System.Security.Cryptography.RNGCryptoServiceProvider(new System.Security.Cryptography.CspParameters());
            var data = new byte[1];
            rng.GetBytes(data);
            // One byte divided by 255 gives 256 evenly spaced values from 0 to 1 inclusive; for
            // example, 51 gives 0.2.
            var rand = (double)data[0] / (double)255;
            return rand;
            }
        }//Cl_Random_VALTAVAN
    }//GaldaZa

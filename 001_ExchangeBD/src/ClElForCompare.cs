/*
 * Holds one record of four values: Num as a 32-bit integer, TypeOb as a string that starts empty
 * rather than null, and IdOb and IdCl as unsigned 64-bit numbers. Each value sits in a private
 * field behind a get/set property that reads and writes it with no checks.
 */
#region using
using System;
#endregion

namespace MelvaLix
{
    public class Cl_El_ForCompare
    {
        /// <summary>
        /// Num (6)
        /// </summary>
        private Int32 Num;
        public Int32 propNum
        {
            get { return Num; }
            set { Num = value; }
        }
        /// <summary>
        /// TypeOb (4)
        /// </summary>
        private string TypeOb = "";
        public string propTypeOb
        {
            get { return TypeOb; }
            set { TypeOb = value; }
        }
        /// <summary>
        /// IdOb(8)
        /// </summary>
        private UInt64 IdOb;
        public UInt64 propIdOb
        {
            get { return IdOb; }
            set { IdOb = value; }
        }
        /// <summary>
        /// IdCl(8)
        /// </summary>
        private UInt64 IdCl;
        public UInt64 propIdCl
        {
            get { return IdCl; }
            set { IdCl = value; }
        }
    }
}

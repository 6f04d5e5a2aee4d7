/*
 * Holds one double and one 64-bit integer as a mutable pair, each read and written through a
 * property that does no checks.
 */
using System;

namespace GaldaZa
{
   public class Cl_DOUBLE_LONG
    {
        private Double Vol_double;

        public Double propVol_double
        {
            get { return Vol_double; }
            set { Vol_double = value; }
        }

        private Int64 Vol_long;

        public Int64 propVol_long
        {
            get { return Vol_long; }
            set { Vol_long = value; }
        }
    }
}

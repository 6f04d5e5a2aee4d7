/*
 * Holds two 64-bit values, ID1 and ID2, each behind a plain get/set property with no checks.
 */
using System;

namespace GaldaZa
{
    public class CL_ID1_ID2
    {
        private Int64 ID1;
        public Int64 propID1
        {
            get { return ID1; }
            set { ID1 = value; }
        }
        private Int64 ID2;
        public Int64 propID2
        {
            get { return ID2; }
            set { ID2 = value; }
        }
    }
}

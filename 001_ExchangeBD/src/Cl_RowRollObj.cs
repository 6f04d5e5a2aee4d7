/*
 * Pairs an object name with an unsigned 64-bit id through get/set properties; the id stays 0 until
 * assigned.
 */
using System;

namespace MelvaLix
{
    public class Cl_RowRollObj
    {
        private string NameObj;
        private UInt64 IdObj;

        public string propNameObj
        {
            get { return NameObj; }
            set { NameObj = value; }
        }
        public UInt64 propIdObj
        {
            get { return IdObj; }
            set { IdObj = value; }
        }
    }
}

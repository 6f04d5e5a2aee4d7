/*
 * Holds a name with a 32-bit integer id as two plain mutable properties.
 */
using System;

namespace GaldaZa
{
    public class Cl_Name_Id
    {
        private String NameObj;
        /// <summary>
        /// This id is Int32, unlike the Int64 id of Cl_Name_lnId.
        /// </summary>
        private Int32 IdObj;

        public String propNameObj
        {
            get { return NameObj; }
            set { NameObj = value; }
        }

        public Int32 propIdObj
        {
            get { return IdObj; }
            set { IdObj = value; }

        }
    }
}

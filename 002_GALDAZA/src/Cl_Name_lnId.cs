/*
 * Holds a name with a 64-bit id as two plain mutable properties.
 */
using System;

namespace GaldaZa
{
    /// <summary>
    /// Serializable lets runtime serializers store the two private fields directly.
    /// </summary>
    [Serializable]
    public class Cl_Name_lnId
    {
        private String NameObj;
        private Int64 IdObj;

        public String propNameObj
        {
            get { return NameObj; }
            set { NameObj = value; }
        }

        public Int64 propIdObj
        {
            get { return IdObj; }
            set { IdObj = value; }
        }
    }
}

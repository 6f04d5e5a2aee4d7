/*
 * Holds one row of an object roll: a mark flag, a type name, an object type, an object name and an
 * unsigned 64-bit object id, each exposed through a property.
 */
using System;

namespace MelvaLix
{
    public class Cl_El_RollSubObject
    {
        /// <summary>
        /// Fields start as false, empty strings and zero, so a fresh instance reads as unmarked
        /// with id 0.
        /// </summary>
        private bool Mark=false ;
        private string NameType="";
        private string TypeOb="";
        private string NameOb="";
        private UInt64 IdOb=0;
                
        public bool propMark { get { return Mark; } set { Mark = value; } }
        public string propNameType { get { return NameType; } set { NameType = value; } }
        public string propTypeOb { get { return TypeOb; } set { TypeOb = value; } }
        public string propNameOb { get { return NameOb; } set { NameOb = value; } }
        public UInt64 propIdOb { get { return IdOb; } set { IdOb = value; } }


    }
}

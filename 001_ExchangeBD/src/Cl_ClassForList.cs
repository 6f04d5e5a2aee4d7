/*
 * Pairs a class name with its 64-bit id for one list entry, through get/set properties that do no
 * checking.
 */
using System;

namespace MelvaLix
{
    public class Cl_ClassForList
    {
        private string NAME_Class;
        private Int64 ID_Class;

        public string propNAME_Class
        {
            get { return NAME_Class; }
            set { NAME_Class = value; }
        }
        public Int64 propID_Class
        {
            get { return ID_Class; }
            set { ID_Class = value; }
        }
    }
}

/*
 * Holds three values, an Int64 identifier and two strings, behind get/set properties that read and
 * write the private fields directly, with no checks.
 */
using System;

namespace GaldaZa
{
    public class CL_ATTRIB_ZERO_BLOCK
    {
        private Int64 ID_BO;
        private string NAME_BO;  
        private string KOD_BO;  

        public Int64 propID_BO
        {
            set { ID_BO = value; }
            get { return ID_BO; }
        }
        public string propNAME_BO
        {
            set { NAME_BO = value; }
            get { return NAME_BO; }
        }
        public string propKOD_BO
        {
            set { KOD_BO = value; }
            get { return KOD_BO; }
        }

    }
}

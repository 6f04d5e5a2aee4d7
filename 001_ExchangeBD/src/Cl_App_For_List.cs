/*
 * Holds one application entry (name, code, registration date and numeric id) behind get/set
 * properties that store values without any checks.
 */
using System;

namespace MelvaLix
{
    public class Cl_App_For_List
    {
        private string NAME_APP;
        private string KOD_APP;
        /// <summary>
        /// Stays DateTime.MinValue until a date is assigned.
        /// </summary>
        private DateTime DATEREG;
        private long ID_APP;

        public string propNAME_APP
        {
            get { return NAME_APP; }
            set { NAME_APP = value; }
        }
        public string propKOD_APP
        {
            get { return KOD_APP; }
            set { KOD_APP = value; }
        }

        public DateTime propDATEREG
        {
            get { return DATEREG; }
            set { DATEREG = value; }
        }

        public long propID_APP
        {
            get { return ID_APP; }
            set { ID_APP = value; }
        }
    }
}

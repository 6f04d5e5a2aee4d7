/*
 * Holds a name, a 64-bit id and two 32-bit integer codes as plain mutable properties, storing
 * whatever is assigned without validation.
 */
using System;

namespace GaldaZa
{
    public class Cl_Name_Id_Kod_Sygn
    {
        private String NAME_BO;
        private Int64 ID_BO;
        private Int32 KOD_TYPE_BO;
        /// <summary>
        /// Both integer codes stay 0 until set.
        /// </summary>
        private Int32 SYGN_Y;

        public String propNAME_BO
        {
            get { return NAME_BO; }
            set { NAME_BO = value; }
        }

        public Int64 propID_BO
        {
            get { return ID_BO; }
            set { ID_BO = value; }
        }

        public Int32 propKOD_TYPE_BO
        {
            get { return KOD_TYPE_BO; }
            set { KOD_TYPE_BO = value; }
        }

        public Int32 propSYGN_Y
        {
            get { return SYGN_Y; }
            set { SYGN_Y = value; }
        }
    }
}

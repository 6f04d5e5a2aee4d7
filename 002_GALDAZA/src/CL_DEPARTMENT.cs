/*
 * Holds one department record as plain fields. Each field is exposed through a prop-prefixed
 * property that stores and returns the value unchanged with no validation, so keeping the values
 * consistent is up to the caller.
 */
using System;

namespace GaldaZa
{
    public class CL_DEPARTMENT
    {
        private long ID_DEPARTMENT;
        private string LNAME;
        private string SHORT_NAME;
        private string KOD_DEPARTMENT;
        /// <summary>
        /// A long that reads 0 until it is assigned; the class does no lookup or check on it.
        /// </summary>
        private long FK_ID_NUMBER_ORDER;
        /// <summary>
        /// As a value type this reads DateTime.MinValue until it is assigned, while the string
        /// fields read null.
        /// </summary>
        private DateTime DATE_CREATE;
        private string DESCRIPT;

        public long propID_DEPARTMENT
        {
            get { return ID_DEPARTMENT; }
            set { ID_DEPARTMENT = value; }
        }

        public string propLNAME
        {
            get { return LNAME; }
            set { LNAME = value; }
        }


        public string propSHORT_NAME
        {
            get { return SHORT_NAME; }
            set { SHORT_NAME = value; }
        }

        public string propKOD_DEPARTMENT
        {
            get { return KOD_DEPARTMENT; }
            set { KOD_DEPARTMENT = value; }
        }

        public long propFK_ID_NUMBER_ORDER
        {
            get { return FK_ID_NUMBER_ORDER; }
            set { FK_ID_NUMBER_ORDER = value; }
        }

        public DateTime propDATE_CREATE
        {
            get { return DATE_CREATE; }
            set { DATE_CREATE = value; }
        }

        public string propDESCRIPT
        {
            get { return DESCRIPT; }
            set { DESCRIPT = value; }
        }

    }
}

/*
 * Holds one unit record as plain data. Each of the six private fields is exposed through a
 * matching get/set property that does no checking or conversion, so any value is stored exactly as
 * given, including null or empty strings.
 */
using System;

namespace GaldaZa
{
    public  class CL_UNIT
    {
        private long ID_UNIT;
        private string FULL_NAME;
        private string SHORT_NAME;
        /// <summary>
        /// DateTime is a value type, so an instance whose date was never set reports
        /// DateTime.MinValue rather than null.
        /// </summary>
        private DateTime DATE_CREATE;
        private string DESCRIPT;
        private string UNIT_FUNCT;

        public long propID_UNIT
        {
            get { return this.ID_UNIT; }
            set { ID_UNIT = value; }
        }

        public string propFULL_NAME
        {
            get { return this.FULL_NAME; }
            set { FULL_NAME = value; }
        }

        public string propSHORT_NAME
        {
            get { return this.SHORT_NAME; }
            set { SHORT_NAME = value; }
        }

        public DateTime propDATE_CREATE
        {
            get { return this.DATE_CREATE; }
            set { DATE_CREATE = value; }
        }

        public string propDESCRIPT
        {
            get { return this.DESCRIPT; }
            set { DESCRIPT = value; }
        }


        public string propUNIT_FUNCT
        {
            get { return this.UNIT_FUNCT; }
            set { UNIT_FUNCT = value; }
        }

    }
}

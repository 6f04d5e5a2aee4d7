/*
 * Holds six attributes (an Int64 identifier, four strings and an integer operation number) through
 * get/set properties that store and return private fields without checks. Its members are the same
 * as CL_ATTR_EVENT_INPUT's, and the strings read null and the numbers 0 until set.
 */
using System;

namespace GaldaZa
{
    public class CL_ATTR_SYNC
    {
        private Int64 ID_BO;
        private string NAME_BO;
        private string SHORT_NAME_BO;
        private string KOD_BO;
        private int NUMBER_OPERATION;
        private string DESCRIPTION;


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
        public string propSHORT_NAME_BO
        {
            set { SHORT_NAME_BO = value; }
            get { return SHORT_NAME_BO; }
        }
        public string propKOD_BO
        {
            set { KOD_BO = value; }
            get { return KOD_BO; }
        }
        public int propNUMBER_OPERATION
        {
            set { NUMBER_OPERATION = value; }
            get { return NUMBER_OPERATION; }
        }
        public string propDESCRIPTION
        {
            set { DESCRIPTION = value; }
            get { return DESCRIPTION; }
        }

    }
}

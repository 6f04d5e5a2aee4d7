/*
 * Holds an Int64 identifier, five strings and two integers, NUMBER_OPERATION and VALUE_PARAM. Each
 * sits behind a get/set property that stores and returns its private field unchanged.
 */
using System;

namespace GaldaZa
{
    public class CL_ATTR_LOOP
    {
        private Int64 ID_BO;
        private string NAME_BO;
        private string SHORT_NAME_BO;
        private string KOD_BO;
        private int NUMBER_OPERATION;
        private string DESCRIPTION;
        /// <summary>
        /// NAME_PARAM and VALUE_PARAM form a name and integer pair that are set independently.
        /// NAME_PARAM reads null and VALUE_PARAM reads 0 until assigned, and nothing links or
        /// validates the two. The same pair also appears on Cl_BO_for_Model.
        /// </summary>
        private string NAME_PARAM;
        private int VALUE_PARAM;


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
        public string propNAME_PARAM
        {
            set { NAME_PARAM = value; }
            get { return NAME_PARAM; }
        }
        public int propVALUE_PARAM
        {
            set { VALUE_PARAM = value; }
            get { return VALUE_PARAM; }
        }



    }
}

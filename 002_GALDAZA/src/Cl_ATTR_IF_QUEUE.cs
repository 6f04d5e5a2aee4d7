/*
 * Holds the six attributes shared with CL_ATTR_SYNC plus a role identifier and two integer queue
 * bounds. Each sits behind a get/set property that writes or returns its private field unchanged.
 */
using System;

namespace GaldaZa
{
    public class Cl_ATTR_IF_QUEUE
    {
        private Int64 ID_BO;
        private string NAME_BO;
        private string SHORT_NAME_BO;
        private string KOD_BO;
        private int NUMBER_OPERATION;
        private string DESCRIPTION;
        /// <summary>
        /// ID_ROLE reads 0 until set. As with ID_BO, nothing here checks that the value refers to
        /// an existing record.
        /// </summary>
        private Int64 ID_ROLE;
        /// <summary>
        /// Both bounds default to 0 and are set independently, so keeping MIN_VALUE_QUEUE at or
        /// below MAX_VALUE_QUEUE is up to the code that fills the object.
        /// </summary>
        private int MAX_VALUE_QUEUE;
        private int MIN_VALUE_QUEUE;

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
        public Int64 propID_ROLE
        {
            set { ID_ROLE = value; }
            get { return ID_ROLE; }
        }
        public int propMAX_VALUE_QUEUE
        {
            set { MAX_VALUE_QUEUE = value; }
            get { return MAX_VALUE_QUEUE; }
        }
        public int propMIN_VALUE_QUEUE
        {
            set { MIN_VALUE_QUEUE = value; }
            get { return MIN_VALUE_QUEUE; }
        }

    }
}

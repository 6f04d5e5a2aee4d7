/*
 * Gathers into one object fields that the attribute classes keep apart: PROBABILITY_YES as on
 * CL_ATTR_IF, NAME_PARAM and VALUE_PARAM as on CL_ATTR_LOOP, and ID_ROLE with the queue bounds as
 * on Cl_ATTR_IF_QUEUE. It has thirteen private fields (two strings, two Int64 and nine int), each
 * behind a get/set property with no checks.
 */
using System;

namespace GaldaZa
{
    public class Cl_BO_for_Model
    {
        private string NAME_BO;
        private Int64 ID_BO;
        private int KOD_TYPE_BO;
        private int SYGN_Y;
        private int KOD_M;
        /// <summary>
        /// Unlike MIN_TIME and MAX_TIME on the attribute classes, these duration bounds are plain
        /// ints rather than TimeSpan, so their unit is whatever the assigning code chooses. Both
        /// read 0 until set, and nothing orders them.
        /// </summary>
        private int MIN_DURATION;
        private int MAX_DURATION;
        private int PROBABILITY_YES;
        private string NAME_PARAM ;
        private int VALUE_PARAM ;
        private Int64 ID_ROLE;
        /// <summary>
        /// MAX_VALUE_QUEUE is declared before MIN_VALUE_QUEUE. Both are unchecked ints defaulting
        /// to 0, so a record whose queue bounds were never set shows both as 0.
        /// </summary>
        private int MAX_VALUE_QUEUE;
        private int MIN_VALUE_QUEUE;

        public string propNAME_BO
        {
            set { NAME_BO = value; }
            get { return NAME_BO; }
        }
        public Int64 propID_BO
        {
            set { ID_BO = value; }
            get { return ID_BO; }
        }
        public int propKOD_TYPE_BO
        {
            set { KOD_TYPE_BO = value; }
            get { return KOD_TYPE_BO; }
        }
        public int propSYGN_Y
        {
            set { SYGN_Y = value; }
            get { return SYGN_Y; }
        }
        public int propKOD_M
        {
            set { KOD_M = value; }
            get { return KOD_M; }
        }
        public int propMIN_DURATION
        {
            set { MIN_DURATION = value; }
            get { return MIN_DURATION; }
        }
        public int propMAX_DURATION
        {
            set { MAX_DURATION = value; }
            get { return MAX_DURATION; }
        }
        public int propPROBABILITY_YES
        {
            set { PROBABILITY_YES = value; }
            get { return PROBABILITY_YES; }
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

/*
 * Carries one process-list row: a process name, a start event name, a finish event name and a
 * 64-bit id, each behind a get/set property with no checks. Until set, the strings stay null and
 * the id stays 0.
 */
using System;

namespace GaldaZa
{
    public class Cl_ListBusinessProc
    {
        private string NAME_PROC;
        public string propNAME_PROC
        {
            get { return NAME_PROC; }
            set { NAME_PROC = value; }
        }
        private string NAME_START_EVENT;
        public string propNAME_START_EVENT
        {
            get { return NAME_START_EVENT; }
            set { NAME_START_EVENT = value; }
        }
        private string NAME_FIN_EVENT;
        public string propNAME_FIN_EVENT
        {
            get { return NAME_FIN_EVENT; }
            set { NAME_FIN_EVENT = value; }
        }
        private Int64 ID_BP;
        public Int64 propID_BP
        {
            get { return ID_BP; }
            set { ID_BP = value; }
        }

    }
}

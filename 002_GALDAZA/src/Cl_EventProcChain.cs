/*
 * Carries an event id, a process id, a role id and a process name, each in a private field behind
 * a plain get/set property. The numbers default to 0 and the name to null.
 */
namespace GaldaZa
{
    public class Cl_EventProcChain
    {
        private long ID_EVENT;
        public long propID_EVENT { get { return ID_EVENT; } set { ID_EVENT = value; } }

        private long ID_PROC;
        public long propID_PROC { get { return ID_PROC; } set { ID_PROC = value; } }

        private long ID_ROLE;
        public long propID_ROLE { get { return ID_ROLE; } set { ID_ROLE = value; } }
      		   	   
        private string NAME_PROC;
        public string propNAME_PROC { get { return NAME_PROC; } set { NAME_PROC = value; } }
    }
}

/*
 * Holds a process name, a role name and a 64-bit process id as three independent mutable
 * properties over private fields, with no validation and no defaults beyond null and zero.
 */
using System;

namespace GaldaZa
{
    public class CL_NAME_ROLE_ID
    {
        private String NameProc;
        private String RoleProc;        
        private Int64 IdProc;        

        public String propNameProc
        {
            get { return NameProc; }
            set { NameProc = value; }
        }
        
        public String propRoleProc
        {
            get { return RoleProc; }
            set { RoleProc = value; }
        }

        public Int64 propIdProc
        {
            get { return IdProc; }
            set { IdProc = value; }
        }
    }
}

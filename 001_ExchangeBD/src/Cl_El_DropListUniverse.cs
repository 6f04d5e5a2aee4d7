/*
 * Holds a name and an Int64 id for one work entry through two read-write properties, with no
 * checks on either value.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace MelvaLix
{
    public class Cl_Work_For_DropList
    {

        private string NAME_WORK;
        private Int64 ID_WORK;

        public string propNAME_WORK
        {
            get { return NAME_WORK; }
            set { NAME_WORK = value; }
        }

        public Int64 propID_WORK
        {
            get { return ID_WORK; }
            set { ID_WORK = value; }
        }

    }

}

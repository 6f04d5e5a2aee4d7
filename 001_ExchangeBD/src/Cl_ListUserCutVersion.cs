/*
 * Holds a user name paired with a 64-bit user id through two read-write properties; the name stays
 * null until it is assigned.
 */
using System.Data.SqlClient;

namespace MelvaLix
{
    #region КЛАССЫ

    public class Cl_ListUserCutVersion
    {
        #region СВОЙСТВА

        public string propNAME
        {
            get { return NAME; }
            set { NAME = value; }
        }
        private string NAME;

        public long  propID_USER
        {
            get { return ID_USER; }
            set { ID_USER = value; }
        }
        private long  ID_USER;

        #endregion
    }

    #endregion
}

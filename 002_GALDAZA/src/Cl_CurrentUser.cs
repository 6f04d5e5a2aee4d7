/*
 * Holds one online-user row as two longs, which Cl_CommonFunction.ReadRollOnlinetUser fills from
 * result columns 0 and 1.
 */
namespace GaldaZa
{
    public class Cl_CurrentUser
    {
        private long ID_CURRENT_USER;
        private long ID_USER;

        public long propID_CURRENT_USER
        {
            get { return ID_CURRENT_USER; }
            set { ID_CURRENT_USER = value; }
        }

        public long propID_USER
        {
            get { return ID_USER; }
            set { ID_USER = value; }
        }



    }
}

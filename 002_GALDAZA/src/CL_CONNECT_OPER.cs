/*
 * Carries four values and no logic: three long identifiers (ID_CONNECT, ID_START_BO, ID_FIN_BO)
 * and an int TAG_Y_N. Each is read and written unchanged through a matching prop-prefixed
 * property.
 */
namespace GaldaZa
{
    public class CL_CONNECT_OPER
    {
        private long ID_CONNECT;
        private long ID_START_BO;
        private long ID_FIN_BO;
        private int TAG_Y_N;


        public long propID_CONNECT
        {
         get { return ID_CONNECT; } 
         set { ID_CONNECT = value; }
        }

        public long propID_START_BO
        {
         get { return ID_START_BO; }
         set { ID_START_BO = value; }
        }

        public long propID_FIN_BO
        {
         get { return ID_FIN_BO; }
         set { ID_FIN_BO = value; }
        }

        public int propTAG_Y_N
        {
         get { return TAG_Y_N; }
         set { TAG_Y_N = value; }
        }


    }
}

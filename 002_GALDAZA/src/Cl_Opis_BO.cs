/*
 * Mutable holder of four integers: an id, a type code and a left and top position. Each is exposed
 * unchanged through a prop-prefixed property.
 */
namespace GaldaZa
{
    public class Cl_Opis_BO
    {
        private int ID_BO;
        private int KOD_TYPE_BO;
        /// <summary>
        /// Positions are plain ints with no range check and read 0 until set.
        /// </summary>
        private int POS_LEFT;
        private int POS_TOP;

      
        public int propID_BO
        {
            get { return ID_BO; }
            set { ID_BO = value; }
        }

        public int propKOD_TYPE_BO
        {
            get { return KOD_TYPE_BO; }
            set { KOD_TYPE_BO = value; }
        }

        public int propPOS_LEFT
        {
            get { return POS_LEFT; }
            set { POS_LEFT = value; }
        }

        public int propPOS_TOP
        {
            get { return POS_TOP; }
            set { POS_TOP = value; }
        }
    }
}

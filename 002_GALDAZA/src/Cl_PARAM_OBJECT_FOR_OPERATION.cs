/*
 * Mutable record for one parameter of an operation on an object. It holds the operation id, the
 * ids of the main object and of the target object, the parameter's name and unit, a double range,
 * and a summing mark. All of them pass unchanged through prop-prefixed properties, without checks.
 */
namespace GaldaZa
{
    public class Cl_PARAM_OBJECT_FOR_OPERATION
    {
        private long ID_OPERATION;
        
        //AU_OBJECT по которыму
        //TMC назначается операция
        private long ID_MAIN_OBJECT;

        //TMC на которое накладывается операция
        private long ID_OBJECT;
        
        //представляется картой,
        //для нее нужно имя, единица измерения,
        //и можно определить тип (int, double, bool) 
        //и макс., мин.
        private string NAME_PARAM;

        /// <summary>
        /// The unit is free text, stored exactly as given.
        /// </summary>
        private string UNIT_MEASURE;

        /// <summary>
        /// Nothing here keeps MIN_VALUE at or below MAX_VALUE. Both read 0 until set, so an
        /// untouched range is the single point 0.
        /// </summary>
        private double MAX_VALUE;

        private double MIN_VALUE;

        //отметка о суммировании
        private int MARK_SUM;

        public long propID_OPERATION
        {
            get { return ID_OPERATION; }
            set { ID_OPERATION = value; }
        }

        public long propID_MAIN_OBJECT
        {
            get { return ID_MAIN_OBJECT; }
            set { ID_MAIN_OBJECT = value; }
        }

        public long propID_OBJECT
        {
            get { return ID_OBJECT; }
            set { ID_OBJECT = value; }
        }

        public string propNAME_PARAM
        {
            get { return NAME_PARAM; }
            set { NAME_PARAM = value; }
        }

        public string propUNIT_MEASURE
        {
            get { return UNIT_MEASURE; }
            set { UNIT_MEASURE = value; }
        }

        public double propMAX_VALUE
        {
            get { return MAX_VALUE; }
            set { MAX_VALUE = value; }
        }

        public double propMIN_VALUE
        {
            get { return MIN_VALUE; }
            set { MIN_VALUE = value; }
        }

        /// <summary>
        /// The summing mark is an int rather than a bool, and the class does not restrict which
        /// values it may hold.
        /// </summary>
        public int propMARK_SUM
        {
            get { return MARK_SUM; }
            set { MARK_SUM = value; }
        }
    }
}

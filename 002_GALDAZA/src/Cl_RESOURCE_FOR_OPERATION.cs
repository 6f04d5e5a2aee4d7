/*
 * Holds one resource record for an operation: the operation id, a name, a unit of measure, minimum
 * and maximum values and MARK_SUM, each exposed through a plain get/set property.
 */
using System;

namespace GaldaZa
{
    public class Cl_RESOURCE_FOR_OPERATION
    {
        private Int64 ID_OPERATION;
        private string NAME_RESOURCE;
        private string UNIT_MEASURE;
        /// <summary>
        /// The properties do no checking, so MIN_VALUE may be set above MAX_VALUE and either may
        /// hold any double, including NaN.
        /// </summary>
        private double MAX_VALUE;
        private double MIN_VALUE;
        private int MARK_SUM;

        public Int64 propID_OPERATION
        {
            get { return ID_OPERATION; }
            set { ID_OPERATION = value; }
        }

        public string propNAME_RESOURCE
        {
            get { return NAME_RESOURCE; }
            set { NAME_RESOURCE = value; }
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

        public int propMARK_SUM
        {
            get { return MARK_SUM; }
            set { MARK_SUM = value; }
        }
    }
}

/*
 * Mutable record for an order: an identifier, number, name, full name, order date, description and
 * creation date. Each is held in a private field and is read or written unchanged through a
 * matching prop-prefixed property, with no validation.
 */
using System;

namespace GaldaZa
{
    public class CL_ORDER
    {
        private long ID_ORDER;
        /// <summary>
        /// The order number is a string, so leading zeros or non-digit characters are kept as
        /// given; until it is set it is null.
        /// </summary>
        private string NUMBER_ORDER;
        private string NAME_ORDER;
        private string FULL_NAME_ORDER;
        /// <summary>
        /// DateTime is a value type, so an unset date reads as DateTime.MinValue rather than null.
        /// </summary>
        private DateTime DATE_ORDER;
        private string DESCRIPT_ORDER;
        private DateTime DATE_CREATE;

        public long propID_ORDER
        {
            get { return ID_ORDER; }
            set { ID_ORDER = value; }
        }

        public string propNUMBER_ORDER
        {
            get { return NUMBER_ORDER; }
            set { NUMBER_ORDER = value; }
        }

        public string propNAME_ORDER
        {
            get { return NAME_ORDER; }
            set { NAME_ORDER = value; }
        }

        public string propFULL_NAME_ORDER
        {
            get { return FULL_NAME_ORDER; }
            set { FULL_NAME_ORDER = value; }
        }

        public DateTime propDATE_ORDER
        {
            get { return DATE_ORDER; }
            set { DATE_ORDER = value; }
        }

        public string propDESCRIPT_ORDER
        {
            get { return DESCRIPT_ORDER; }
            set { DESCRIPT_ORDER = value; }
        }

        public DateTime propDATE_CREATE
        {
            get { return DATE_CREATE; }
            set { DATE_CREATE = value; }
        }

    }

}

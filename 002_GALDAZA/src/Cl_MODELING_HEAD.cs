/*
 * Holds eight values in private fields, each exposed through a read-write property that passes the
 * value through without conversion or checks. With no declared constructor, string fields start as
 * null and numeric fields as zero, so a reader sees those defaults for any property not yet set.
 */
namespace GaldaZa
    {
    public class Cl_MODELING_HEAD
        {

        /// <summary>
        /// Stored as plain text; no date parsing or validation happens in this class.
        /// </summary>
        string DATE_TIME;
        int NUMBER_EVENT;
        int PERIOD;
        string STRING_EVENT;
        int TYPE_STREAM;
        int SIGN_UNIT_TIME;
        /// <summary>
        /// The only long field in this class; the others are int or string, so only this one holds
        /// values beyond the int range.
        /// </summary>
        long ID_START_EVENT;
        int MARK_RUN;

        public string propDATE_TIME
            {
            get
                {
                return DATE_TIME;
                }

            set
                {
                DATE_TIME = value;
                }
            }

        public int propNUMBER_EVENT
            {
            get
                {
                return NUMBER_EVENT;
                }

            set
                {
                NUMBER_EVENT = value;
                }
            }

        public int propPERIOD
            {
            get
                {
                return PERIOD;
                }

            set
                {
                PERIOD = value;
                }
            }

        public string propSTRING_EVENT
            {
            get
                {
                return STRING_EVENT;
                }

            set
                {
                STRING_EVENT = value;
                }
            }

        public int propTYPE_STREAM
            {
            get
                {
                return TYPE_STREAM;
                }

            set
                {
                TYPE_STREAM = value;
                }
            }

        public int propSIGN_UNIT_TIME
            {
            get
                {
                return SIGN_UNIT_TIME;
                }

            set
                {
                SIGN_UNIT_TIME = value;
                }
            }

        /// <summary>
        /// Returns 0 until set, which looks the same as an identifier explicitly set to 0.
        /// </summary>
        public long propID_START_EVENT
            {
            get
                {
                return ID_START_EVENT;
                }

            set
                {
                ID_START_EVENT = value;
                }
            }

        public int propMARK_RUN
            {
            get
                {
                return MARK_RUN;
                }

            set
                {
                MARK_RUN = value;
                }
            }
        }
    }

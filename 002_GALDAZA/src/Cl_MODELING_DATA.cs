/*
 * Holds one record of eleven values in private fields, each exposed through a matching read-write
 * property that stores and returns the value unchanged. No constructor is declared, so a new
 * instance starts with null strings and zero numbers until callers assign the properties. No
 * property depends on another, and nothing fixes the order in which they must be set.
 */
namespace GaldaZa
    {
    public class Cl_MODELING_DATA
        {
        /// <summary>
        /// Kept as text rather than as a DateTime, so nothing here parses or checks its format; any
        /// string the caller sets is returned as given.
        /// </summary>
        string DATE_TIME;
        /// <summary>
        /// The three identifier fields are long while the other numeric fields are int, so a value
        /// above 2,147,483,647 fits here but would overflow the int fields.
        /// </summary>
        long ID_ROLE;
        string NAME_ROLE;
        int ITEM_RES;
        string NAME_PROC;
        long ID_PROC;
        string NAME_EVENT;
        long ID_EVENT;
        int H_KOD;
        int INT_TIME;
        string KIND_EVENT;
        
        /// <summary>
        /// No setter in this class checks its input, so null strings, empty strings and negative
        /// numbers are all stored as given.
        /// </summary>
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

        public long propID_ROLE
            {
            get
                {
                return ID_ROLE;
                }

            set
                {
                ID_ROLE = value;
                }
            }

        public string propNAME_ROLE
            {
            get
                {
                return NAME_ROLE;
                }

            set
                {
                NAME_ROLE = value;
                }
            }

        public int propITEM_RES
            {
            get
                {
                return ITEM_RES;
                }

            set
                {
                ITEM_RES = value;
                }
            }

        public string propNAME_PROC
            {
            get
                {
                return NAME_PROC;
                }

            set
                {
                NAME_PROC = value;
                }
            }

        public long propID_PROC
            {
            get
                {
                return ID_PROC;
                }

            set
                {
                ID_PROC = value;
                }
            }

        public string propNAME_EVENT
            {
            get
                {
                return NAME_EVENT;
                }

            set
                {
                NAME_EVENT = value;
                }
            }

        public long propID_EVENT
            {
            get
                {
                return ID_EVENT;
                }

            set
                {
                ID_EVENT = value;
                }
            }

        public int propH_KOD
            {
            get
                {
                return H_KOD;
                }

            set
                {
                H_KOD = value;
                }
            }

        /// <summary>
        /// A fresh instance returns 0 here, which a reader can't tell apart from an explicitly
        /// assigned 0.
        /// </summary>
        public int propINT_TIME
            {
            get
                {
                return INT_TIME;
                }

            set
                {
                INT_TIME = value;
                }
            }

        /// <summary>
        /// Like every other property here it has no side effect, so reading after a set returns
        /// exactly the assigned value.
        /// </summary>
        public string propKIND_EVENT
            {
            get
                {
                return KIND_EVENT;
                }

            set
                {
                KIND_EVENT = value;
                }
            }
        }
    }

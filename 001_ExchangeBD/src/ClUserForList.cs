/*
 * Holds one user's fields as plain get/set properties over private fields, with no checks or
 * conversion of its own.
 */
#region using
using System;
#endregion

namespace MelvaLix
{
    /// <summary>
    /// Пользователь в списке пользователей (CTransferRoll.ReadRollUserN)
    /// </summary>
    public class ClUserForList
    {
        /// <summary>
        /// The id starts at 0 until it is set.
        /// </summary>
        private long ID_USER;
        public long propID_USER
        {
            get { return ID_USER; }
            set { ID_USER = value; }
        }

        /// <summary>
        /// Each string field starts as an empty string, so a property that is never set reads as ""
        /// and not as null.
        /// </summary>
        private string SURNAME = "";
        public string propSURNAME
        {
            get { return SURNAME; }
            set { SURNAME = value; }
        }

        private string NAME_USER = "";
        public string propNAME_USER
        {
            get { return NAME_USER; }
            set { NAME_USER = value; }
        }

        private string PATRONYMIC = "";
        public string propPATRONYMIC
        {
            get { return PATRONYMIC; }
            set { PATRONYMIC = value; }
        }

        /// <summary>
        /// Both dates start at DateTime.MinValue until set, and the class never compares one with
        /// the other.
        /// </summary>
        private DateTime DATEREG;
        public DateTime propDATEREG
        {
            get { return DATEREG; }
            set { DATEREG = value; }
        }

        private DateTime DATELIMIT;
        public DateTime propDATELIMIT
        {
            get { return DATELIMIT; }
            set { DATELIMIT = value; }
        }

        private string TYPE_USER = "";
        public string propTYPE_USER
        {
            get { return TYPE_USER; }
            set { TYPE_USER = value; }
        }
    }
}

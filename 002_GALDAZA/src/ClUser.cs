/*
 * Holds a user's three name parts and numeric id as plain get/set properties, with no validation
 * of any value.
 */
using System;

namespace GaldaZa
{
    /// <summary>
    /// Formatters that require this attribute serialize the private fields, so renaming a field
    /// changes the serialized form.
    /// </summary>
    [Serializable]
    public class Cl_User
    {
        private string SURNAME;
        private string NAME_USER;
        private string PATRONYMIC;
        private long ID_USER;

        public string propSURNAME
        {
            get { return this.SURNAME; }
            set { SURNAME = value; }
        }

        public string propNAME_USER
        {
            get { return this.NAME_USER; }
            set { NAME_USER = value; }
        }

        public string propPATRONYMIC
        {
            get { return this.PATRONYMIC; }
            set { PATRONYMIC = value; }
        }

        public long propID_USER
        {
            get { return this.ID_USER; }
            set { ID_USER = value; }
        }
    }
}

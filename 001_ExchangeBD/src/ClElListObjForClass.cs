/*
 * Pairs an object's identifier with its name, both held as strings behind get/set properties with
 * no checks, so either stays null until assigned.
 */
#region using
#endregion

namespace MelvaLix
{
    public class Cl_El_ListObjForClass
    {
        /// <summary>
        /// Id объекта
        /// </summary>
        private string ID_OBJ;
        public string propID_OBJ
        {
            get { return ID_OBJ; }
            set { ID_OBJ = value; }
        }       
        /// <summary>
        /// наименование объекта
        /// </summary>
        private string NAME_OBJ;
        public string propNAME_OBJ
        {
            get { return NAME_OBJ; }
            set { NAME_OBJ = value; }
        }
    }
}

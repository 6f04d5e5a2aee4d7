/*
 * Holds a list name paired with a 64-bit list id, both exposed as plain read-write properties.
 */
namespace MelvaLix
{
    public class Cl_El_MasterList
    {        
        public string propNAME_LIST { get { return NAME_LIST; } set { NAME_LIST = value; } }
        private string NAME_LIST;

        public long propID_LIST { get { return ID_LIST; } set { ID_LIST = value; } }
        private long ID_LIST;      

    }
}

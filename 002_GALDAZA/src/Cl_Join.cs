/*
 * Groups six strings in two matching sets, one for Node1 and one for Node2, each with a kind, a
 * hash and an id. Each value sits in a private field behind a plain get/set property with no
 * validation or conversion, so the ids go in and come out as text.
 */
namespace GaldaZa
{
    public class Cl_Join
    {
        private string Node1_kind;
        public string propNode1_kind
        {
            get { return Node1_kind; }
            set { Node1_kind = value; }
        }
        private string Node1_Hash;
        public string propNode1_Hash
        {
            get { return Node1_Hash; }
            set { Node1_Hash = value; }
        }
        private string Node1_Id;
        public string propNode1_Id
        {
            get { return Node1_Id; }
            set { Node1_Id = value; }
        }
        private string Node2_kind;
        public string propNode2_kind
        {
            get { return Node2_kind; }
            set { Node2_kind = value; }
        }
        private string Node2_Hash;
        public string propNode2_Hash
        {
            get { return Node2_Hash; }
            set { Node2_Hash = value; }
        }
        private string Node2_Id;
        public string propNode2_Id
        {
            get { return Node2_Id; }
            set { Node2_Id = value; }
        }
    }
}

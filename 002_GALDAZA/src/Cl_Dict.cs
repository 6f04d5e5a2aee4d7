/*
 * Holds a string Hash_kod, an int IntValue and a string TypeEvent behind plain get/set properties;
 * with no access modifier, the class is internal to its assembly.
 */
namespace GaldaZa
{
      class Cl_Dict
    {
        private string Hash_kod;
        private int IntValue;
        private string TypeEvent;

        public string propHash_kod
        {
         get { return Hash_kod; }
         set { Hash_kod = value; }
     
        }

        public int propIntValue
        {
         get { return IntValue; }
         set { IntValue = value; }
        }

        public string propTypeEvent
        {
         get { return TypeEvent; }
         set { TypeEvent = value; }
        }

    }
}

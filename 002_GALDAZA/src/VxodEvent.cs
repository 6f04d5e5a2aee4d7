/*
 * Holds public fields with three long ids, an event name and two int codes.
 */
namespace GaldaZa
{
    public class VxodEvent
    {
        public long Id_Proc;
        public string NameEvent;
        public long Id_Event;
        public int kind_event;
        public int h_kod;
        public long subprocess;

        public VxodEvent()
        {

        }
    }
}

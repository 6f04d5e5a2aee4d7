/*
 * Holds one event's values as public fields with no logic. The three Prior fields listed under the
 * query note are separate fields and are never set here.
 */
namespace GaldaZa
{
    public class Cl_ElementEvent
    {
        public long Id_Role;
        public long Id_Proc;
        public string NameEvent;
        public long Id_Event;
        public long uniqueKod;
        public int time_event;
        public int flag_finish;
        public int flag_select;
        public int type_event;
        public int item_resource;

        //свойства для запроса
        public long PriorBusy_id_role;
        public long PriorBusy_id_proc;
        public int Prior_item_resource;

    }
}

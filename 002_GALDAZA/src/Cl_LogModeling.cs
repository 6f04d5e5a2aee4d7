/*
 * Holds one log entry as nine public string fields, so every value, including time and resource
 * counts, is kept as text.
 */
namespace GaldaZa
{
    public class Cl_LogModeling
    {
        public string name_ev;
        public string name_proc;
        public string name_subprocess;
        public string type_event;
        public string time_on_scale;
        public string role;
        public string num_hold_resources;
        public string count_free_resources;
        public string token;

    }
}

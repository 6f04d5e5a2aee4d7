using System.Collections.Generic;

namespace GaldaZa
{
    public class Cl_BUNKER_QUEUE
    {
        //класс контейнер для хранения элементов с целью объединения в список
        public string GUID_Val = "0";                              // значение контейнера 
        /// <summary>
        /// The list is not created here and stays null until a caller assigns it.
        /// </summary>
        public List<ElementEvent> list_COLLECT_EVENT;              // список событий, сформированных бункером 
    }
}

using System;
using System.Collections.Generic;

namespace GaldaZa
{
    // содержит список центров в модели
    // каждая операция выполняется на конкретном центре
    class Cl_Center
    {
        public string NAME_ROLE;// уникальное имя центра в модели

        public Int64 ID_ROLE;// уникальный идентификатор центров 
        public int time_busy;// время занятости центра в модели
        // для каждого центра поддерживается очередь однотипных элементов, 
        // которые претендуют на выполнение операций на центре
        public Queue <Cl_Event_from_queue> queue_center;
        /// <summary>
        /// count_resource is kept apart from resources.Length, and nothing here keeps the two
        /// equal; resources and queue_center stay null until assigned.
        /// </summary>
        public int count_resource;// количество ресурсо центра
        public int[] resources;// ресурсы центра (0 - свободный, 1 - занятый)
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using DocumentFormat.OpenXml;

namespace GaldaZa
{
    /// <summary>
    /// Holds one work center's state. The constructor sets nothing, so queue_center and resources
    /// stay null until a caller assigns them.
    /// </summary>
    public class Center
    {
        // название центра
        public string NAME_ROLE;

        // идентификатор центра
        public Int64 ID_ROLE;

        // занятость рабочего центра
        public int time_busy;

        // очередь событий центра
        public List<Event_from_queue> queue_center;

        // кол-во рабочих мест в центре
        public int count_resource;
        
        // рабочие места в центре
        public int[] resources;

        //конструктор
        public Center()
        {
            
        }
      
    }
}

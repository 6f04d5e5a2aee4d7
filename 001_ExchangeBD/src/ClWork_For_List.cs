/*
 * Describes one shift for a list: its name, release date, regime code and numeric id, each in a
 * private field behind a get/set property with no checks.
 */
#region using
using System;
#endregion

namespace MelvaLix
{
    public class Cl_Work_For_List
    {
        /// <summary>
        /// наименование смены
        /// </summary>
        private string NAME_WORK;
        public string propNAME_WORK
        {
            get { return NAME_WORK; }
            set { NAME_WORK = value; }
        }        
        /// <summary>
        /// Дата выпуска
        /// </summary>
        private DateTime DATEREG;
        public DateTime propDATEREG
        {
            get { return DATEREG; }
            set { DATEREG = value; }
        }

        /// <summary>
        /// Режим =1- утро =2- вечер
        /// </summary>
        private string REGIME;
        public string propREGIME
        {
            get { return REGIME; }
            set { REGIME = value; }
        }

        /// <summary>
        /// Id  смены
        /// </summary>
        private long ID_WORK;
        public long propID_WORK
        {
            get { return ID_WORK; }
            set { ID_WORK = value; }
        }
    }
}

/*
 * Pairs a brigade's name with its numeric id, stored as a long; both sit behind get/set properties
 * with no checks, and the name stays null until assigned.
 */
#region using
#endregion

namespace MelvaLix
{
    public class ClFPforList
    {
        /// <summary>
        /// наименование бригады
        /// </summary>
        private string NAME_FP;
        public string propNAME_FP
        {
            get { return NAME_FP; }
            set { NAME_FP = value; }
        }
        /// <summary>
        /// Id бригады
        /// </summary>
        private long ID_FP;
        public long propID_FP
        {
            get { return ID_FP; }
            set { ID_FP = value; }
        }
    }
}

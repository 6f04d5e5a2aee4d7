/*
 * Holds one row of two string values; Cl_RefreshObject builds such rows for hbstr and hbint
 * parameters.
 */
namespace MelvaLix
{
    public class Cl_RowHB
    {
        private string VALUE_1;
        private string VALUE_2;
        public string propVALUE_1 { get { return VALUE_1; } set { VALUE_1 = value; } }
        public string propVALUE_2 { get { return VALUE_2; } set { VALUE_2 = value; } }

    }
}

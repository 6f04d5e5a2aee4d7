/*
 * Mutable name-value pair of strings, exposed through two prop-prefixed properties; unlike
 * Cl_Param, it has no mark field.
 */
namespace GaldaZa
{
    public class CL_Parameter
    {
        private string NameParam;
        private string ValueParam; //данные

        public string propNameParam
        {
            get { return NameParam; }
            set { NameParam = value; }
        }

        public string propValueParam
        {
            get { return ValueParam; }
            set { ValueParam = value; }
        }
    }
}

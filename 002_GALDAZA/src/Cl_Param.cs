/*
 * Mutable triple of strings (a name, a mark and a value), each read and written unchanged through
 * a prop-prefixed property.
 */
namespace GaldaZa
{
    public class Cl_Param
    {
        private string NameParam;
        private string MarkParam;
        /// <summary>
        /// The value is kept as text; any conversion to a number happens outside this class.
        /// </summary>
        private string ValueParam;

        public string propNameParam
        {
            get { return NameParam; }
            set { NameParam = value; }
        }

        public string propMarkParam
        {
            get { return MarkParam; }
            set { MarkParam = value; }
        }

        public string propValueParam
        {
            get { return ValueParam; }
            set { ValueParam = value; }
        }
    }
}

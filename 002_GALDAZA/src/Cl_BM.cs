/*
 * Holds three strings, NameBM, KindBM and TypeBM, each behind a get/set property that stores or
 * returns it unchanged. All three read null until set.
 */
namespace GaldaZa
{
    public class Cl_BM
    {
        private string NameBM;
        private string KindBM;
        private string TypeBM;

        public string propNameBM
        {
            get { return NameBM; }
            set { NameBM = value; }
        }

        public string propKindBM
        {
            //тип элемента 
            get { return KindBM; }
            set { KindBM = value; }
        }
        public string propTypeBM
        {
            // если элемент является связью
            get { return TypeBM; }
            set { TypeBM = value; }
        }

    }
}

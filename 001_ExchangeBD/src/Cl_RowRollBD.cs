/*
 * Plain holder of three strings (ShortNameBD, NameBD, StrConnect) and a UInt64 IdBD, each read and
 * written through a property with no checks.
 */
using System;
using System.Windows.Forms;

namespace MelvaLix
{
    public class Cl_RowRollBD
    {
        private string ShortNameBD;
        private string NameBD;
        private string StrConnect;
        private UInt64 IdBD;
        public string propShortNameBD { get { return ShortNameBD; } set { ShortNameBD = value; } }
        public string propNameBD { get { return NameBD; } set { NameBD = value; } }
        public string propStrConnect { get { return StrConnect; } set { StrConnect = value; } }
        public UInt64 propIdBD { get { return IdBD; } set { IdBD = value; } }
    }
}

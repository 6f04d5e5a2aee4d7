/*
 * Pairs a procedure's name and 64-bit id with a post's name and 64-bit id, plus an int type code,
 * all as plain mutable properties with no checks or cross-field rules.
 */
using System;

namespace GaldaZa
{
    public class Cl_NameProc_IdP_NamePost_IdR
    {
        private String NameProc;
        private Int64 IdProc;
        private String NamePost;
        private Int64 IdPost;
        /// <summary>
        /// TypeBP is an unconstrained int; any value is stored as given, and it is 0 until set.
        /// </summary>
        private int TypeBP;

        public String propNameProc
        {
            get { return NameProc; }
            set { NameProc = value; }
        }

        public Int64 propIdProc
        {
            get { return IdProc; }
            set { IdProc = value; }

        }

        public String propNamePost
        {
            get { return NamePost; }
            set { NamePost = value; }
        }

        public Int64 propIdPost
        {
            get { return IdPost; }
            set { IdPost = value; }

        }

        public int propTypeBP
        {
            get { return TypeBP; }
            set { TypeBP = value; }

        }
    }
}

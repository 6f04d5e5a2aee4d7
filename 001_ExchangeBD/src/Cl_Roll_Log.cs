/*
 * Plain data holder of four values, each behind a get/set property with no checks: a record time,
 * the strings NAME_EVENT and NAME_ID_USER, and the integer ID_RJ.
 */
using System;
using System.Data.SqlClient;

namespace MelvaLix
{
    public class Cl_Roll_Log
    {
        private DateTime DATE_RECORD;
        private string NAME_EVENT;
        private string NAME_ID_USER;
        private int ID_RJ;
        public DateTime propDATE_RECORD { get { return DATE_RECORD; } set { DATE_RECORD = value; } }
        public string propNAME_EVENT    { get { return NAME_EVENT;  } set { NAME_EVENT = value;  } }
        public string propNAME_ID_USER  { get { return NAME_ID_USER; } set { NAME_ID_USER = value; } }
        public int propID_RJ { get { return ID_RJ; } set { ID_RJ = value; } }
    }
}

/*
 * Pairs a 64-bit role id with a double loading level, as public fields.
 */
using System;

namespace GaldaZa
{
    public class Cl_List_IdRole_Loading_level
    {
        public  Int64 IdRole;
        public  double Loading_level;
    }

}

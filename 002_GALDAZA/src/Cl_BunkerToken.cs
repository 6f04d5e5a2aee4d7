/*
 * Pairs two public Int64 fields, ID_TOKEN and EVENT, both 0 until assigned.
 */
using System;

namespace GaldaZa
{
    public class Cl_BunkerToken
    {
        public Int64 ID_TOKEN;
        public Int64 EVENT;
    }
}

/*
 * Pairs an Int64 ID_PROC_BUNKER with one ElementEvent as two public fields.
 */
using System;

namespace GaldaZa
{
    public class Cl_BUNKER_WORK
    {
        public Int64 ID_PROC_BUNKER;
        public ElementEvent EVENT_BUNKER;
    }
}

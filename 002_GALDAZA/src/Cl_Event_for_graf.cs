/*
 * Groups five string values (mark, type, hash code, event id and event name), each behind a plain
 * get/set property. The ids are kept as text here, unlike the long ids in the other event classes,
 * and every value defaults to null.
 */
using System;

namespace GaldaZa
{
    public class Cl_Event_for_graf
    {
        private string Mark;
        public string propMark { get { return Mark; } set { Mark = value; } }

        private string Type;
        public string propType { get { return Type; } set { Type = value; } }

        private string Hash_kod;
        public string propHash_kod { get { return Hash_kod; } set { Hash_kod = value; } }

        private string Id_event;
        public string propId_event { get { return Id_event; } set { Id_event = value; } }

        private string Name_event;
        public string    propName_event { get { return Name_event; } set { Name_event = value; } }

    }
}

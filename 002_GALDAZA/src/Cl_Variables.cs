/*
 * Plain data holders with public fields and no constructors, so every List and Queue field is null
 * until a caller assigns it. Nothing here reads or changes them.
 */
using System;
using System.Collections.Generic;

namespace GaldaZa
{
    public class Cl_Synchron
    {
        public long ID_SYNC;
        public string NAME_SYNC;
        public List<Int64> ROLL_INPUT_EVENT;
        public List<Int64> list_perfom_token;
        public int tag_busy;
        public List<Cl_Token> list_token;
    }
    public class Cl_Token
    {
        public long ID_TOKEN;
        public List<Int64> SPISOK_EVENT;
    }
    public class Cl_Tail
    {
        public int busy;
        public long ID_PROC;
        public Queue<Int64> tail_event;
    }
}

using System;

namespace GaldaZa
{
    /// <summary>
    /// Both labels default to zero until set; nothing links them to existing processes.
    /// </summary>
    public class Cl_Calling_Called
    {
        public Int64 Label_Calling_Process;// метка вызывающего процесса
        public Int64 Label_Called_Process;// метка возвращаемого процесса 
    }
}

namespace GaldaZa
{
    /// <summary>
    /// Класс для описания подпроцесса
    /// </summary>
    public class CL_GRAF_SUBPROCESS_DIN
    {
        /// <summary>
        /// Ид для вызова подпроцесса
        /// </summary>
        public long Id_Invoke_Subprocess;
        /// <summary>
        /// Ид подпроцесса
        /// </summary>
        public long Id_Subprocess;
        /// <summary>
        /// Графорологический образ подпроцесса
        /// </summary>
        public string XML_GRAPH;
    }
}

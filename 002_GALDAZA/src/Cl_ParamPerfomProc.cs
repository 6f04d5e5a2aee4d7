namespace GaldaZa
{
    public class Cl_ParamPerfomProc
    {
        //строка подключения
        public string connection_String;

        //код текущего процесса
        public long Id_CurrentProc;

        //код события до формирования текущего процесса
        public long Id_InputEvent;

        /// <summary>
        /// Stores the three arguments as given. The fields stay public and writable after
        /// construction.
        /// </summary>
        public Cl_ParamPerfomProc(string conString, long IdProc, long IdEvent)
        {
            connection_String = conString;

            Id_CurrentProc = IdProc;

            Id_InputEvent = IdEvent;
        }
    }
}

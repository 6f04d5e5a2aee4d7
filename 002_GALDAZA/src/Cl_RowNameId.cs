/*
 * Declares the plain data holders that the readers fill from stored procedure results. Each is a
 * set of private fields exposed through get/set properties, with no checks or logic. Cl_RowNameId
 * carries a name and a 64-bit Id for list and combobox rows, and the event row types carry an
 * event name, the BP name, a priority and an Id. Cl_RowNameIdKod and Cl_RowNameId_M are marked
 * Serializable, unlike the rest.
 */
using System;
using System.Data.SqlClient;


namespace GaldaZa
{
    #region Строки данных


    #region Строка наименование_код
    /// <summary>
    /// Filled by the position, state, model and process readers. The Id is Int64 to match the
    /// bigint column read with GetInt64.
    /// </summary>
    public class Cl_RowNameId
    {
        private string NameObj;
        private Int64 IdObj;
        #region PropertyGetSet
        public string propNameObj { get { return this.NameObj; } set { this.NameObj = value; } }
        public Int64 propIdObj { get { return this.IdObj; } set { this.IdObj = value; } }
        #endregion
    }
    [Serializable()]
    public class Cl_RowNameIdKod
    {
        private string NameObj;
        private Int64 IdObj;
        /// <summary>
        /// The code is a 32-bit int, narrower than the 64-bit Id beside it.
        /// </summary>
        private int KodObj;
        #region PropertyGetSet
        public string propNameObj { get { return this.NameObj; } set { this.NameObj = value; } }
        public Int64 propIdObj { get { return this.IdObj; } set { this.IdObj = value; } }
        public int propKodObj { get { return this.KodObj; } set { this.KodObj = value; } }
        #endregion
    }
    /// <summary>
    /// Has the same two members as Cl_RowNameId but is a separate, serializable type, so the two
    /// are not interchangeable where a specific type is expected.
    /// </summary>
    [Serializable()]
    public class Cl_RowNameId_M
    {
        private string NameObj;
        private Int64 IdObj;
        #region PropertyGetSet
        public string propNameObj { get { return this.NameObj; } set { this.NameObj = value; } }
        public Int64 propIdObj { get { return this.IdObj; } set { this.IdObj = value; } }
        #endregion
    }
    #endregion
     #region Строка для должности
    /// <summary>
    /// Groups an Id, a name, two int values and a double loading level for one position, and no
    /// range is enforced on any of them.
    /// </summary>
    public class Cl_RowRoleLoad
    {
        private Int64 ID_ROLE;
        private string NAME_ROLE;
        private int SALARY_TYPE_ROLE;
        private int VACANCY_ROLE;
        private double LOADING_LEVEL;
        #region PropertyGetSet
        public Int64 propID_ROLE { get { return this.ID_ROLE; } set { this.ID_ROLE = value; } }
        public string propNAME_ROLE { get { return this.NAME_ROLE; } set { this.NAME_ROLE = value; } }
        public int propSALARY_TYPE_ROLE { get { return this.SALARY_TYPE_ROLE; } set { this.SALARY_TYPE_ROLE = value; } }
        public int propVACANCY_ROLE { get { return this.VACANCY_ROLE; } set { this.VACANCY_ROLE = value; } }
        public double propLOADING_LEVEL { get { return this.LOADING_LEVEL; } set { this.LOADING_LEVEL = value; } }
        #endregion
    }
    #endregion
    #region часть ID_!=ID и Id_OWNER для Должности
    /// <summary>
    /// Pairs an Id with a parent Id to describe one child-parent link, and nothing prevents an Id
    /// from equalling its own parent.
    /// </summary>
    public class Cl_RowRollRelate
    {
        private Int64 Id;
        private Int64 Id_Father;
        #region PropertyGetSet
        public Int64 propId { get { return this.Id; } set { this.Id = value; } }
        public Int64 propId_Father { get { return this.Id_Father; } set { this.Id_Father = value; } }
        #endregion
    }
    #endregion
    #region базовый класс для объекта событий для должности
    /// <summary>
    /// Filled by Cl_Roll_Event_Check, with column 0 going to NAME_EVENT, 1 to NAME_BP, 2 to
    /// PRIORITY and 3 to ID_EVENT.
    /// </summary>
    public class Cl_Row_Event_Check
    {
        private string NAME_EVENT;
        private string NAME_BP;
        private int PRIORITY;
        private long ID_EVENT;
        #region PropertyGetSet
        public string propNAME_EVENT { get { return this.NAME_EVENT; } set { this.NAME_EVENT = value; } }
        public string propNAME_BP { get { return this.NAME_BP; } set { this.NAME_BP = value; } }
        public int propPRIORITY { get { return this.PRIORITY; } set { this.PRIORITY = value; } }
        public Int64 propID_EVENT { get { return this.ID_EVENT; } set { this.ID_EVENT = value; } }
        #endregion
    }
    #endregion
    #region базовый класс для объекта событий для должности
    /// <summary>
    /// Has the same shape as Cl_Row_Event_Check but names the Id ID_AUX, and both table readers
    /// store result column 3 there.
    /// </summary>
    public class Cl_Row_Event_Check_for_Table
    {
        private string NAME_EVENT;
        private string NAME_BP;
        private int PRIORITY;
        private long ID_AUX;
        #region PropertyGetSet
        public string propNAME_EVENT { get { return this.NAME_EVENT; } set { this.NAME_EVENT = value; } }
        public string propNAME_BP { get { return this.NAME_BP; } set { this.NAME_BP = value; } }
        public int propPRIORITY { get { return this.PRIORITY; } set { this.PRIORITY = value; } }
        public Int64 propID_AUX { get { return this.ID_AUX; } set { this.ID_AUX = value; } }
        #endregion
    }
    #endregion
    #endregion
    #region базовый класс для объекта состояния для должности
    /// <summary>
    /// Internal, so only code in the same assembly can use it, unlike the public row types above.
    /// </summary>
    internal class Cl_Row_State_Queue
    {
        private string NAME_EVENT;
        private int NUMBER;
        private string NAME_PROC;
        private int PRIORITY;
        private long ID_AUX;
        #region PropertyGetSet
        public string propNAME_EVENT { get { return this.NAME_EVENT; } set { this.NAME_EVENT = value; } }
        public int propNUMBER { get { return this.NUMBER; } set { this.NUMBER = value; } }
        public string propNAME_PROC { get { return this.NAME_PROC; } set { this.NAME_PROC = value; } }
        public Int64 propID_AUX { get { return this.ID_AUX; } set { this.ID_AUX = value; } }
        #endregion
    }
    #endregion
}

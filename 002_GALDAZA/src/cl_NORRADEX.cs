/*
 * Plain data holders for a process diagram. clCONNECTION is a directed link from a start operation
 * to a destination operation. clOPERATION is one operation with its type code, drawing position
 * and working flag. clPROCEDURE is the process itself, with names, priority and a resource id.
 * Each private field is exposed through a get/set property with the same name plus a "prop"
 * prefix, and none of the properties validate or convert anything.
 */
using System;

namespace GaldaZa
{
    /// <summary>
    /// A link as a table row; the properties only copy values, so any consistency between the
    /// operation ids and FK_ID_BP is left to the code that fills them.
    /// </summary>
    public class clCONNECTION
    {
        Int64 KOD_CONNECT;          //код в таблице
        Int64 ID_CONNECT;           //номер маршрута
        Int64 FK_ID_BP;             //код процесса
        int TYPE_CONNECT;           //тип стрелки
        /// <summary>
        /// The link is directed: ID_START_BO is where it leaves and ID_FIN_BO is where it arrives,
        /// the same pair the connection checks follow.
        /// </summary>
        Int64 ID_START_BO;          //код стартовой операции 
        Int64 ID_FIN_BO;            //код операции назначения
        /// <summary>
        /// TAG_Y_N and DATA_FIGURES are still exposed through properties, so callers can set them
        /// even though the field comments mark them unused.
        /// </summary>
        int TAG_Y_N;                //НЕ используется
        string DATA_FIGURES;        //НЕ используется



        public Int64 propKOD_CONNECT
        {
            get { return KOD_CONNECT; }
            set { KOD_CONNECT = value; }
        }
        public Int64 propID_CONNECT
        {
            get { return ID_CONNECT; }
            set { ID_CONNECT = value; }
        }

        public Int64 propFK_ID_BP
        {
            get { return FK_ID_BP; }
            set { FK_ID_BP = value; }
        }
        public int propTYPE_CONNECT
        {
            get { return TYPE_CONNECT; }
            set { TYPE_CONNECT = value; }
        }


        public Int64 propID_START_BO
        {
            get { return ID_START_BO; }
            set { ID_START_BO = value; }
        }

        public Int64 propID_FIN_BO
        {
            get { return ID_FIN_BO; }
            set { ID_FIN_BO = value; }
        }



        public int propTAG_Y_N
        {
            get { return TAG_Y_N; }
            set { TAG_Y_N = value; }
        }

        public string propDATA_FIGURES
        {
            get { return DATA_FIGURES; }
            set { DATA_FIGURES = value; }
        }


    }




    /// <summary>
    /// An operation as a table row; the type code is a plain int with no range check here.
    /// </summary>
    public class clOPERATION
    {

        Int64 KOD_TO;               //код в таблице
        Int64 ID_BO;                //номер бизнес-операции
        Int64 FK_ID_BP;             //код процесса
        String NAME_BO;             //короткое имя бО 
        int KOD_TYPE_BO;            //код типа операции (начало, выполнить операцию, логическое условине и др)
        /// <summary>
        /// POS_LEFT and POS_TOP together give the drawing position.
        /// </summary>
        int POS_LEFT;               //координаты карандаша
        int POS_TOP;
        int SYGN_Y;                 //показывает, работает ли операция 1 - работает

        /// <summary>
        /// DATE_CREATE stays DateTime.MinValue until it is set.
        /// </summary>
        DateTime DATE_CREATE;

        public Int64 propKOD_TO
        {
            get { return KOD_TO; }
            set { KOD_TO = value; }
        }
        public Int64 propID_BO
        {
            get { return ID_BO; }
            set { ID_BO = value; }
        }

        public Int64 propFK_ID_BP
        {
            get { return FK_ID_BP; }
            set { FK_ID_BP = value; }
        }
        public String propNAME_BO
        {
            get { return NAME_BO; }
            set { NAME_BO = value; }
        }
        public int propKOD_TYPE_BO
        {
            get { return KOD_TYPE_BO; }
            set { KOD_TYPE_BO = value; }
        }
        public int propPOS_LEFT
        {
            get { return POS_LEFT; }
            set { POS_LEFT = value; }
        }
        public int propPOS_TOP
        {
            get { return POS_TOP; }
            set { POS_TOP = value; }
        }
        public int propSYGN_Y
        {
            get { return SYGN_Y; }
            set { SYGN_Y = value; }
        }

        public DateTime propDATE_CREATE
        {
            get { return DATE_CREATE; }
            set { DATE_CREATE = value; }
        }






    }



    /// <summary>
    /// A process as a table row, holding its names, priority, creation date, description, resource
    /// id and type.
    /// </summary>
    public class clPROCEDURE
    {
        Int64 KOD_TP;                   // Код технологического процесса 
        Int64 ID_BP;                      //  Код бизнес - процесса 
        String NAME_BP;               // Короткое имя бизнес - процесса 
        String FULL_NAME_BP;      // Полный текст бизнес - процесса 
        /// <summary>
        /// PRIORITY is a plain int with no range enforced here.
        /// </summary>
        int PRIORITY;                   // ! Приоритет бизнес - процесса 
        /// <summary>
        /// Like the other DateTime fields, this is DateTime.MinValue until it is set.
        /// </summary>
        DateTime DATE_CREATE;      // Дата создания бизнес - процесса 
        String DESCRIPTION;         // Описание бизнес - процесса 
        long FK_ID_POST;             //id ресурса  
        /// <summary>
        /// TYPE_BP has no field comment and is stored exactly as given.
        /// </summary>
        int TYPE_BP;

        public Int64 propKOD_TP
        {
            get { return KOD_TP; }
            set { KOD_TP = value; }
        }
        public Int64 propID_BP
        {
            get { return ID_BP; }
            set { ID_BP = value; }
        }
        public String propNAME_BP
        {
            get { return NAME_BP; }
            set { NAME_BP = value; }
        }
        public String propFULL_NAME_BP
        {
            get { return FULL_NAME_BP; }
            set { FULL_NAME_BP = value; }
        }
        public int propPRIORITY
        {
            get { return PRIORITY; }
            set { PRIORITY = value; }
        }

        public DateTime propDATE_CREATE
        {
            get { return DATE_CREATE; }
            set { DATE_CREATE = value; }
        }


        public String propDESCRIPTION
        {
            get { return DESCRIPTION; }
            set { DESCRIPTION = value; }
        }




        public long propFK_ID_POST
        {
            get { return FK_ID_POST; }
            set { FK_ID_POST = value; }
        }


        public int propTYPE_BP
        {
            get { return TYPE_BP; }
            set { TYPE_BP = value; }
        }




    }



}

#region using
using System;
#endregion

namespace MelvaLix
{
    /// <summary>
    /// Элемент списка копирования параметров: объект источника -> объект назначения (Cl_CopyObject)
    /// </summary>
    public class Cl_El_ListCopyParam
    {
        /// <summary>
        /// TypeOb - тип объекта
        /// </summary>
        private string TypeOb = "";
        /// <summary>
        /// Defaults to empty, not null. ExchangeBD.Copy_ParamObject handles only the type names
        /// int, float, string, datetime, bit, text, bin and method.
        /// </summary>
        public string propTypeOb
        {
            get { return TypeOb; }
            set { TypeOb = value; }
        }
        /// <summary>
        /// IdObSource - код объекта источника
        /// </summary>
        private UInt64 IdObSource;
        public UInt64 propIdObSource
        {
            get { return IdObSource; }
            set { IdObSource = value; }
        }
        /// <summary>
        /// IdObDestination - код объекта назначения
        /// </summary>
        private UInt64 IdObDestination;
        public UInt64 propIdObDestination
        {
            get { return IdObDestination; }
            set { IdObDestination = value; }
        }
    }
}

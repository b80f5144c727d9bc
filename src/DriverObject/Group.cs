using System.Collections.Generic;

namespace DriverObject
{
    /// <summary> 项组 </summary>
    public class Group<T>
    {
        #region 属性

        /// <summary>
        /// Items of one group; Program searches every group's items by Path.
        /// </summary>
        public List<T> ListItems { get; set; }

        #endregion
    }
}

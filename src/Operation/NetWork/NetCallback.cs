using DriverObject;
using System.Collections.Generic;

namespace Operation.NetWork
{
    /// <summary> 协议回调信息: what a request was for, handed back with its reply </summary>
    public class NetCallback
    {
        #region 属性

        public SubItem StartItem { get; set; }

        /// <summary> Size in bytes of a full reply </summary>
        public int Length { get; set; }

        /// <summary> true = read, false = write </summary>
        public bool OperationType { get; set; }

        /// <summary> The points that a write sends </summary>
        public List<SubItem> ItemValues { get; set; }

        #endregion
    }
}

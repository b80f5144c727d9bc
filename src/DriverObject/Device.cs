using System.Collections.Generic;

namespace DriverObject
{
    /// <summary> 设备: one PLC, its address and its groups </summary>
    public class Device<T>
    {
        #region 属性

        public string ID { get; set; }

        public string Name { get; set; }

        /// <summary> Local address to connect from; empty for any </summary>
        public string LocalIP { get; set; }

        public int LocalPort { get; set; }

        public string RemoteIP { get; set; }

        public int RemotePort { get; set; }

        public List<T> ListItems { get; set; }

        #endregion
    }
}

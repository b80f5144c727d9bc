namespace DriverObject
{
    /// <summary> 采集项: one configured item of a device </summary>
    public class Item
    {
        #region 属性

        /// <summary> Device address as configured, such as X1F, D100 or ZR10 </summary>
        public string Address { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        public string Description { get; set; }

        /// <summary> .NET type name of the value, such as Int16, Int32, String or Boolean </summary>
        public string DataType { get; set; }

        /// <summary> 0 = bit, 1 = word </summary>
        public int ItemType { get; set; }

        /// <summary> Words per value, 0 for a bit </summary>
        public int ItemByte { get; set; }

        public int ClientHandle { get; set; }

        public int ServerHandle { get; set; }

        public int DecimalDigit { get; set; }

        /// <summary> 0 = pending in the current phase, 1 = done </summary>
        public int OperationFlag { get; set; }

        public int OperationLength { get; set; }

        /// <summary> A status item of the connection, with no address </summary>
        public bool SystemFlag { get; set; }

        public bool WriteFlag { get; set; }

        public bool DefaultReadFlag { get; set; }

        public object Value { get; set; }

        public object ReadValue { get; set; }

        public object WriteValue { get; set; }

        #endregion
    }
}

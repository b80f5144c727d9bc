namespace DriverObject
{
    /// <summary> 驱动项: one word or bit of an item, as a driver handles it </summary>
    public class SubItem : Item
    {
        #region 属性

        /// <summary> Device type, such as X, D or ZR </summary>
        public string AddressType { get; set; }

        public int AddressNumber { get; set; }

        /// <summary> Word order within the item's Path, 0 for the first </summary>
        public int PathSort { get; set; }

        public bool ReadFlag { get; set; }

        #endregion
    }
}

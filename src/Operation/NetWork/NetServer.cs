namespace Operation.NetWork
{
    /// <summary> 连接服务器参数 </summary>
    public class NetServer
    {
        #region 属性

        /// <summary> Local address to connect from; empty for any </summary>
        public string LocalIP { get; set; }

        public int LocalPort { get; set; }

        public string RemoteIP { get; set; }

        public int RemotePort { get; set; }

        #endregion
    }
}

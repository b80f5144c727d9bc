using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Operation.NetWork
{
    /// <summary> 客户端连接组件: sends a frame over TCP and hands its reply on </summary>
    public class NetTCPClient : IDisposable
    {
        #region 字段

        /// <summary> The open connection; null until the next Send opens one </summary>
        private TcpClient tcpClient;

        private readonly Object lockClient = new object();

        #endregion

        #region 事件

        public delegate void NetRespondHandler(object sender, NetCallback netCallback, byte[] data);

        /// <summary> A whole reply has come; it carries the NetCallback of its request </summary>
        public event NetRespondHandler NetComplete;

        #endregion

        #region 方法

        /// <summary> 发送: connects when no connection is open, writes the frame and returns </summary>
        public void Send(NetServer netServer, NetCallback netCallback, byte[] data)
        {
            lock (lockClient)
            {
                if (tcpClient == null)
                {
                    TcpClient client = string.IsNullOrEmpty(netServer.LocalIP) ? new TcpClient() : new TcpClient(new IPEndPoint(IPAddress.Parse(netServer.LocalIP), netServer.LocalPort));
                    try
                    {
                        client.Connect(netServer.RemoteIP, netServer.RemotePort);
                    }
                    catch
                    {
                        client.Dispose();
                        throw;
                    }
                    tcpClient = client;
                }

                NetworkStream stream = tcpClient.GetStream();
                stream.Write(data, 0, data.Length);
                Task.Run(() => Receive(stream, netCallback));
            }
        }

        /// <summary> 接收: reads netCallback.Length bytes, then raises NetComplete </summary>
        private void Receive(NetworkStream stream, NetCallback netCallback)
        {
            byte[] reply = new byte[netCallback.Length];
            try
            {
                stream.ReadExactly(reply, 0, reply.Length);
            }
            catch (Exception ex)
            {
                // The connection closed or was disposed before the whole reply came; the timeout
                // resets the cycle.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.TEST);
                return;
            }
            NetComplete?.Invoke(this, netCallback, reply);
        }

        /// <summary> Closes the connection; the next Send opens a new one </summary>
        public void Dispose()
        {
            lock (lockClient)
            {
                if (tcpClient != null)
                {
                    tcpClient.Close();
                    tcpClient = null;
                }
            }
        }

        #endregion
    }
}

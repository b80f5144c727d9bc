// Stands in for a Mitsubishi Q-series PLC's Ethernet port, which these machines do not have. It
// answers the MC protocol 3E binary frames that OperationQ sends (batch read in bit and word
// units, batch write in word units, random write in bit units) from a device memory of its own.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TeldaRel;

namespace McPlc
{
    /// <summary> PLC stand-in: listens on 127.0.0.1 and serves one connection after another </summary>
    public class Plc
    {
        #region 字段

        /// <summary> A 16-bit word per device code and number, 0 until written </summary>
        private readonly ConcurrentDictionary<(byte, int), ushort> memory = new ConcurrentDictionary<(byte, int), ushort>();

        /// <summary> Device types whose numbers are hex, as InitLoadItems reads them </summary>
        private static readonly string[] hexTypes = { "X", "Y", "B", "W", "ZR" };

        private TcpListener listener;

        private readonly ConcurrentBag<TcpClient> clients = new ConcurrentBag<TcpClient>();

        #endregion

        #region 属性

        /// <summary> The port listened on; 0 before the first Start takes a free one </summary>
        public int Port { get; private set; }

        /// <summary> The word of a device named as in the device configuration, such as D100 or X1F </summary>
        public ushort this[string Name]
        {
            get { return memory.GetValueOrDefault(Parse(Name)); }
            set { memory[Parse(Name)] = value; }
        }

        #endregion

        #region 方法

        /// <summary> Seeds are NAME=VALUE, the value in hex: D100=5678 X1F=1 </summary>
        public Plc(int Port, IEnumerable<string> Seeds)
        {
            this.Port = Port;
            foreach (string seed in Seeds)
            {
                string[] parts = seed.Split('=');
                this[parts[0]] = Convert.ToUInt16(parts[1], 16);
            }
        }

        public static void Main(string[] args)
        {
            Plc plc = new Plc(int.Parse(args[0]), args.Skip(1));
            plc.Start();
            Console.WriteLine("PLC stand-in listening on 127.0.0.1:{0}", plc.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            TcpListener current = listener;
            Task.Run(() => Accept(current));
        }

        /// <summary> Stops listening and drops every connection; the memory stays </summary>
        public void Stop()
        {
            listener.Stop();
            while (clients.TryTake(out TcpClient client))
            {
                client.Close();
            }
        }

        private void Accept(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    clients.Add(client);
                    Task.Run(() => Serve(client));
                }
            }
            catch (Exception)
            {
                // Stop ended the listener.
            }
        }

        /// <summary> Answers the requests of one connection until it closes </summary>
        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                byte[] head = new byte[9];
                while (true)
                {
                    // Subheader, network, PC, I/O (2), station, then the request length, low first.
                    stream.ReadExactly(head, 0, head.Length);
                    byte[] body = new byte[head[7] | head[8] << 8];
                    stream.ReadExactly(body, 0, body.Length);

                    byte[] data = Answer(body, out int endCode);
                    byte[] reply = new byte[11 + data.Length];
                    reply[0] = 0xD0;
                    Array.Copy(head, 2, reply, 2, 5);
                    reply[7] = (byte)(data.Length + 2);
                    reply[8] = (byte)((data.Length + 2) >> 8);
                    reply[9] = (byte)endCode;
                    reply[10] = (byte)(endCode >> 8);
                    data.CopyTo(reply, 11);
                    stream.Write(reply, 0, reply.Length);
                }
            }
            catch (Exception)
            {
                // The peer closed the connection, or Stop did.
            }
            client.Close();
        }

        /// <summary> Serves one request: monitoring timer (2), command (2), subcommand (2), then the command's part </summary>
        private byte[] Answer(byte[] body, out int endCode)
        {
            int command = body[2] | body[3] << 8;
            int subcommand = body[4] | body[5] << 8;
            endCode = 0;
            if (command == 0x1402 && subcommand == 1)
            {
                // Random write in bit units: a count, then per point the number, code and 00/01.
                for (int point = 0; point < body[6]; point++)
                {
                    int at = 7 + point * 5;
                    Store(body[at + 3], body[at] | body[at + 1] << 8 | body[at + 2] << 16, body[at + 4], "X");
                }
                return new byte[0];
            }

            int start = body[6] | body[7] << 8 | body[8] << 16;
            byte code = body[9];
            int count = body[10] | body[11] << 8;
            if (command == 0x0401 && subcommand == 1)
            {
                // Two points a byte, the first in the high nibble.
                byte[] data = new byte[(count + 1) / 2];
                for (int i = 0; i < count; i++)
                {
                    if (memory.GetValueOrDefault((code, start + i)) != 0)
                    {
                        data[i / 2] |= (byte)(i % 2 == 0 ? 0x10 : 0x01);
                    }
                }
                return data;
            }
            if (command == 0x0401 && subcommand == 0)
            {
                byte[] data = new byte[count * 2];
                for (int i = 0; i < count; i++)
                {
                    ushort word = memory.GetValueOrDefault((code, start + i));
                    data[i * 2] = (byte)word;
                    data[i * 2 + 1] = (byte)(word >> 8);
                }
                return data;
            }
            if (command == 0x1401 && subcommand == 0)
            {
                for (int i = 0; i < count; i++)
                {
                    Store(code, start + i, (ushort)(body[12 + i * 2] | body[13 + i * 2] << 8), "X4");
                }
                return new byte[0];
            }

            // Command not served.
            endCode = 0xC059;
            return new byte[0];
        }

        private void Store(byte code, int number, ushort value, string format)
        {
            memory[(code, number)] = value;
            string type = ((QSoftElementEnum)code).ToString();
            Console.WriteLine("write {0}{1} = {2}", type, number.ToString(hexTypes.Contains(type) ? "X" : "D"), value.ToString(format));
        }

        /// <summary> The type is the longest QSoftElementEnum name that starts the name </summary>
        private static (byte, int) Parse(string Name)
        {
            string type = Enum.GetNames(typeof(QSoftElementEnum)).Where(Name.StartsWith).OrderByDescending(name => name.Length).First();
            int number = Convert.ToInt32(Name.Substring(type.Length), hexTypes.Contains(type) ? 16 : 10);
            return ((byte)Enum.Parse<QSoftElementEnum>(type), number);
        }

        #endregion
    }
}

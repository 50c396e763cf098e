// Stand-in for the menu server (TCP): answers MENU_LOGIN from the users file, sends 0xFF/0xFE
// heartbeats at an interval, and prints every packet it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using telnotia;

namespace StandInServers
{
    public sealed class MenuServer : IDisposable
    {
        readonly TcpListener listener;
        readonly string dataDir;
        readonly TextWriter log;
        readonly List<NetworkStream> clients = new List<NetworkStream>();
        readonly Timer heartbeat;

        /// <summary>Raised for each packet received: class, event, body.</summary>
        public event Action<byte, byte, byte[]> PacketReceived;
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public MenuServer(int port, string dataDir, float heartbeatSeconds, TextWriter log)
        {
            this.dataDir = dataDir;
            this.log = log;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(Accept);
            int ms = (int)(heartbeatSeconds * 1000);
            heartbeat = new Timer(_ => Send(0xFF, 0xFE, new byte[0]), null, ms, ms);
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                var stream = c.GetStream();
                lock (clients) clients.Add(stream);
                log.WriteLine("menu: client connected");
                _ = Task.Run(() => Serve(c, stream));
            }
        }

        void Serve(TcpClient c, NetworkStream stream)
        {
            try
            {
                while (true)
                {
                    NetHead head = NetHead.ReadPacket(stream, out byte[] body);
                    if (head == null) break;
                    log.WriteLine($"menu: received class {head.m_Class} event {head.m_Event}" + Describe(body));
                    PacketReceived?.Invoke(head.m_Class, head.m_Event, body);
                    if (head.m_Class == HeadClass.SOCK_MENU && head.m_Event == HeadEvent.MENU_LOGIN)
                    {
                        string id = "";
                        NetString.ReadString(new BinaryReader(new MemoryStream(body)), ref id);
                        ushort result = KnownIds().Contains(id) ? KW_ERROR.ERROR_SUCCESS : KW_ERROR.ERROR_DEFAULT;
                        Write(stream, HeadClass.SOCK_MENU, HeadEvent.MENU_LOGIN, BitConverter.GetBytes(result));
                        log.WriteLine($"menu: login '{id}' -> {result}");
                    }
                }
            }
            catch (Exception) { }
            lock (clients) clients.Remove(stream);
            c.Close();
            log.WriteLine("menu: client disconnected");
        }

        // A body that is one whole NetString is printed as its text.
        static string Describe(byte[] body)
        {
            if (body.Length < 2) return "";
            int len = BitConverter.ToUInt16(body, 0);
            if (2 + len * 2 != body.Length) return $" ({body.Length} bytes)";
            return " '" + Encoding.Unicode.GetString(body, 2, len * 2) + "'";
        }

        HashSet<string> KnownIds() => new HashSet<string>(File.ReadAllLines(Path.Combine(dataDir, "users.txt"))
            .Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split(' ')[0]));

        /// <summary>Sends one packet to every connected client.</summary>
        public void Send(byte cls, byte evt, byte[] body)
        {
            NetworkStream[] all;
            lock (clients) all = clients.ToArray();
            foreach (var s in all) Write(s, cls, evt, body);
        }

        static void Write(NetworkStream s, byte cls, byte evt, byte[] body)
        {
            byte[] packet = NetHead.Packet(cls, evt, body);
            try { lock (s) s.Write(packet, 0, packet.Length); }
            catch (Exception) { }
        }

        void DropClients()
        {
            lock (clients) { foreach (var s in clients) s.Close(); clients.Clear(); }
        }

        public void Dispose()
        {
            heartbeat.Dispose();
            listener.Stop();
            DropClients();
        }
    }
}

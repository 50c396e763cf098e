/*
 * Runs a UXServerControl client against an in-process MenuServer on a loopback port and checks
 * connecting, login resends, heartbeats, the send methods, routing by class and drops. Every
 * packet the server receives is queued in received as class byte, event byte and body, and tests
 * read the queue after stepping frames with Host.RunUntil. StartClient builds a one-object scene
 * after Support.NewRun. StartServer may run before or after it, and port 0 lets the server choose
 * a port, read back from server.Port. Dispose ends the client run before disposing the server.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ModularClient.Example;
using StandInServers;
using telnotia;
using UnityEngine;
using Xunit;

namespace ModularClient.Tests
{
    // B1-B6: TCPAPI and UXServerControl against the stand-in menu server.
    public class MenuLinkTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own copy of the data files; the resend test appends to its users.txt.
        /// </summary>
        readonly string home = Support.DataCopy();
        /// <summary>
        /// A concurrent queue, so the server's event can enqueue and the test can read without a
        /// lock.
        /// </summary>
        readonly ConcurrentQueue<(byte cls, byte evt, byte[] body)> received = new ConcurrentQueue<(byte, byte, byte[])>();
        MenuServer server;
        UXServerControl control;

        string Data => Path.Combine(home, "data");

        MenuServer StartServer(int port)
        {
            server = new MenuServer(port, Data, 3600, TextWriter.Null);
            server.PacketReceived += (c, e, b) => received.Enqueue((c, e, b));
            return server;
        }

        void StartClient(int port)
        {
            Support.NewRun();
            Support.Scene("Link", () =>
            {
                control = new GameObject("UXServerControl").AddComponent<UXServerControl>();
                control.serverIP = "127.0.0.1";
                control.serverPort = port;
                // A 0.3 s check interval keeps reconnects and login resends inside the tests'
                // limits of a few seconds.
                control.checkElapsedSecond = 0.3f;
            });
        }

        public void Dispose()
        {
            Support.NewRun();
            server?.Dispose();
        }

        static string Text(byte[] body)
        {
            string s = "";
            // Text bodies are in NetString form; this reads one string from the start of the body.
            NetString.ReadString(new BinaryReader(new MemoryStream(body)), ref s);
            return s;
        }

        bool Got(byte cls, byte evt) => received.Any(p => p.cls == cls && p.evt == evt);

        [Fact]
        public void Connects_at_launch_and_reconnects_while_the_server_is_down_then_up()
        {
            int port = Support.FreePort();
            StartClient(port);
            // With no server for the first second connectSuccess stays false. Once a server
            // listens on that port the client must connect within 5 s.
            Assert.False(Host.RunUntil(() => TCPAPI.Instance.connectSuccess, 1));

            StartServer(port);
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.connectSuccess, 5));
        }

        [Fact]
        public void A_refused_login_is_resent_every_interval_until_it_is_accepted()
        {
            StartServer(0);
            StartClient(server.Port);
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.connectSuccess));

            TCPAPI.Instance.Send_MENU_LOGIN("newcomer");
            // The server refuses an unknown user. While needToRetryLogin is set the client resends
            // the same name, so at least three logins arrive within 5 s.
            Assert.True(Host.RunUntil(() => received.Count(p => p.evt == HeadEvent.MENU_LOGIN) >= 3, 5));
            Assert.True(TCPAPI.Instance.needToRetryLogin);
            Assert.All(received.Where(p => p.evt == HeadEvent.MENU_LOGIN), p => Assert.Equal("newcomer", Text(p.body)));

            // Adding the user to users.txt makes a later resend succeed. After 0.2 s to settle, a
            // further 1 s must bring no new login packets.
            File.AppendAllText(Path.Combine(Data, "users.txt"), "newcomer pw\n");
            Assert.True(Host.RunUntil(() => !TCPAPI.Instance.needToRetryLogin, 5));
            Host.Run(0.2f);
            int count = received.Count(p => p.evt == HeadEvent.MENU_LOGIN);
            Host.Run(1f);
            Assert.Equal(count, received.Count(p => p.evt == HeadEvent.MENU_LOGIN));
        }

        [Fact]
        public void The_heartbeat_is_answered_with_FF_FD_and_a_tick_and_marks_the_link_alive()
        {
            StartServer(0);
            StartClient(server.Port);
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.connectSuccess));

            // The server sends 0xFF 0xFE. The client must answer 0xFF 0xFD and then a MENU_TICK,
            // and received must hold exactly those two in that order.
            server.Send(0xFF, 0xFE, new byte[0]);
            Assert.True(Host.RunUntil(() => Got(HeadClass.SOCK_MENU, HeadEvent.MENU_TICK)));
            var order = received.Select(p => (p.cls, p.evt)).ToList();
            Assert.Equal(new[] { ((byte)0xFF, (byte)0xFD), (HeadClass.SOCK_MENU, HeadEvent.MENU_TICK) }, order);
            Assert.True(TCPAPI.Instance.IsConnected());
        }

        [Fact]
        public void Each_send_method_delivers_its_event_and_body()
        {
            StartServer(0);
            StartClient(server.Port);
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.connectSuccess));

            var api = TCPAPI.Instance;
            api.Send_MENU_LOGIN("trainee");
            api.Send_MENU_UPDATE("Request Contents List");
            api.Send_MENU_SELECT_DATA("Pump");
            api.Send_MENU_MOVE_MAINSCENE();
            api.Send_MENU_MOVE_MENUSCENE();
            api.Send_MENU_TICK();
            Assert.True(Host.RunUntil(() => received.Count >= 6));

            var got = received.ToArray();
            Assert.All(got, p => Assert.Equal(HeadClass.SOCK_MENU, p.cls));
            // Event bytes in send order: login 5, update 9, select 6, move main 7, move menu 8,
            // tick 4. Only the first three carry a string body.
            Assert.Equal(new byte[] { 5, 9, 6, 7, 8, 4 }, got.Select(p => p.evt));
            Assert.Equal(new[] { "trainee", "Request Contents List", "Pump" }, got.Take(3).Select(p => Text(p.body)));
            Assert.All(got.Skip(3), p => Assert.Empty(p.body));
        }

        [Fact]
        public void Packets_of_another_class_are_only_logged_and_menu_events_are_routed()
        {
            StartServer(0);
            StartClient(server.Port);
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.connectSuccess));

            using var log = new Support.Capture();
            // Class 12 is not the menu class, so the packet is only logged and needToRetryLogin
            // stays false. The same body under SOCK_MENU sets it.
            server.Send(12, HeadEvent.MENU_LOGIN, BitConverter.GetBytes((ushort)1));
            Host.Run(0.3f);
            Assert.Contains("class 12  event  5", log.Text);
            Assert.False(TCPAPI.Instance.needToRetryLogin);

            server.Send(HeadClass.SOCK_MENU, HeadEvent.MENU_LOGIN, BitConverter.GetBytes((ushort)1));
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.needToRetryLogin));
        }

        public class Receiver : MonoBehaviour
        {
            public string got;
            /// <summary>
            /// Invoked by name through SendMessage, with a reader over the answer's body.
            /// </summary>
            void OnSelectAnswer(BinaryReader br) { string s = ""; NetString.ReadString(br, ref s); got = s; }
        }

        [Fact]
        public void A_registered_receiver_gets_the_answer_by_SendMessage()
        {
            StartServer(0);
            StartClient(server.Port);
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.connectSuccess));
            var receiver = new GameObject("Receiver").AddComponent<Receiver>();

            StreamBinData.WriteStart();
            // SendData gets the receiving object and a method name, and the server's later
            // SELECT_DATA packet is delivered to that method.
            MKWNetwork.Instance.SendData(HeadClass.SOCK_MENU, HeadEvent.MENU_SELECT_DATA, receiver.gameObject, "OnSelectAnswer");
            var body = new MemoryStream();
            NetString.WriteString(new BinaryWriter(body), "Pump selected");
            server.Send(HeadClass.SOCK_MENU, HeadEvent.MENU_SELECT_DATA, body.ToArray());

            Assert.True(Host.RunUntil(() => receiver.got != null));
            Assert.Equal("Pump selected", receiver.got);
        }

        [Fact]
        public void IsConnected_holds_after_the_link_and_fails_after_a_drop()
        {
            StartServer(0);
            StartClient(server.Port);
            Assert.True(Host.RunUntil(() => TCPAPI.Instance.connectSuccess));
            // After InitConnectTest the link reports connected. Once server.Dispose closes it,
            // IsConnected must turn false within 5 s.
            TCPAPI.Instance.InitConnectTest();
            Assert.True(TCPAPI.Instance.IsConnected());
            Assert.NotNull(TCPAPI.Instance.GetIP("localhost"));

            server.Dispose();
            Assert.True(Host.RunUntil(() => !TCPAPI.Instance.IsConnected(), 5));
        }
    }
}

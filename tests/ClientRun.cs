/*
 * Starts the program the way the example does, for one test. It copies the data into a fresh
 * folder and starts a menu server and an HTTP server, each given port 0 so a free port is picked.
 * It then points HostSettings at those ports and at the copy's home and data folders, and starts
 * the host. Every packet the menu server receives is decoded and queued so tests can ask whether
 * an event arrived. Dispose resets the engine through Support.NewRun before stopping both servers.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using ModularClient.Example;
using StandInServers;
using telnotia;
using UnityEngine;

namespace ModularClient.Tests
{
    // The program as the example starts it: stand-in servers on free ports, a private home and data folder.
    public sealed class ClientRun : IDisposable
    {
        public readonly HostSettings Settings;
        public readonly MenuServer Menu;
        public readonly HttpServer Http;
        public readonly StringWriter HttpLog = new StringWriter();
        /// <summary>
        /// Got only reads this queue and never drains it, so an event stays found for the rest of
        /// the run.
        /// </summary>
        public readonly ConcurrentQueue<(byte cls, byte evt, string text)> Received = new ConcurrentQueue<(byte, byte, string)>();

        public ClientRun(bool offline = false)
        {
            string dir = Support.DataCopy();
            Menu = new MenuServer(0, Path.Combine(dir, "data"), 3600, TextWriter.Null);
            Http = new HttpServer(0, Path.Combine(dir, "data"), TextWriter.Synchronized(HttpLog));
            Menu.PacketReceived += (c, e, body) =>
            {
                string s = "";
                // Bodies shorter than two bytes are queued with empty text. Longer ones have a
                // single NetString string read from their start.
                if (body.Length >= 2) NetString.ReadString(new BinaryReader(new MemoryStream(body)), ref s);
                Received.Enqueue((c, e, s));
            };
            // Offline is passed through from the constructor; the ports and the root come from the
            // servers just started.
            Settings = new HostSettings { MenuPort = Menu.Port, HttpPort = Http.Port, TrustedRoot = Http.Authority, Offline = offline, Home = Path.Combine(dir, "home"), DataDir = Path.Combine(dir, "data") };
            Start();
        }

        /// <summary>Starts (or restarts) the program at its login scene and runs its first frames.</summary>
        public void Start()
        {
            Support.NewRun();
            Host.Start(Settings);
            Host.Run(0.1f);
        }

        /// <summary>
        /// A null text matches any text, so Got(evt) only asks whether that event arrived at all.
        /// </summary>
        public bool Got(byte evt, string text = null) => Received.Any(p => p.evt == evt && (text == null || p.text == text));

        /// <summary>
        /// A missing object throws with its name instead of returning null, so a wrong name fails
        /// where it is used.
        /// </summary>
        public static GameObject Find(string name) => Commands.Find(name) ?? throw new InvalidOperationException("no object " + name);

        /// <summary>
        /// The click is followed by 0.05 s of running so that its effects are visible to the next
        /// assert.
        /// </summary>
        public static void Click(string name) { Commands.Click(Find(name)); Host.Run(0.05f); }

        public static AudioSource Audio => SoundManager.Instance.GetComponent<AudioSource>();
        public static string[] Effects => Audio.oneShots.Select(o => o.clip.name).ToArray();

        public void Dispose()
        {
            Support.NewRun();
            Menu.Dispose();
            Http.Dispose();
        }
    }
}

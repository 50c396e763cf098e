// The start: dotnet run --project example -- [--offline] [--home DIR] [--vr-model NAME] [--fps] [--free-camera] [--no-log] [--menu-port N] [--http-port N]
// Starts the stand-in servers on 127.0.0.1, then the client at its login scene, and reads the
// user's commands from standard input while frames run.
using System;
using System.Collections.Concurrent;
using System.Threading;
using StandInServers;
using UnityEngine;

namespace ModularClient.Example
{
    public static class Program
    {
        /// <summary>
        /// Arguments are read, the servers are started, and the frame loop then runs while commands
        /// are read from standard input.
        /// </summary>
        public static int Main(string[] args)
        {
            var settings = new HostSettings();
            int menuPort = 0, httpPort = 0;
            // Unknown arguments are ignored. Options that take a value consume the next argument
            // through ++i. A missing value throws IndexOutOfRangeException, and a non-numeric port
            // makes int.Parse throw.
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--offline": settings.Offline = true; break;
                    case "--home": settings.Home = args[++i]; break;
                    case "--vr-model": settings.VrModel = args[++i]; break;
                    case "--fps": settings.ShowFramerate = true; break;
                    case "--free-camera": settings.FreeCamera = true; break;
                    case "--no-log": settings.UseLog = false; break;
                    case "--menu-port": menuPort = int.Parse(args[++i]); break;
                    case "--http-port": httpPort = int.Parse(args[++i]); break;
                }
            }

            // Both servers are disposed when Main returns. The ports they actually use are read
            // back below and stored in the settings before Host.Start.
            using var menu = new MenuServer(menuPort, settings.DataDir, 30, new Prefixed(Console.Out, "[server] "));
            using var http = new HttpServer(httpPort, settings.DataDir, new Prefixed(Console.Out, "[server] "));
            settings.MenuPort = menu.Port;
            settings.HttpPort = http.Port;
            settings.TrustedRoot = http.Authority;
            Console.WriteLine($"stand-in servers: menu 127.0.0.1:{menu.Port}, HTTP 127.0.0.1:{http.Port}; home {settings.Home}");
            Console.WriteLine(Commands.Help);

            var lines = new BlockingCollection<string>();
            // The reader thread is a background thread, so it never keeps the process alive. At
            // end of input it calls CompleteAdding so the loop can stop.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Host.Start(settings);
            // One 0.2-second step runs before the loop.
            Host.Run(0.2f);
            // Each pass either runs one queued command or advances one frame. The loop stops when
            // the engine asks to quit, when Execute returns false, or when input has ended and the
            // queue is empty.
            while (!Engine.QuitRequested)
            {
                if (lines.TryTake(out string line))
                {
                    Console.WriteLine("> " + line);
                    if (!Commands.Execute(line, Console.Out)) break;
                }
                else if (lines.IsCompleted) break;
                else Host.Run(Host.FrameSeconds);
            }
            Console.WriteLine(Engine.QuitRequested ? "application quit" : "bye");
            Engine.Reset();
            return 0;
        }

        /// <summary>
        /// A writer that prefixes each line passed to WriteLine(string), so the server output is
        /// marked with "[server] ".
        /// </summary>
        class Prefixed : System.IO.TextWriter
        {
            readonly System.IO.TextWriter inner; readonly string prefix;
            public Prefixed(System.IO.TextWriter inner, string prefix) { this.inner = inner; this.prefix = prefix; }
            public override System.Text.Encoding Encoding => inner.Encoding;
            public override void WriteLine(string value) => inner.WriteLine(prefix + value);
        }
    }
}

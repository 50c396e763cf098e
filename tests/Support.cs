using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using telnotia;
using UnityEngine;

namespace ModularClient.Tests
{
    // Shared set-up: a fresh engine, a private copy of the stand-in servers' data, console capture.
    public static class Support
    {
        public static string DataCopy()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mc-tests", Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(AppContext.BaseDirectory, "data"), Path.Combine(dir, "data"));
            return dir;
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
            foreach (var d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
        }

        /// <summary>A new engine, and the project's static callbacks forget earlier runs' subscribers, as in a new process.</summary>
        public static void NewRun()
        {
            Engine.Reset();
            foreach (var type in typeof(TCPAPI).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsLiteral && !f.IsInitOnly) f.SetValue(null, null);
            ProductList.ProductInfos.Clear();
            ProductList.UseStreamingAssets = false;
            ProductElement.selectedElement = null;
            AccountRecord.userId = AccountRecord.password = string.Empty;
            AccountRecord.rememberAccountCheck = AccountRecord.useVRDeviceCheck = false;
        }

        /// <summary>A loopback port nothing listens on.</summary>
        public static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Loads a scene made by the given builder, as the engine loads a scene.</summary>
        public static void Scene(string name, Action build)
        {
            Engine.RegisterScene(name, build);
            Engine.LoadSceneNow(name);
        }

        public sealed class Capture : IDisposable
        {
            readonly StringWriter writer = new StringWriter();
            readonly TextWriter old = Console.Out;
            public Capture() { Console.SetOut(TextWriter.Synchronized(writer)); }
            public string Text => writer.ToString();
            public void Dispose() => Console.SetOut(old);
        }
    }
}

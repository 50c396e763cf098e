// Stand-in servers for the client: the menu server (TCP) and the HTTP API with its file server,
// one console program listening on 127.0.0.1, answering from the data files under data/.
//   dotnet run --project stubs/Servers -- [--menu-port 7000] [--http-port 7080] [--data DIR] [--heartbeat SECONDS]
using System;
using System.IO;
using System.Threading;

namespace StandInServers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int menuPort = 7000, httpPort = 7080;
            float heartbeat = 30;
            string data = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--menu-port": menuPort = int.Parse(args[i + 1]); break;
                    case "--http-port": httpPort = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    case "--heartbeat": heartbeat = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); break;
                }
            }
            using var menu = new MenuServer(menuPort, data, heartbeat, Console.Out);
            using var http = new HttpServer(httpPort, data, Console.Out);
            Console.WriteLine($"menu server on 127.0.0.1:{menu.Port}, HTTP API on 127.0.0.1:{http.Port}, data {data}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

// Stand-in for the game's server process: `dotnet run -- [port]` (default 5080; 0 picks a free port) serves the HTTP API
// and the assets on 127.0.0.1 until it is stopped (Ctrl+C or a kill).
using System;
using System.Threading;

namespace Backend
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: Backend [port]");
                return 2;
            }
            var server = new BackendServer { Log = line => Console.WriteLine(line) };
            server.Start(port);
            Console.WriteLine($"Backend stand-in: API {server.ApiUrl}  assets {server.AssetsUrl}");
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}

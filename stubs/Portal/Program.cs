// Stand-in for the game's web portal, started on its own: `--port N` (default 8090) and `--data FILE`
// (default portal-data.json in the working directory; a new one starts from portal-seed.json). Runs until Ctrl+C.
using System;
using System.IO;
using System.Threading;

namespace Portal
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8090;
            string dataFile = "portal-data.json";
            for (int i = 0; i + 1 < args.Length; i += 2) {
                switch (args[i]) {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": dataFile = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i] + "; options: --port N --data FILE");
                        return 2;
                }
            }
            var server = new PortalServer(dataFile) { Log = Console.Out };
            server.Start(port);
            Console.WriteLine("Portal stand-in at {0} (data: {1}, version file: {2})", server.Url,
                              Path.GetFullPath(dataFile), server.VersionFile);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}

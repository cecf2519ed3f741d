// Stand-in for the game's battle server (a plain stand-in; not the real server).
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// GameServer PORT: serves the game's clients on the loopback port and sends every line typed
    /// on standard input ("code sub-code {json}") to them.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Serves until stopped; returns 2 on a wrong command line.
        /// </summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("GameServer PORT\nstdin: code sub-code {json}   e.g. 3 2 {\"LivingId\":1,\"Speed\":100,\"OffX\":0,\"WalkFlag\":1}");
                return 2;
            }
            FightServer server = new FightServer(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "Tables"));
            Console.WriteLine("GameServer listening on 127.0.0.1:" + server.Start(port));
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    server.SendLine(line);
                }
            }
            // Without standard input it keeps serving until stopped.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

// Stand-in for the game's match server (not part of this project): reads the options and the card data, then serves until killed.
using System;
using System.IO;
using System.Threading;
using Netrunner.Engine;

namespace Netrunner.Server
{
    public static class Program
    {
        private const string Usage =
            "Options: --port N (42424)  --http-port N (5000)  --server-version X.Y (the client's)  --client-version X.Y (the client's)";

        public static int Main(string[] args)
        {
            var port = 42424;
            var httpPort = 5000;
            var serverVersion = NetrunnerGlobals.ServerVersion;
            var clientVersion = NetrunnerGlobals.ClientVersion;
            if (args.Length % 2 != 0)
            {
                Console.WriteLine(Usage);
                return 1;
            }
            for (var i = 0; i < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                    case "--http-port":
                        httpPort = int.Parse(args[i + 1]);
                        break;
                    case "--server-version":
                        serverVersion = Version.Parse(args[i + 1]);
                        break;
                    case "--client-version":
                        clientVersion = Version.Parse(args[i + 1]);
                        break;
                    default:
                        Console.WriteLine(Usage);
                        return 1;
                }
            }

            var cardDatabase = new CardDatabase(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cards.json")));
            var server = new GameServer(cardDatabase, port, httpPort, serverVersion, clientVersion);
            server.Start();
            Console.WriteLine($"Game server {serverVersion} on port {server.Port}; version check on http port {server.HttpPort} (client {clientVersion})");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}

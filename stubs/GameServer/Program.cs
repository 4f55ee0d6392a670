// Stand-in for the game's match server (not part of this project): reads the options and the card data, then serves matches and the version check until killed.
using System;
using System.IO;
using System.Net;
using System.Text;
using Netrunner.Engine;
using Newtonsoft.Json;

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
            var server = new GameServer(cardDatabase, port, serverVersion);
            server.Start();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{httpPort}/");
            listener.Start();
            Console.WriteLine($"Game server {serverVersion} on port {server.Port}; version check on http port {httpPort} (client {clientVersion})");

            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new VersionInfo() { serverVersion = serverVersion, clientVersion = clientVersion }));
            while (true)
            {
                var context = listener.GetContext();
                var path = context.Request.Url.AbsolutePath;
                var isVersionCheck = path.StartsWith("/version/");
                Console.WriteLine($"GET {path}" + (isVersionCheck ? $": server {serverVersion}, client {clientVersion}" : " -> 404"));
                context.Response.StatusCode = isVersionCheck ? 200 : 404;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(isVersionCheck ? body : new byte[0]);
                context.Response.Close();
            }
        }
    }
}

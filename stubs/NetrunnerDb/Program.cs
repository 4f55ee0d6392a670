// Stand-in for NetrunnerDB's public decklist API (no such server here): answers GET /api/2.0/public/decklist/{id} from the decklist files it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace NetrunnerDb
{
    public static class Program
    {
        private const string DecklistPath = "/api/2.0/public/decklist/";

        private static readonly Dictionary<string, string> sDecklists = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static int Main(string[] args)
        {
            var port = 5050;
            if (args.Length == 2 && args[0] == "--port" && int.TryParse(args[1], out var value))
            {
                port = value;
            }
            else if (args.Length > 0)
            {
                Console.WriteLine("Options: --port N (default 5050)");
                return 2;
            }

            var folder = FindDecklistFolder();
            if (folder == null)
            {
                Console.WriteLine("No decklists folder found");
                return 1;
            }

            foreach (var file in Directory.GetFiles(folder, "*.json"))
            {
                sDecklists[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file).Trim();
            }
            Console.WriteLine($"Holding {sDecklists.Count} decklists from {folder}: {string.Join(", ", sDecklists.Keys)}");

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"Listening on http://127.0.0.1:{port}{DecklistPath}{{id}}");

            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + ex.Message);
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            var status = 404;
            string body = "";

            if (context.Request.HttpMethod == "GET" && path.StartsWith(DecklistPath) && path.Length > DecklistPath.Length)
            {
                var id = path.Substring(DecklistPath.Length).TrimEnd('/');
                status = 200;
                // The body holds the decklist in data alone, whereas NetrunnerDB's responses also
                // carry success, total and version_number beside it.
                body = sDecklists.TryGetValue(id, out var decklist) ? "{\"data\":[" + decklist + "]}" : "{\"data\":[]}";
                Console.WriteLine($"GET {path} -> {(decklist != null ? "decklist " + id : "no such decklist")}");
            }
            else
            {
                Console.WriteLine($"{context.Request.HttpMethod} {path} -> 404");
            }

            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string FindDecklistFolder()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null)
            {
                var candidate = Path.Combine(dir.FullName, "decklists");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
                dir = dir.Parent;
            }
            return null;
        }
    }
}

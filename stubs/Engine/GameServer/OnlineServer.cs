// Stand-in for the game's online server (the leaderboards): a small HTTP server on this machine that keeps the records uploaded to it and answers the boards and a record's details from them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    public static class OnlineServer
    {
        /// <summary>The setting that points the game at its server (an http URL ending in '/').</summary>
        public const string UrlVariable = "HOTFIX_SERVER_URL";

        /// <summary>Rows a board answers with, at most.</summary>
        public const int BoardSize = 100;

        /// <summary>A record as uploaded: the name it stands under on the boards, its score on each board, and its details.</summary>
        public class Record
        {
            public string Name { get; set; }
            public Dictionary<string, string> Scores { get; set; } = new Dictionary<string, string>();
            public string Detail { get; set; }
        }

        static readonly object s_Lock = new object();
        static HttpListener s_Listener;
        static string s_File;
        static Dictionary<string, Record> s_Records = new Dictionary<string, Record>();

        /// <summary>
        /// Serves at the URL of the setting, keeping its records in folder. With no setting, a free port of this
        /// machine is taken and the setting made to point at it; a setting that points at another machine is left to it.
        /// </summary>
        public static void Serve(string folder)
        {
            string url = Environment.GetEnvironmentVariable(UrlVariable);
            if (string.IsNullOrEmpty(url))
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                url = $"http://localhost:{port}/";
                Environment.SetEnvironmentVariable(UrlVariable, url);
            }
            var uri = new Uri(url);
            if (!uri.IsLoopback)
                return;
            lock (s_Lock)
            {
                s_File = Path.Combine(folder, "ServerRecords.json");
                s_Records = File.Exists(s_File)
                    ? JsonSerializer.Deserialize<List<Record>>(File.ReadAllText(s_File)).ToDictionary(r => r.Name)
                    : new Dictionary<string, Record>();
            }
            if (s_Listener != null)
                return;
            s_Listener = new HttpListener();
            s_Listener.Prefixes.Add(url);
            s_Listener.Start();
            s_Listener.BeginGetContext(OnContext, null);
        }

        static void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = s_Listener.EndGetContext(result);
            }
            catch (Exception)
            {
                return;
            }
            s_Listener.BeginGetContext(OnContext, null);
            int status = 200;
            string body = string.Empty;
            try
            {
                lock (s_Lock)
                    (status, body) = Answer(context.Request);
            }
            catch (Exception e)
            {
                (status, body) = (400, e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        // upload (POST a Record), rank?type=T (the names and scores of board T, best first), detail?name=N (a record's details).
        static (int, string) Answer(HttpListenerRequest request)
        {
            switch (request.Url.AbsolutePath.Trim('/'))
            {
                case "upload":
                    string text;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                        text = reader.ReadToEnd();
                    var record = JsonSerializer.Deserialize<Record>(text);
                    if (string.IsNullOrEmpty(record?.Name))
                        return (400, "a record needs a name");
                    s_Records[record.Name] = record;
                    Directory.CreateDirectory(Path.GetDirectoryName(s_File));
                    File.WriteAllText(s_File, JsonSerializer.Serialize(s_Records.Values.ToList()));
                    return (200, "{}");
                case "rank":
                    string type = request.QueryString["type"];
                    var rows = s_Records.Values.Where(r => r.Scores.ContainsKey(type))
                        .OrderByDescending(r => decimal.Parse(r.Scores[type], CultureInfo.InvariantCulture)).Take(BoardSize).ToList();
                    return (200, JsonSerializer.Serialize(new { Name = rows.Select(r => r.Name), Score = rows.Select(r => r.Scores[type]) }));
                case "detail":
                    return s_Records.TryGetValue(request.QueryString["name"] ?? string.Empty, out var found) ? (200, found.Detail) : (404, string.Empty);
                default:
                    return (404, string.Empty);
            }
        }
    }
}

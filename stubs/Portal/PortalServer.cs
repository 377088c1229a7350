// Stand-in for the game's web portal: an HTTP server on 127.0.0.1 that answers what the game's WebAccess asks
// (GameCmd.aspx commands, WebPlayer.aspx, the version file), computed from the requests and kept in a data file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Portal
{
    public class PortalServer
    {
        /// The numbers of the game's security levels the web session answers (PlayerManager.SecurityLevel).
        public const int Unregistered = 0;
        public const int RegisteredUser = 1;

        private static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        private readonly object sync = new object();
        private readonly PortalData data;
        private readonly Dictionary<string, int> testLevels = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private HttpListener listener;
        private Thread thread;

        /// The data file: read at the start (from the seed in the portal's folder if it doesn't exist), written after each change.
        public string DataFile { get; private set; }

        /// The version file served for any path ending in current.txt; by default current.txt in the portal's folder.
        public string VersionFile { get; set; }

        /// Each request and its answer, when set.
        public TextWriter Log { get; set; }

        public int Port { get; private set; }

        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

        public PortalServer(string dataFile)
        {
            DataFile = dataFile;
            VersionFile = Path.Combine(AppContext.BaseDirectory, "current.txt");
            data = PortalData.Load(dataFile, Path.Combine(AppContext.BaseDirectory, "portal-seed.json"));
        }

        /// Seconds between the game's pings, answered by the web session.
        public int PingSeconds {
            get { lock (sync) return data.PingSeconds; }
            set { lock (sync) { data.PingSeconds = value; data.Save(DataFile); } }
        }

        /// For tests only: the level the web session answers for this name from now on (kept in memory, never in the data file).
        public void SetSecurityLevel(string playerName, int level)
        {
            lock (sync) testLevels[playerName] = level;
        }

        /// A copy of what the portal has recorded.
        public PortalData Snapshot()
        {
            lock (sync) {
                data.Save(DataFile);
                return PortalData.Load(DataFile, null);
            }
        }

        /// Listens on 127.0.0.1 at the port (0: a free one).
        public void Start(int port)
        {
            if (port == 0) {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "Portal" };
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
            thread.Join();
        }

        private void Serve()
        {
            while (true) {
                HttpListenerContext context;
                try {
                    context = listener.GetContext();
                } catch (Exception) {
                    return;
                }
                HttpListenerRequest request = context.Request;
                string body = string.Empty;
                if (request.HasEntityBody) {
                    using (var reader = new StreamReader(request.InputStream, Encoding.ASCII)) body = reader.ReadToEnd();
                }
                int status = 200;
                string answer;
                lock (sync) answer = Answer(request.Url.AbsolutePath, request.QueryString, body, ref status);
                if (Log != null) {
                    string first = answer.Split('\n')[0];
                    Log.WriteLine("{0} {1} -> {2} {3}", request.HttpMethod, request.Url.PathAndQuery, status,
                                  first.Length > 80 ? first.Substring(0, 80) + "..." : first);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                try {
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                } catch (Exception) {
                    // the game gave up waiting
                }
            }
        }

        private string Answer(string path, NameValueCollection query, string body, ref int status)
        {
            if (path.EndsWith("current.txt", StringComparison.OrdinalIgnoreCase) && File.Exists(VersionFile)) {
                return File.ReadAllText(VersionFile);
            }
            if (path.EndsWith("WebPlayer.aspx", StringComparison.OrdinalIgnoreCase)) {
                return WebSession(query);
            }
            if (path.EndsWith("GameCmd.aspx", StringComparison.OrdinalIgnoreCase)) {
                string answer = Command(query["cmd"] ?? string.Empty, query, Fields(body));
                data.Save(DataFile);
                return answer;
            }
            status = 404;
            return "<html><body>404 Not Found</body></html>";
        }

        /// The posted lines key=value after the notice line.
        private static Dictionary<string, string> Fields(string body)
        {
            var fields = new Dictionary<string, string>();
            string[] lines = body.Replace("\r", string.Empty).Split('\n');
            for (int i = 1; i < lines.Length; i++) {
                int eq = lines[i].IndexOf('=');
                if (eq > 0) fields[lines[i].Substring(0, eq)] = lines[i].Substring(eq + 1);
            }
            return fields;
        }

        private static int Int(string s, int otherwise)
        {
            int i;
            return int.TryParse(s, NumberStyles.Integer, inv, out i) ? i : otherwise;
        }

        private static float Float(string s)
        {
            float f;
            return float.TryParse(s, NumberStyles.Float, inv, out f) ? f : float.NaN;
        }

        private static int Post(List<PostRecord> list, Dictionary<string, string> fields)
        {
            var record = new PostRecord { Id = list.Count + 1, Fields = fields };
            list.Add(record);
            return record.Id;
        }

        private static bool Has(List<PostRecord> list, string id)
        {
            int i = Int(id, 0);
            return i > 0 && i <= list.Count;
        }

        private string Command(string cmd, NameValueCollection query, Dictionary<string, string> fields)
        {
            string value;
            switch (cmd) {
                case "registerClient":
                    return Post(data.Clients, fields).ToString(inv);
                case "registerGameSession":
                    if (!fields.TryGetValue("clientID", out value) || !Has(data.Clients, value)) return "ERROR: unknown client";
                    return Post(data.GameSessions, fields).ToString(inv);
                case "registerPlaySession":
                    if (!fields.TryGetValue("clientGameSession_id", out value) || !Has(data.GameSessions, value)) return "ERROR: unknown game session";
                    return Post(data.PlaySessions, fields).ToString(inv);
                case "registerPlaySessionStatus":
                    Post(data.PlaySessionStatus, fields);
                    return fields.TryGetValue("clientPlaySession_id", out value) ? value : "0";
                case "registerPlaySessionPerformance":
                    if (!fields.TryGetValue("clientGameSession_id", out value) || !Has(data.GameSessions, value)) return "ERROR: unknown game session";
                    return Post(data.Performance, fields).ToString(inv);
                case "ping":
                    return Ping(Int(query["id"], -1), Int(query["pid"], -1));
                case "update":
                    return Update(query);
                case "hi":
                    return HiScore(query);
            }
            return "ERROR: unknown command " + cmd;
        }

        /// "logging id;ping seconds;security level;encoded id;name". The id is encoded so that the game's
        /// ((encoded - 10) + authID01) / authID02 gives it back.
        private string WebSession(NameValueCollection query)
        {
            int id = Int(query["id"], int.MinValue);
            int auth01 = Int(query["authID01"], int.MinValue);
            int auth02 = Int(query["authID02"], 0);
            string name = query["n"] ?? string.Empty;
            if (id == int.MinValue || auth01 == int.MinValue || auth02 == 0) return "ERROR";

            PlayerRecord listed = data.Players.Find(p => p.Registered && Same(p.Name, name));
            PlayerRecord known = listed ?? data.Players.Find(p => p.Id == id);
            int playerId = known != null ? known.Id : id;
            int level;
            if (!testLevels.TryGetValue(name, out level)) {
                level = listed != null ? RegisteredUser : Unregistered;
            }
            var logging = new LoggingRecord {
                Id = data.Loggings.Count + 1, PlayerId = playerId, SentId = id, AuthID01 = auth01, AuthID02 = auth02, Name = name,
                Platform = query["rp"], Version = query["v"]
            };
            data.Loggings.Add(logging);
            data.Save(DataFile);
            int encoded = playerId * auth02 - auth01 + 10;
            return string.Format(inv, "{0};{1};{2};{3};{4}", logging.Id, data.PingSeconds, level, encoded,
                                 known != null ? known.Name : name);
        }

        /// A first line, then one line "render type;name;description;title;points;progress;required" for each award
        /// the player has newly earned, each ended by a line break.
        private string Ping(int loggingId, int pid)
        {
            LoggingRecord logging = data.Loggings.Find(l => l.Id == loggingId);
            int player = pid;
            if (logging != null) {
                logging.Pings++;
                player = logging.PlayerId;
            }
            var answer = new StringBuilder("OK\n");
            if (player < 0) return answer.ToString();
            foreach (AwardRecord award in data.Awards) {
                if (data.Granted.Exists(g => g.PlayerId == player && g.Award == award.Name)) continue;
                int count = Count(player, award.Counts);
                if (count < award.Required) continue;
                data.Granted.Add(new GrantRecord { PlayerId = player, Award = award.Name });
                answer.AppendFormat(inv, "0;{0};{1};{2};{3};{4};{5}\n", award.Name, award.Description, award.Title ?? string.Empty,
                                    award.Points, count, award.Required);
            }
            return answer.ToString();
        }

        private int Count(int player, string what)
        {
            string id = player.ToString(inv);
            switch (what) {
                case "webSessions":
                    return data.Loggings.Count(l => l.PlayerId == player);
                case "playSessions":
                    return data.PlaySessions.Count(p => Field(p, "player_id") == id);
                case "wins":
                    return data.PlaySessionStatus.Count(p => Field(p, "player_id") == id && Field(p, "status") == "1");
                case "hiScores":
                    return data.HiScores.Count(h => h.PlayerId == player);
            }
            return 0;
        }

        private static string Field(PostRecord record, string key)
        {
            string value;
            return record.Fields.TryGetValue(key, out value) ? value : null;
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// "name;r;g;b;status": status 1 when stored (or cancelled, mode 0: the stored data back), 0 when the name
        /// is empty or another player id already uses it.
        private string Update(NameValueCollection query)
        {
            int pid = Int(query["pid"], int.MinValue);
            string name = query["name"] ?? string.Empty;
            float r = Float(query["r"]), g = Float(query["g"]), b = Float(query["b"]);
            if (pid == int.MinValue || float.IsNaN(r) || float.IsNaN(g) || float.IsNaN(b)) {
                return "ERROR";
            }
            PlayerRecord own = data.Players.Find(p => p.Id == pid);
            int status = 1;
            if (Int(query["mode"], 0) != 1) {
                // cancelled: the stored data stays
            } else if (name.Length == 0 || data.Players.Exists(p => p.Id != pid && Same(p.Name, name))) {
                status = 0;
            } else {
                if (own == null) {
                    own = new PlayerRecord { Id = pid };
                    data.Players.Add(own);
                }
                own.Name = name;
                own.R = r;
                own.G = g;
                own.B = b;
            }
            if (own != null) {
                name = own.Name;
                r = own.R;
                g = own.G;
                b = own.B;
            }
            return string.Format(inv, "{0};{1};{2};{3};{4}", name, r, g, b, status);
        }

        /// The rank of the value among the stored ones of its score type: lower time or higher score first.
        private string HiScore(NameValueCollection query)
        {
            string code = query["c"];
            float value = Float(query["v"]);
            if (string.IsNullOrEmpty(code) || float.IsNaN(value)) return "ERROR";
            bool lowerFirst = code.StartsWith("Time", StringComparison.Ordinal);
            int rank = 1 + data.HiScores.Count(h => h.Code == code && (lowerFirst ? h.Value < value : h.Value > value));
            data.HiScores.Add(new HiScoreRecord { PlayerId = Int(query["pid"], -1), Code = code, Value = value });
            return rank.ToString(inv);
        }
    }
}

// Stand-in for the game's servers: the web pages, the master server and the game servers, on 127.0.0.1, with a log of all they receive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ServerStandIn
{
    public class Server : IDisposable
    {
        public class Received
        {
            public string Source;      // "web", "master" or "game"
            public int Port;
            public string Name;        // web: the page ("cards.php"); master: the mode ("pvp", "pve1.1"); game: the packet's command, "join" or "reconnect"
            public string[] Params;
            public Dictionary<string, string> Fields;
            public string Field(string key) => Fields.TryGetValue(key, out var v) ? v : null;
        }

        public Action<string> Output = Console.WriteLine;
        public int HttpPort, MasterPort;
        public string Url => "http://127.0.0.1:" + HttpPort + "/";
        public readonly GameData Data;
        readonly Func<string[]> script;
        readonly List<Received> log = new List<Received>();
        readonly List<GameHost> games = new List<GameHost>();
        readonly List<Socket> open = new List<Socket>();
        TcpListener http, master;
        volatile bool stopped;

        // A script file is read anew for each join.
        public static Func<string[]> Lines(string file) => () => File.ReadAllLines(file);

        public Server(string dataDir, int httpPort, int masterPort, string[] scriptLines)
            : this(dataDir, httpPort, masterPort, () => scriptLines ?? new string[0]) { }

        public Server(string dataDir, int httpPort, int masterPort, Func<string[]> script)
        {
            Data = new GameData(dataDir == null ? Path.Combine(AppContext.BaseDirectory, "data") : Path.GetFullPath(dataDir));
            Data.listed = () => { lock (games) return games.Where(g => g.Listed).ToList(); };
            HttpPort = httpPort; MasterPort = masterPort;
            this.script = script ?? (() => new string[0]);
        }

        public static void Background(Action a) => new Thread(() => a()) { IsBackground = true }.Start();

        public static string Md5(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        public void Start()
        {
            http = Listen(HttpPort, ServeHttp, out HttpPort);
            master = Listen(MasterPort, ServeMaster, out MasterPort);
            Print("web " + Url + "  master 127.0.0.1:" + MasterPort + "  data " + Data.dir + (Directory.Exists(Data.dir) ? "" : " (missing)"));
            foreach (var s in Data.servers)
            {
                string file = s.script.Length > 0 ? Path.Combine(Data.dir, s.script) : null;
                var g = new GameHost(this, s.name, s.port, s.password.Length > 0 ? Md5(s.password) : null, true, false, s.players,
                    file != null ? Lines(file) : script);
                lock (games) games.Add(g);
                Print("game server \"" + s.name + "\" on 127.0.0.1:" + g.Start() + (s.password.Length > 0 ? " (password)" : ""));
            }
        }

        TcpListener Listen(int port, Action<Socket> serve, out int actual)
        {
            var l = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            actual = ((IPEndPoint)l.LocalEndpoint).Port;
            Background(() =>
            {
                while (true)
                {
                    Socket s;
                    try { s = l.AcceptSocket(); } catch { return; }
                    lock (open) open.Add(s);
                    Background(() =>
                    {
                        try { serve(s); } catch (Exception e) { if (!stopped) Print("error: " + e.Message); }
                        finally { try { s.Close(); } catch { } lock (open) open.Remove(s); }
                    });
                }
            });
            return l;
        }

        public void Stop()
        {
            stopped = true;
            try { http?.Stop(); } catch { }
            try { master?.Stop(); } catch { }
            lock (open) foreach (var s in open) try { s.Close(); } catch { }
            lock (games) { foreach (var g in games) g.Stop(); games.Clear(); }
        }

        public void Dispose() => Stop();

        public GameHost[] Games { get { lock (games) return games.ToArray(); } }

        public int PortOf(string name) => Games.First(g => g.name == name).port;

        public Received[] Log { get { lock (log) return log.ToArray(); } }

        public Received[] Requests(string page) => Log.Where(r => r.Source == "web" && r.Name == page).ToArray();

        public Received[] Packets(string command) => Log.Where(r => r.Source == "game" && r.Name == command).ToArray();

        public void Print(string line)
        {
            lock (log) Output?.Invoke(line);
        }

        internal void Record(string source, int port, string name, string[] ps, Dictionary<string, string> fields, string line)
        {
            var r = new Received { Source = source, Port = port, Name = name, Params = ps ?? new string[0], Fields = fields ?? new Dictionary<string, string>() };
            lock (log) { log.Add(r); Monitor.PulseAll(log); }
            Print(line);
        }

        internal static string Show(string v)
        {
            v = v.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\0", "\\0");
            return v.Length > 120 ? v.Substring(0, 120) + "..." : v;
        }

        void ServeMaster(Socket s)
        {
            s.ReceiveTimeout = 10000;
            using var messages = GameHost.Messages(s).GetEnumerator();
            if (!messages.MoveNext()) return;
            var f = messages.Current.Split('\t').Select(x => x.Trim()).ToArray();
            string mode = f.Length > 1 ? f[1] : "";
            Record("master", MasterPort, mode, f, null, "master <- " + Show(messages.Current));
            string answer = "unknown request";
            if (mode == "pvp" || mode.StartsWith("pve"))
            {
                bool pvp = mode == "pvp";
                var g = new GameHost(this, f[0], 0, pvp && f.Length > 2 && f[2].Length > 0 ? f[2] : null, pvp, true, 0, script);
                lock (games) games.Add(g);
                answer = "127.0.0.1:" + g.Start();
                Print("game server \"" + f[0] + "\" (" + mode + ") on " + answer);
            }
            GameHost.Send(s, answer);
            Print("master -> " + answer);
            while (messages.MoveNext()) { }
        }

        static string ReadLine(Stream st)
        {
            var b = new List<byte>();
            int c;
            while ((c = st.ReadByte()) >= 0 && c != '\n') b.Add((byte)c);
            if (c < 0 && b.Count == 0) return null;
            return Encoding.UTF8.GetString(b.ToArray()).TrimEnd('\r');
        }

        static void ParseQuery(string text, Dictionary<string, string> into)
        {
            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq)).Trim();
                into[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1)).Trim();
            }
        }

        void ServeHttp(Socket s)
        {
            using var st = new BufferedStream(new NetworkStream(s, false));
            while (true)
            {
                string request = ReadLine(st);
                if (string.IsNullOrEmpty(request)) return;
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (string h = ReadLine(st); !string.IsNullOrEmpty(h); h = ReadLine(st))
                    if (h.IndexOf(':') > 0) headers[h.Substring(0, h.IndexOf(':')).Trim()] = h.Substring(h.IndexOf(':') + 1).Trim();
                var body = new byte[headers.TryGetValue("Content-Length", out var len) ? int.Parse(len) : 0];
                st.ReadExactly(body);
                // Method first, version last: a target with a raw space (Updater's " &since=") stays whole.
                int sp1 = request.IndexOf(' '), sp2 = request.LastIndexOf(' ');
                string method = request.Substring(0, sp1), target = sp2 > sp1 ? request.Substring(sp1 + 1, sp2 - sp1 - 1) : request.Substring(sp1 + 1);
                int qm = target.IndexOf('?');
                string path = WebUtility.UrlDecode(qm < 0 ? target : target.Substring(0, qm));
                var fields = new Dictionary<string, string>();
                if (qm >= 0) ParseQuery(target.Substring(qm + 1), fields);
                if (headers.TryGetValue("Content-Type", out var type) && type.StartsWith("application/x-www-form-urlencoded"))
                    ParseQuery(Encoding.UTF8.GetString(body), fields);
                string page = path.Substring(path.LastIndexOf('/') + 1);
                Record("web", HttpPort, page, null, fields, "web " + method + " " + path + string.Concat(fields.Select(f => " " + f.Key + "=" + Show(f.Value))));
                var (status, answer) = Data.Answer(page, fields);
                var bytes = Encoding.UTF8.GetBytes(answer);
                bool close = headers.TryGetValue("Connection", out var conn) && conn.Equals("close", StringComparison.OrdinalIgnoreCase) || request.EndsWith("HTTP/1.0");
                var head = "HTTP/1.1 " + status + (status == 200 ? " OK" : status == 404 ? " Not Found" : " Bad Request") +
                    "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: " + (close ? "close" : "keep-alive") + "\r\n\r\n";
                st.Write(Encoding.ASCII.GetBytes(head));
                st.Write(bytes);
                st.Flush();
                if (close) return;
            }
        }
    }
}

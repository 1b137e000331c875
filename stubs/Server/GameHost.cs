// Stand-in for one of the game's game servers: takes joins on its port and plays a script of packets to each client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ServerStandIn
{
    public class GameHost
    {
        public const char End = '\x04';
        public readonly string name, passwordHash;
        public readonly bool listed, fromMaster;
        public readonly int extraPlayers;
        public int port;
        readonly Func<string[]> script;
        readonly Server server;
        TcpListener listener;
        readonly List<Socket> clients = new List<Socket>();
        readonly HashSet<string> reconnectKeys = new HashSet<string>();
        int joined;
        bool played;

        // A game the master server started leaves the list once its players have gone (it still takes reconnects).
        public bool Listed { get { lock (clients) return listed && !(fromMaster && played && joined == 0); } }

        public GameHost(Server server, string name, int port, string passwordHash, bool listed, bool fromMaster, int extraPlayers, Func<string[]> script)
        {
            this.server = server; this.name = name; this.port = port; this.passwordHash = passwordHash;
            this.listed = listed; this.fromMaster = fromMaster; this.extraPlayers = extraPlayers; this.script = script;
        }

        public int Players { get { lock (clients) return extraPlayers + joined; } }

        public int Start()
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Server.Background(() =>
            {
                while (true)
                {
                    Socket s;
                    try { s = listener.AcceptSocket(); } catch { return; }
                    lock (clients) clients.Add(s);
                    Run(() => Serve(s));
                }
            });
            return port;
        }

        public void Stop()
        {
            try { listener?.Stop(); } catch { }
            lock (clients) foreach (var s in clients) try { s.Close(); } catch { }
        }

        // Messages end with '\x04', as TcpSocket.writeLine sends them.
        public static IEnumerable<string> Messages(Socket s)
        {
            var buf = new List<byte>();
            var chunk = new byte[1024];
            while (true)
            {
                int n;
                try { n = s.Receive(chunk); } catch { yield break; }
                if (n <= 0) yield break;
                for (int i = 0; i < n; i++)
                {
                    if (chunk[i] != (byte)End) { if (chunk[i] != 0) buf.Add(chunk[i]); continue; }
                    yield return Encoding.UTF8.GetString(buf.ToArray());
                    buf.Clear();
                }
            }
        }

        public static void Send(Socket s, string text)
        {
            lock (s) s.Send(Encoding.UTF8.GetBytes(text + End));
        }

        // A packet as Packet.ToString writes it: timestamp, command and parameters, one a line.
        public static string PacketText(string command, string[] parameters) => DateTime.UtcNow.Ticks + "\n" + command + "\n" + string.Join("\n", parameters);

        string Who => "game " + port + " (" + name + ")";

        void Run(Action a) => Server.Background(() =>
        {
            try { a(); } catch (Exception e) { server.Print(Who + " error: " + e.Message); }
        });

        class Conn
        {
            public Socket s;
            public List<string[]> received = new List<string[]>();
            public bool gone;
        }

        void Serve(Socket s)
        {
            s.NoDelay = true;
            var c = new Conn { s = s };
            var received = c.received;
            bool playing = false;
            using var messages = Messages(s).GetEnumerator();
            try
            {
                if (!messages.MoveNext()) return;
                string[] join = messages.Current.Split('\t').Select(f => f.Trim()).ToArray();
                bool reconnect;
                lock (clients) reconnect = reconnectKeys.Contains(join[0]);
                server.Record("game", port, reconnect ? "reconnect" : "join", join, null, Who + " <- " + (reconnect ? "reconnect " : "join ") + Server.Show(string.Join(" | ", join)));
                if (!reconnect)
                {
                    // The host who asked the master server for the game needs no password.
                    string refusal = passwordHash != null && !(fromMaster && !played) && (join.Length < 3 || !join[2].Equals(passwordHash, StringComparison.OrdinalIgnoreCase))
                        ? (join.Length < 3 ? "this server needs a password" : "wrong password")
                        : Players >= 4 ? "the server is full" : null;
                    string[] lines = null;
                    if (refusal == null)
                        try { lines = script(); } catch (Exception e) { refusal = "server error: " + e.Message; }
                    Send(s, refusal ?? "ok");
                    server.Print(Who + " -> " + (refusal ?? "ok"));
                    if (refusal != null) return;
                    lock (clients) { joined++; played = true; }
                    playing = true;
                    Run(() => Play(c, lines));
                }
                while (messages.MoveNext())
                {
                    var f = messages.Current.Split('\n');
                    if (f.Length < 2 || f[1].Length == 0) continue;
                    var p = f.Skip(2).ToArray();
                    server.Record("game", port, f[1], p, null, Who + " <- " + f[1] + Shown(p));
                    lock (received) { received.Add(f.Skip(1).ToArray()); Monitor.PulseAll(received); }
                }
                server.Print(Who + ": client left");
            }
            finally
            {
                lock (received) { c.gone = true; Monitor.PulseAll(received); }
                try { s.Close(); } catch { }
                lock (clients) { clients.Remove(s); if (playing) joined--; }
            }
        }

        static string Shown(string[] ps) => ps.Any(p => p.Length > 0) ? " " + string.Join(" | ", ps.Select(Server.Show)) : "";

        static string Unescape(string p)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] == '\\' && i + 1 < p.Length)
                {
                    char c = p[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(p[i]);
            }
            return sb.ToString();
        }

        // Script lines: "command<TAB>param..." sends a packet, "expect COMMAND" waits for one, "wait SECONDS" pauses, "drop" breaks the connection.
        void Play(Conn c, string[] lines)
        {
            var received = c.received;
            int seen = 0;
            // The client reads the answer to its join line with one read: the script starts a moment later.
            Thread.Sleep(100);
            foreach (var raw in lines)
            {
                string line = raw.Trim(' ', '\r', '\n');
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("expect ") || line.StartsWith("expect\t"))
                {
                    string want = line.Substring(7).Trim();
                    lock (received)
                    {
                        while (true)
                        {
                            int at = received.FindIndex(seen, r => r[0].Equals(want, StringComparison.OrdinalIgnoreCase));
                            if (at >= 0) { seen = at + 1; break; }
                            if (c.gone) return;
                            Monitor.Wait(received);
                        }
                    }
                    continue;
                }
                if (line.StartsWith("wait ") || line.StartsWith("wait\t"))
                {
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(line.Substring(5).Trim(), System.Globalization.CultureInfo.InvariantCulture)));
                    continue;
                }
                if (line == "drop")
                {
                    c.s.LingerState = new LingerOption(true, 0); // a reset: the client's next send fails
                    c.s.Close();
                    return;
                }
                var f = line.Split('\t');
                var parameters = f.Skip(1).Select(Unescape).ToArray();
                lock (received) if (c.gone) return;
                server.Print(Who + " -> " + f[0] + Shown(parameters));
                try { Send(c.s, PacketText(f[0], parameters)); } catch { return; }
                if (f[0].Equals("reconnect_key", StringComparison.OrdinalIgnoreCase) && parameters.Length > 0)
                    lock (clients) reconnectKeys.Add(parameters[0]);
            }
            server.Print(Who + ": script done");
        }
    }
}

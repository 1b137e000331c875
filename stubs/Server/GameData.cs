// Stand-in for the game's web server (its .php pages and database): answers from plain text files in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ServerStandIn
{
    public class GameData
    {
        public class Section
        {
            public string name;
            public Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            public string Get(string key, string fallback = "") => values.TryGetValue(key, out var v) ? v : fallback;
            public int Int(string key, int fallback = 0) => int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : fallback;
        }

        public class Deck
        {
            public string name;
            public List<KeyValuePair<int, int>> cards = new List<KeyValuePair<int, int>>();
            public Deck Copy() => new Deck { name = name, cards = cards.ToList() };
        }

        public class Pack
        {
            public int id, price, perPack, owned;
            public string name;
            public bool isNew;
            public int[] cards;
            public byte[] image;
        }

        public class ServerInfo
        {
            public string name, password, script;
            public int players, port;
        }

        class User
        {
            public int coins;
            public string progress;
            public SortedDictionary<int, int> cards = new SortedDictionary<int, int>();
            public List<Deck> decks = new List<Deck>();
            public Dictionary<int, int> packs = new Dictionary<int, int>();
        }

        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        static readonly string[] cardKeys = { "attack", "attack_range", "attack_angles", "defense", "movement_range", "movement_angles",
            "summon_energy", "scale", "attack_effect", "ability", "summon_gems", "category" };
        static readonly Dictionary<string, string> cardDefaults = new Dictionary<string, string>
        {
            { "attack_angles", "ORTHOGONAL" }, { "movement_angles", "ORTHOGONAL" }, { "scale", "1" }, { "ability", "" }
        };

        public readonly string dir;
        readonly object gate = new object();
        readonly Random random = new Random(1);
        List<string> versions;
        List<Section> cards;
        List<Pack> packs;
        User start;
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly Dictionary<string, string> sharedMaps = new Dictionary<string, string>();
        public List<ServerInfo> servers;

        string reading;

        public GameData(string dir)
        {
            this.dir = dir;
            try { Load(); }
            catch (Exception e) { throw new InvalidDataException(Path.Combine(dir, reading ?? "") + ": " + e.Message, e); }
        }

        void Load()
        {
            versions = Lines("versions.txt");
            cards = Sections("cards.txt").OrderBy(c => c.Get("updated"), StringComparer.Ordinal).ThenBy(c => Id(c)).ToList();
            packs = Sections("packs.txt").Select(s => new Pack
            {
                id = Id(s), name = s.Get("name", s.name), price = s.Int("price"), perPack = s.Int("cards_per_pack", 3), owned = s.Int("owned"),
                isNew = s.Get("new").Equals("true", StringComparison.OrdinalIgnoreCase),
                cards = s.Get("cards").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(int.Parse).ToArray(),
                image = Image(s.Get("image"), 0x3366CCFF)
            }).ToList();
            start = new User { coins = int.Parse(Text("coins.txt", "0"), inv), progress = Text("singleplayer.txt", "") };
            foreach (var p in packs) start.packs[p.id] = p.owned;
            foreach (var s in Sections("usercards.txt", true))
                foreach (var kv in s.pairs) start.cards[int.Parse(kv.Key, inv)] = int.Parse(kv.Value, inv);
            foreach (var s in Sections("decks.txt"))
            {
                var d = new Deck { name = s.name };
                foreach (var kv in s.pairs)
                    d.cards.Add(new KeyValuePair<int, int>(int.Parse(kv.Key, inv), int.Parse(kv.Value, inv)));
                start.decks.Add(d);
            }
            servers = Sections("servers.txt").Select(s => new ServerInfo
            {
                name = s.name, password = s.Get("password"), script = s.Get("script"), players = s.Int("players"), port = s.Int("port")
            }).ToList();
        }

        static int Id(Section s) => int.Parse(s.name, inv);

        string FilePath(string name) => Path.Combine(dir, name);

        List<string> Lines(string name)
        {
            reading = name;
            return File.Exists(FilePath(name))
                ? File.ReadAllLines(FilePath(name)).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToList()
                : new List<string>();
        }

        string Text(string name, string fallback) => File.Exists(FilePath(name)) ? string.Join("\n", Lines(name)) : fallback;

        // "[name]" starts a section, "key = value" lines fill it, '#' starts a comment line.
        List<Section> Sections(string name, bool implicitFirst = false)
        {
            var list = new List<Section>();
            Section cur = implicitFirst ? new Section { name = "" } : null;
            if (cur != null) list.Add(cur);
            foreach (var line in Lines(name))
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    list.Add(cur = new Section { name = line.Substring(1, line.Length - 2).Trim() });
                    continue;
                }
                int eq = line.IndexOf('=');
                if (cur == null || eq < 0) continue;
                string k = line.Substring(0, eq).Trim(), v = line.Substring(eq + 1).Trim();
                cur.values[k] = v;
                cur.pairs.Add(new KeyValuePair<string, string>(k, v));
            }
            return list;
        }

        byte[] Image(string file, uint colour) => file.Length > 0 ? File.ReadAllBytes(FilePath(file)) : Png.Blank(16, 16, colour);

        static uint TypeColour(string type) => type.ToUpperInvariant() switch
        {
            "HERO" => 0xD4AF37FF, "MAGIC" => 0x3366CCFF, "TRAP" => 0x884499FF, _ => 0xAA3322FF
        };

        User UserFor(string userid)
        {
            if (!users.TryGetValue(userid, out var u))
            {
                u = new User { coins = start.coins, progress = start.progress, cards = new SortedDictionary<int, int>(start.cards),
                    decks = start.decks.Select(d => d.Copy()).ToList(), packs = new Dictionary<int, int>(start.packs) };
                users[userid] = u;
            }
            return u;
        }

        // The levels a user has reached, as singleplayer.php hands them out (a won level would add to it).
        public void SetProgress(string userid, string progress) { lock (gate) UserFor(userid).progress = progress; }

        // Deck text as Deck.fromString reads it: "ID\tNAME\tCARD\tAMOUNT\tCARD\tAMOUNT..." (usercards: the cards part only).
        static string CardsText(IEnumerable<KeyValuePair<int, int>> cards) => string.Join("\t", cards.Select(c => c.Key + "\t" + c.Value));

        static string DeckText(int id, Deck d) => id + "\t" + d.name + (d.cards.Count > 0 ? "\t" + CardsText(d.cards) : "");

        static Deck ParseDeck(string text, out int id)
        {
            var f = text.Trim().Split('\t');
            id = -1;
            if (f.Length < 2 || f.Length % 2 != 0 || !int.TryParse(f[0], NumberStyles.Integer, inv, out id)) return null;
            var d = new Deck { name = f[1].Trim() };
            for (int i = 2; i < f.Length; i += 2)
            {
                if (!int.TryParse(f[i], NumberStyles.Integer, inv, out int card) || !int.TryParse(f[i + 1], NumberStyles.Integer, inv, out int n)) return null;
                d.cards.Add(new KeyValuePair<int, int>(card, n));
            }
            return d;
        }

        string CardLine(Section c, string lang)
        {
            string L(string key) => c.Get(key + "." + lang, c.Get(key));
            var f = new List<string> { c.name, L("name"), L("description").Replace("\\n", "\r\n"), c.Get("type", "MONSTER").ToUpperInvariant(),
                "data:image/png;base64," + Convert.ToBase64String(Image(c.Get("image"), TypeColour(c.Get("type", "MONSTER")))),
                "data:image/png;base64," + Convert.ToBase64String(Image(c.Get("background"), 0x00000000)) };
            f.InsertRange(6, cardKeys.Select(k => c.Get(k, cardDefaults.TryGetValue(k, out var d) ? d : "0")));
            f.Add(c.Get("updated"));
            return string.Join("\t", f);
        }

        static string Size(long bytes) => bytes < 1024 ? bytes + " B"
            : bytes < 1024 * 1024 ? (bytes / 1024.0).ToString("0.0", inv) + " KB" : (bytes / 1048576.0).ToString("0.0", inv) + " MB";

        // Answer of one web page: (HTTP status, text).
        public (int, string) Answer(string page, Dictionary<string, string> q)
        {
            string F(string k) => q.TryGetValue(k, out var v) ? v : "";
            lock (gate)
            {
                var user = UserFor(F("userid"));
                switch (page.ToLowerInvariant())
                {
                    case "checkversion.php":
                        return (200, versions.Contains("*") || versions.Contains(F("version")) ? "1" : "0");
                    case "cards.php":
                        {
                            string since = F("since"), lang = F("lang");
                            var newer = cards.Where(c => string.CompareOrdinal(c.Get("updated"), since) > 0).ToList();
                            if (F("mode") == "download_size")
                                return (200, newer.Count + "\t" + Size(newer.Sum(c => (long)Encoding.UTF8.GetByteCount(CardLine(c, lang)))));
                            if (F("mode") == "load_single")
                                return (200, newer.Count > 0 ? CardLine(newer[0], lang) : "");
                            return (400, "unknown mode");
                        }
                    case "servers.php":
                        return (200, string.Join("\n", listed().Select(g => g.name + "\t127.0.0.1\t" + g.port + "\t" + g.Players + "\t" + (g.passwordHash != null ? "1" : "0"))));
                    case "usercards.php":
                        return (200, CardsText(user.cards.Where(c => c.Value > 0)));
                    case "userdecks.php":
                        return (200, string.Join("\r", user.decks.Select((d, i) => DeckText(i, d))));
                    case "savedeck.php":
                        {
                            var d = ParseDeck(F("deckdata"), out int id);
                            if (d == null || id < 0 || id > user.decks.Count) return (200, "deck_invalid");
                            if (d.cards.Any(c => c.Value < 0 || c.Value > (user.cards.TryGetValue(c.Key, out int n) ? n : 0))) return (200, "deck_cards_not_owned");
                            if (id == user.decks.Count) user.decks.Add(d); else user.decks[id] = d;
                            return (200, "done");
                        }
                    case "coins.php":
                        return (200, user.coins.ToString(inv));
                    case "packs.php":
                        {
                            if (F("hash") == "true") return (200, Server.Md5(string.Join("\n", packs.Select(p => p.id + "\t" + Convert.ToBase64String(p.image)))));
                            bool images = F("load_images") == "true";
                            return (200, string.Join("\0", packs.Select(p => string.Join("\t", new[] { p.id.ToString(inv), p.name }
                                .Concat(images ? new[] { "data:image/png;base64," + Convert.ToBase64String(p.image) } : new string[0])
                                .Concat(new[] { p.price.ToString(inv), string.Join("\n", p.cards), user.packs[p.id].ToString(inv), p.isNew ? "True" : "False" })))));
                        }
                    case "packbuy.php":
                        {
                            var p = packs.FirstOrDefault(x => x.id.ToString(inv) == F("packid"));
                            if (p == null || user.coins < p.price) return (200, "0");
                            user.coins -= p.price;
                            user.packs[p.id]++;
                            return (200, "1");
                        }
                    case "packopen.php":
                        {
                            var p = packs.FirstOrDefault(x => x.id.ToString(inv) == F("packid"));
                            if (p == null || user.packs[p.id] <= 0 || p.cards.Length == 0) return (200, "0");
                            user.packs[p.id]--;
                            var got = Enumerable.Range(0, p.perPack).Select(_ => p.cards[random.Next(p.cards.Length)]).ToList();
                            foreach (int c in got) user.cards[c] = (user.cards.TryGetValue(c, out int n) ? n : 0) + 1;
                            return (200, string.Join("\t", got));
                        }
                    case "ais.php":
                        // The computer players one may add: the heroes.
                        return (200, string.Join("\n", cards.Where(c => c.Get("type").Equals("HERO", StringComparison.OrdinalIgnoreCase)).Select(c => c.name)));
                    case "singleplayer.php":
                        return (200, user.progress);
                    case "sharemap.php":
                        {
                            if (q.ContainsKey("share_code"))
                                return (200, sharedMaps.TryGetValue(F("share_code").ToUpperInvariant(), out var map) ? "done " + map : "unknown share code");
                            if (F("map_code").Length == 0) return (200, "no map sent");
                            string code;
                            do code = new string(Enumerable.Range(0, 6).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[random.Next(32)]).ToArray());
                            while (sharedMaps.ContainsKey(code));
                            sharedMaps[code] = F("map_code");
                            return (200, "done " + code);
                        }
                }
                return (404, "not found");
            }
        }

        public Func<IEnumerable<GameHost>> listed = () => new GameHost[0];
    }
}

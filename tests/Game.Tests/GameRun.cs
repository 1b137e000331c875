using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// One run of the game: a fresh working folder, the Server in-process on free ports, the Player started at a scene.
public sealed class GameRun : IDisposable
{
    public readonly ServerStandIn.Server Server;
    public readonly PlayerHost Player;
    public readonly StringWriter Output = new StringWriter();
    public readonly string Folder;
    readonly string oldFolder = Directory.GetCurrentDirectory();

    public GameRun(string scene = "updater", string[] script = null, Action<string> prepare = null)
    {
        System.Threading.ThreadPool.SetMinThreads(8, 8);
        Folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        // From here on, relative paths such as "data" and "maps" resolve inside the fresh folder.
        // Dispose restores the old directory.
        Directory.SetCurrentDirectory(Folder);
        // This runs before the Server and Player start, so any files it writes are already there
        // when they first look.
        prepare?.Invoke(Folder);
        Server = new ServerStandIn.Server(null, 0, 0, script ?? new string[0]) { Output = null };
        Server.Start();
        Player = new PlayerHost(Output);
        Restart(scene);
    }

    // The Player in the game scene, joined to a game server that the master starts with this script.
    public static GameRun Join(string[] script, Action<string> prepare)
    {
        var run = new GameRun("game", script, prepare);
        var master = new TcpSocket("127.0.0.1", run.Server.MasterPort);
        master.writeLine("Test\tpvp");
        // The master answers with "host:port", and only the part after the first colon is used.
        string port = master.readLine().Split(':')[1];
        master.close();
        run.Do("send NetworkController JoinServer 127.0.0.1 " + port, "wait 1");
        return run;
    }

    // Starts the Player again at a scene, against this Server or another one.
    public void Restart(string scene, string url = null) => Player.Start(scene, "--url", url ?? Server.Url, "--master", "127.0.0.1:" + Server.MasterPort);

    // Runs the Player's commands, one a line; returns what they printed.
    public string Do(params string[] commands) => string.Concat(commands.Select(Player.Execute));

    /// <summary>
    /// Polls up to 100 times at 0.05 s each, about 5 s of Player time. If done never holds it
    /// returns without failing, so callers assert afterwards.
    /// </summary>
    public void Until(Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++) Do("wait 0.05");
    }

    // Picks the first deck in the game lobby: a game server script's "expect deckchange" goes on.
    public void Pass(string wait = "0.5") => Do("send GameMenuController selectedDeckIndexChanged 0", "wait " + wait);

    // A card folder as the Updater writes it: data/ID/data.ini with these "key = value" lines, and monster.png.
    public static void Card(object id, string ini, byte[] png = null)
    {
        string dir = Path.Combine("data", "" + id);
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "data.ini"), "[data]\n" + ini + "\n");
        File.WriteAllBytes(Path.Combine(dir, "monster.png"), png ?? ServerStandIn.Png.Blank(2, 2, 0x8040C0FF));
    }

    public static GameObject Find(string path) => PlayerHost.Find(path);
    public static string Text(string path) => Find(path).GetComponent<Text>().text;
    public static bool On(string path) => Find(path).activeInHierarchy;
    public static bool Usable(string path) => Find(path).GetComponent<Selectable>().interactable;
    public static string Misc(string key, params object[] args) => string.Format(Translator.getMiscTranslation(key), args);
    public static string Scene => SceneManager.GetActiveScene().name;

    public void Dispose()
    {
        PlayerLoop.Reset();
        Server.Stop();
        // The current directory moves off the folder before deletion is tried. An IOException,
        // such as a file still held open, leaves the folder behind.
        Directory.SetCurrentDirectory(oldFolder);
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}

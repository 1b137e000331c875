using System;
using System.IO;
using System.Linq;
using UnityEngine;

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
        Directory.SetCurrentDirectory(Folder);
        prepare?.Invoke(Folder);
        Server = new ServerStandIn.Server(null, 0, 0, script ?? new string[0]) { Output = null };
        Server.Start();
        Player = new PlayerHost(Output);
        Player.Start(scene, "--url", Server.Url, "--master", "127.0.0.1:" + Server.MasterPort);
    }

    // Runs the Player's commands, one a line; returns what they printed.
    public string Do(params string[] commands) => string.Concat(commands.Select(Player.Execute));

    public static GameObject Find(string path) => PlayerHost.Find(path);

    public void Dispose()
    {
        PlayerLoop.Reset();
        Server.Stop();
        Directory.SetCurrentDirectory(oldFolder);
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}

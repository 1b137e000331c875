/*
 * Tests the updater scene, which fetches card data before the game starts. The client asks the
 * Server what is new since the last_update in settings.ini and shows a confirm panel. A download
 * writes one folder per card under data and stores the newest time, so the next launch has nothing
 * to fetch. The tests also cover a Server that refuses the game version, losing the Server during
 * a download, switching language, and the revolution and intro scenes on the way to the menu.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

public class StartupTests
{
    /// <summary>
    /// A full download stores this last_update value, and the next launch sends it back as since.
    /// </summary>
    const string Newest = "2024-01-01 10:00:08";
    /// <summary>
    /// Each downloaded data.ini must contain these keys; extra keys are allowed.
    /// </summary>
    static readonly string[] IniKeys = { "name", "description", "card_type", "attack", "attack_range", "attack_angles", "defense",
        "movement_range", "movement_angles", "summon_energy", "scale", "attackEffect", "ability", "summon_gems", "category" };

    /// <summary>
    /// Restarts into a scene, against another Server URL if one is given, and lets it settle.
    /// </summary>
    static void Launch(GameRun run, string scene, string url = null) { run.Restart(scene, url); run.Do("wait 0.5"); }

    // The panel's question with the count and size the Server gives for these cards.
    static void AsksFor(GameRun run, string lang, string since)
    {
        // Asks the Server's data directly with the same mode, language and since that the client
        // sends. The expected count and size therefore match the tab-separated answer.
        var q = new System.Collections.Generic.Dictionary<string, string> { ["mode"] = "download_size", ["lang"] = lang, ["since"] = since };
        string[] a = run.Server.Data.Answer("cards.php", q).Item2.Split('\t');
        Assert.Equal(Misc("confirm_download", a[0], a[1]), Text("Canvas/ConfirmDownloadPanel/Message"));
    }

    [Fact]
    public void CardUpdateDownloadsEveryCardThenIsReadyAtOnceAndARefusedVersionStops()
    {
        using var run = new GameRun();
        // Each card in cards.txt opens with a bracketed section header, so counting lines that
        // start with [ gives the number of cards.
        int n = File.ReadLines(Path.Combine(run.Server.Data.dir, "cards.txt")).Count(l => l.StartsWith("["));
        run.Do("wait 0.5");
        // Start stays disabled until card data is present.
        Assert.False(Usable("Canvas/StartButton"));
        AsksFor(run, "English", "");
        Assert.Matches("Progress  Text \"\\d / " + n, run.Do("click Canvas/ConfirmDownloadPanel/DownloadButton", "show Canvas/ProgressBar"));
        run.Until(() => Text("Canvas/StatusText") == Misc("ready_to_start"));
        var folders = Directory.GetDirectories("data").Where(d => File.Exists(Path.Combine(d, "data.ini"))).ToList();
        Assert.Equal(n, folders.Count);
        foreach (var d in folders)
        {
            var keys = File.ReadLines(Path.Combine(d, "data.ini")).Select(l => l.Split('=')[0].Trim());
            Assert.Empty(IniKeys.Except(keys));
            // Bytes 1 to 3 of a PNG file are the letters PNG in its signature.
            Assert.All(new[] { "monster.png", "background.png" }, f => Assert.Equal("PNG", File.ReadAllText(Path.Combine(d, f)).Substring(1, 3)));
        }
        Assert.Contains("name = Fire Drake", File.ReadAllText("data/2/data.ini"));
        Assert.Equal(n + " / " + n, Text("Canvas/ProgressBar/Progress"));
        Assert.Equal(Misc("ready_to_start"), Text("Canvas/StatusText"));
        Assert.True(Usable("Canvas/StartButton") && Usable("Canvas/LanguageSelector"));

        run.Do("click Canvas/StartButton");
        Assert.Contains("last_update = " + Newest, File.ReadAllText("settings.ini"));
        // The requests made so far are skipped, so only the relaunch's request is checked.
        int loads = run.Server.Requests("cards.php").Length;
        Launch(run, "updater");
        Assert.Equal(Misc("ready_to_start"), Text("Canvas/StatusText"));
        Assert.True(Usable("Canvas/StartButton"));
        Assert.Equal(Newest, run.Server.Requests("cards.php").Skip(loads).Single().Field("since"));

        string data = Path.Combine(run.Folder, "refusing");
        Directory.CreateDirectory(data);
        foreach (var f in Directory.GetFiles(run.Server.Data.dir)) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
        // This Server lists only version 0.1, so it refuses the client's version.
        File.WriteAllText(Path.Combine(data, "versions.txt"), "0.1\n");
        using var refusing = new ServerStandIn.Server(data, 0, 0, (string[])null) { Output = null };
        refusing.Start();
        Launch(run, "updater", refusing.Url);
        Assert.Equal(Misc("wrong_game_version"), Text("Canvas/StatusText"));
        Assert.False(Usable("Canvas/StartButton"));
        // The version check comes first, so no card request reaches this Server.
        Assert.Empty(refusing.Requests("cards.php"));

        // The Server goes away during the download: its error stays.
        File.WriteAllText("settings.ini", "");
        // With settings.ini emptied, this launch has no last_update and offers a full download
        // again.
        Launch(run, "updater");
        run.Server.Stop();
        run.Do("click Canvas/ConfirmDownloadPanel/DownloadButton", "wait 0.5");
        // Only the start of the message is compared, because the error detail follows it.
        Assert.StartsWith(Misc("error_retrieving_data", ""), Text("Canvas/StatusText"));
    }

    [Fact]
    public void ChoosingTheOtherLanguageTranslatesTheScreenAndDownloadsAgain()
    {
        using var run = new GameRun(prepare: f => File.WriteAllText("settings.ini", "[user]\nuserid = 7\nlast_update = 2024-01-01 10:00:04\n"));
        run.Do("wait 0.5");
        AsksFor(run, "English", "2024-01-01 10:00:04");
        // The language selector is locked while the confirm panel is open.
        Assert.False(Usable("Canvas/LanguageSelector"));
        run.Do("click Canvas/ConfirmDownloadPanel/CancelButton");
        Assert.False(Find("Canvas/ConfirmDownloadPanel").activeSelf);
        Assert.True(Usable("Canvas/LanguageSelector"));

        run.Do("set Canvas/LanguageSelector Deutsch", "wait 0.5");
        // Changing the language clears last_update, so every card is downloaded again in the new
        // language.
        Assert.Equal(("Deutsch", ""), (Userdata.current.language, Userdata.current.last_update));
        Assert.Equal(new[] { "Sprache", "Starten", "Herunterladen" },
            new[] { "LanguageLabel", "StartButton/Text", "ConfirmDownloadPanel/DownloadButton/Text" }.Select(p => Text("Canvas/" + p)));
        AsksFor(run, "Deutsch", "");
        run.Do("click Canvas/ConfirmDownloadPanel/DownloadButton");
        run.Until(() => Text("Canvas/StatusText") == "Bereit zum Start.");
        Assert.Contains("name = Feuerdrache", File.ReadAllText("data/2/data.ini"));
        Assert.Equal("Bereit zum Start.", Text("Canvas/StatusText"));
    }

    [Fact]
    public void StartShowsTheRevolutionOnceThenTheIntroLeadsToTheMenu()
    {
        using var run = new GameRun(prepare: f => File.WriteAllText("settings.ini", "[user]\nuserid = 7\nlast_update = " + Newest + "\n"));
        run.Do("wait 0.5", "click Canvas/StartButton", "wait 0.2");
        Assert.Equal("revolution", Scene);
        Assert.Contains("showedRevolution = 0", File.ReadAllText("settings.ini"));
        // One slider sets both music and sound to 40, and the AudioSource gets 40 / 100 = 0.4.
        run.Do("set Canvas/Volume 40");
        Assert.Equal((40, 40, 0.4f), (Userdata.current.volume_music, Userdata.current.volume_sound, Find("Sound").GetComponent<AudioSource>().volume));
        run.Do("click Canvas/StartButton", "wait 0.2");
        Assert.Equal("menu", Scene);
        Assert.Contains("showedRevolution = 1", File.ReadAllText("settings.ini"));
        Assert.Contains("volume_music = 40", File.ReadAllText("settings.ini"));

        // Now that the revolution has been shown, Start leads to the intro scene instead.
        Launch(run, "updater");
        run.Player.Pace = false;
        run.Do("click Canvas/StartButton", "wait 5");
        Assert.Equal("intro", Scene);
        // Steps one frame at a time, at most 100 frames, until the loading overlay appears. The
        // overlay must be absent at the first check and must appear while the intro is still
        // running.
        int frames = 0;
        while (Find("Canvas/New Game Object") == null && frames++ < 100) run.Player.Frame();
        Assert.True(frames is > 0 and < 100 && Scene == "intro", "loading screen after 6 s");
        Assert.Null(Find("Canvas/New Game Object").GetComponentInChildren<LoadingIndicator>());
        run.Do("wait 0.1");
        Assert.Equal("menu", Scene);

        Launch(run, "intro");
        run.Do("key Space", "wait 0.1");
        Assert.Equal("menu", Scene);
        // The menu is reached while Time.time is still under 1 s, so Space ended the intro early.
        Assert.True(Time.time < 1);
    }
}

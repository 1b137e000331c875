/*
 * Tests the single-player level map against the progress the test Server keeps for the current
 * user. Open defines four cards and, if given, a progress, then loads the scene through Reopen.
 * Reopen is also how a test makes the scene read changed progress again. Kept, Mount and Selected
 * read back which level and map buttons remain, where each world's camera sits and which level a
 * world marks as chosen.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

public class SinglePlayerTests
{
    // Starts in an empty scene with the cards the level map shows, gives the user a progress on the Server, then opens the level map.
    static GameRun Open(string progress = null)
    {
        var run = new GameRun("tutorial", prepare: f =>
        {
            foreach (var (id, name) in new[] { (1, "Knight Commander"), (2, "Fire Drake"), (3, "Shadow Cat"), (4, "Goblin Scout") })
                Card(id, "name = " + name + "\ncard_type = MONSTER\nattack_angles = ORTHOGONAL\nmovement_angles = ORTHOGONAL");
        });
        if (progress != null) run.Server.Data.SetProgress(Userdata.current.userid, progress);
        Reopen(run);
        return run;
    }

    static void Reopen(GameRun run)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("singleplayer");
        // The wait gives the scene time to fetch progress and rebuild the map before any assertion
        // runs.
        run.Do("wait 0.5");
    }

    /// <summary>
    /// Buttons that the scene removes no longer appear in this list.
    /// </summary>
    static string Kept() => string.Join(" ", Object.FindObjectsOfType<LevelButton>().Select(b => b.name)
        .Concat(Object.FindObjectsOfType<MapButton>().Select(b => b.name)));

    static Vector3 Mount(int world) => Find("singleplayer/World" + world + "/CamMount").transform.position;

    /// <summary>
    /// The selector sits under the chosen level's button, so its parent's name is the level.
    /// </summary>
    static string Selected(int world) => Find("singleplayer/World" + world + "/Levels").GetComponent<ButtonConnector>().selector.transform.parent.name;

    [Fact]
    public void ProgressFromServerDecidesTheLevelsLinesAndViewOrGoesBackToTheMenu()
    {
        using var run = Open();
        // Loading the map sends exactly one singleplayer.php request, and it carries the user id.
        Assert.Equal(Userdata.current.userid, run.Server.Requests("singleplayer.php").Single().Field("userid"));
        // With no progress stored, the user's progress comes back as this starting value.
        Assert.Equal("tutorial,1.1,1.2", Userdata.current.singleplayer_level);
        Assert.Equal("tutorial 1.1 1.2 1.3 1.4 2.1 2.3 Previous", Kept());
        // Only these three levels draw a connecting line.
        Assert.Equal("1.1 1.2 1.3", string.Join(" ", Object.FindObjectsOfType<LevelButton>().Where(b => b.GetComponent<LineRenderer>() != null).Select(b => b.name)));
        Assert.False(Find("Canvas/LoadingPanel").activeSelf);
        var cam = Camera.main;
        Assert.Equal(Mount(1), cam.transform.position);
        // The narrowest whole angle that shows requiredOnScreen (10 left, 20 ahead): tan(16°) * 20 * 16/9 >= 10.
        Assert.Equal(32f, cam.fieldOfView);

        // The current level is selected in its world, and only the reachable levels stay.
        run.Server.Data.SetProgress(Userdata.current.userid, "2.1");
        Reopen(run);
        // Progress 2.1 keeps a different set of buttons: 1.2 and 1.3 drop out and 2.2 appears.
        Assert.Equal("tutorial 1.1 1.4 2.1 2.2 2.3 Previous", Kept());
        Assert.Equal("2.1", WorldSelector.level_selected);
        Assert.Equal("2.1", Selected(2));
        Assert.Equal(Mount(2), Camera.main.transform.position);

        // Without a Server the progress request fails and the scene goes back to the menu. Until
        // waits for that.
        run.Server.Stop();
        Reopen(run);
        run.Until(() => Scene == "menu");
        Assert.Equal("menu", Scene);
    }

    [Fact]
    public void ChoosingALevelShowsItsEnemyAndMapButtonsChangeWorld()
    {
        using var run = Open("tutorial,1.1,1.2,1.3,1.4,2.1");
        // Clicks a World2 level and returns the text dump of the enemy panel it opens.
        string Panel(string path) => run.Do("click singleplayer/World2/Levels/" + path, "show Canvas/EnemyPanel");
        // Next on World1 moves the camera to World2's mount.
        Assert.Contains("clicked", run.Do("click singleplayer/World1/Levels/Next"));
        Assert.Equal(Mount(2), Camera.main.transform.position);

        string shown = Panel("2.2");
        // The enemy name is prefixed with the level's name.
        Assert.Contains("enemy_name  Text \"2.2 Goblin Scout\"", shown);
        Assert.Contains("enemy_text  Text \"Goblins have crossed the frozen lake.\"", shown);
        Assert.Contains("enemy_image", shown);
        Assert.Contains("start_button", shown);
        Assert.Equal("2.2", Selected(2));
        Assert.DoesNotContain("start_button", Panel("2.3"));
        // Level 2.1 shows a plain title and no enemy image.
        shown = Panel("2.1");
        Assert.Contains("enemy_name  Text \"The frozen shore\"", shown);
        Assert.DoesNotContain("enemy_image", shown);

        run.Do("click Canvas/EnemyPanel/close");
        Assert.False(Find("Canvas/EnemyPanel").activeSelf);
        run.Do("click singleplayer/World2/Levels/Previous");
        Assert.Equal(Mount(1), Camera.main.transform.position);
    }

    [Fact]
    public void StartingLoadsTutorialOrJoinsTheLevelsGameServer()
    {
        using var run = Open();
        // The tutorial level starts through a PlaySingleplayer message sent to the main camera.
        run.Do("click singleplayer/World1/Levels/tutorial", "send \"Main Camera\" PlaySingleplayer", "wait 0.5");
        Assert.Equal("tutorial", Scene);

        Reopen(run);
        run.Do("click Canvas/Back", "wait 0.3");
        Assert.Equal("menu", Scene);

        Reopen(run);
        run.Do("click singleplayer/World1/Levels/1.2", "click Canvas/EnemyPanel/start_button");
        run.Until(() => Scene == "game");
        var master = run.Server.Log.Single(r => r.Source == "master");
        // Starting 1.2 asks the master server for a game named after the user, with the parameter
        // pve1.2. The client then joins the port of that same game.
        Assert.Equal(new[] { Userdata.current.username + "'s Server", "pve1.2" }, master.Params);
        Assert.Equal(master.Params[0], run.Server.Games.Single(g => g.port == run.Server.Packets("join").Single().Port).name);
        Assert.Equal("game", Scene);

        Reopen(run);
        // When the master server host cannot be resolved, starting fails and no loading overlay is
        // left behind.
        NetworkController.current.masterServerIp = "nohost.invalid";
        run.Do("click singleplayer/World1/Levels/1.2", "click Canvas/EnemyPanel/start_button", "wait 0.5");
        Assert.Null(Find("Canvas/New Game Object"));
    }
}

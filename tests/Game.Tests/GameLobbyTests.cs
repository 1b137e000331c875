/*
 * Drives the Player through a joined game server's lobby and board setup. Each test starts a game
 * server whose script sends packets and holds at each "expect" line until the Player sends that
 * packet. The test then checks the scene objects the Player built and, through Sent, the
 * parameters of the last packet of a command the server received. Join writes three cards before
 * the Player starts. Get, Pixel and Png read a component, a sprite pixel as Color32, and a base64
 * PNG of a given width for the JSON map fields.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameRun;

public class GameLobbyTests
{
    /// <summary>
    /// Me makes the Player's id 7, as the first test asserts; Asked holds the script until the
    /// Player's single requestpackdata arrives; L is the path prefix of the lobby objects.
    /// </summary>
    const string Me = "playerid\t7", Asked = "expect requestpackdata", L = "Canvas/Lobby/";
    /// <summary>
    /// Color32 copies, so that Pixel results, which are Color32, compare byte for byte.
    /// </summary>
    static readonly Color32 Red = Color.red, Blue = Color.blue, White = Color.white, Grey = Color.gray, Black = Color.black;

    // The Player joins a game server the master starts with this script.
    static GameRun Join(Action prepare, params string[] script) => GameRun.Join(script, f =>
    {
        // Cards 0 and 1 are HERO cards and card 2 is the MONSTER Drake. The AI list is expected to
        // hold only the two heroes after its first option, and "displayboss\t9\t2" shows card 2's
        // name on a player row.
        foreach (var (id, card) in new[] { (0, "Recruit\ncard_type = HERO"), (1, "Knight\ncard_type = HERO"), (2, "Drake\ncard_type = MONSTER") })
            Card(id, "name = " + card + "\nattack_angles = BOTH\nmovement_angles = BOTH\ndefense = 5");
        // Runs after the cards are written and in the run's working folder, so files it writes,
        // such as maps/isle.map, sit beside the data folder.
        prepare?.Invoke();
    });

    static T Get<T>(string path) => Find(path).GetComponent<T>();
    /// <summary>
    /// Last throws when the server received no packet of that command, so the assertion fails there
    /// rather than comparing.
    /// </summary>
    static string[] Sent(GameRun run, string command) => run.Server.Packets(command).Last().Params;
    /// <summary>
    /// GetPixel gives a Color, which the Color32 return type converts.
    /// </summary>
    static Color32 Pixel(Sprite s, int x, int y) => s.texture.GetPixel(x, y);
    static string Png(int w) => Convert.ToBase64String(new Texture2D(w, 2).EncodeToPNG());

    [Fact]
    public void PacketsAreHandledOnceTheJoinHasLoadedTheGameScene()
    {
        // A chat line with one field is shown as it is and coloured blue; one with a sender and a
        // text is shown as "sender: text".
        using var run = Join(null, Me, Asked, "chat\tWelcome", "chat\tBob\thi");
        Assert.Equal(("game", 7), (Scene, ClientController.current.player_id));
        Assert.Single(run.Server.Packets("requestpackdata"));
        var lines = Find("Canvas/Chat/Messages").GetComponentsInChildren<Text>();
        Assert.Equal(new[] { "Welcome", "Bob: hi" }, lines.Select(t => t.text));
        Assert.Equal(Color.blue, lines[0].color);
    }

    [Fact]
    public void LobbyListsThePlayersAndSendsReadyTeamAndColour()
    {
        // Inside a packet parameter, entries are separated by a literal backslash-t sequence.
        // Player 10 joins and then quits, so the list ends with four rows. Player 9 has no name of
        // its own; after displayboss it is shown with card 2's name. The "expect" lines hold the
        // script until the Player sends readyStatus and playercolorchange.
        using var run = Join(null, Me, Asked, "makehost", "clientlist\t7\\t0\\tAnna\\t0\\t0\\t3\\tFalse\t8\\t1\\tBob\\t1\\t1\\t5\\tTrue",
            "playerjoined\t9\t-1\t2\t1\t2\t1", "playerjoined\t10\t0\tDan\t0\t3\t1", "displayboss\t9\t2", "playernum\t8\t3", "teamchange\t8\t0",
            "playerquit\t10", "readybtn\tTrue", "expect readyStatus", "readystatus\t7\tTrue", "expect playercolorchange", "issingleplayer", "playerjoined\t11\t0\tEve\t0\t2\t1");
        // The #1 suffix selects the first of the same-named UserInfo clones, which is the row of
        // player 7.
        string anna = L + "Players/UserInfo(Clone)#1/";
        run.Do("click " + L + "ReadyButton", "set " + anna + "teamDropdown 3", "click " + anna + "teamColor", "click " + L + "StartButton", "wait 0.5");
        var u = GameMenuController.userInfos;
        Assert.Equal(new[] { "Anna", "Bob", "Drake", "Eve" }, u.Select(i => i.text.text));
        // Sent's results are joined in order readyStatus, teamchange, playercolorchange, so the
        // five strings are their parameters end to end.
        Assert.Equal(new[] { "True", "7", "2", "7", "1" }, Sent(run, "readyStatus").Concat(Sent(run, "teamchange")).Concat(Sent(run, "playercolorchange")));
        Assert.Single(run.Server.Packets("startgame"));
        // The 3 in "Level: 3" comes from the sixth field of player 7's clientlist entry.
        Assert.Equal((0, 0, "Level: 3"), (ClientController.current.player_num, ClientController.current.myTeam, u[0].level.text));
        // Player 8 is ready from its clientlist entry's True and player 7 from
        // "readystatus\t7\tTrue"; the third row, the boss, shows no tick.
        Assert.Equal(new[] { true, true, false }, u.Take(3).Select(i => i.rdyTick.gameObject.activeSelf));
        Assert.Equal(Translator.getTranslation("ready"), Text(L + "ReadyButton/Text"));
        // "playernum\t8\t3" and "teamchange\t8\t0" set player 8's number to 3 and its team
        // dropdown to 0.
        Assert.Equal((3, 0, Color.yellow), (u[1]._playernum, u[1].teamDropdown.value, u[1].teamColor.colors.normalColor));
        Assert.True(u[2].boss_image.enabled && u[2].boss_name.text == "Drake" && Get<Button>(L + "StartButton").IsInteractable()
            && u[0].teamDropdown.gameObject.activeSelf && !u[3].teamDropdown.gameObject.activeSelf);
    }

    [Fact]
    public void DeckMapAndComputerChoicesShowTheirEntriesAndSendThePick()
    {
        // The preview pixel at a platform's x and z takes that platform's colour: P1B at 0,0 red,
        // C1 at 2,0 white, B at 1,1 grey.
        string map = "{\"platforms\":{\"0,0\":\"P1B\\t1\",\"2,0\":\"C1\",\"1,1\":\"B\",\"2,2\":\"D\"}}";
        using var run = Join(() => { Directory.CreateDirectory("maps"); File.WriteAllText("maps/isle.map", map); },
            Me, Asked, "decklist\t0\\tStarter\\t0\t1\\tDragons\\t1", "mapsavailable\tTrue");
        string deck = "DeckEntry(Clone)#2", entry = "MapEntry(Clone)";
        Assert.Equal(("Starter", "isle"), (Text(L + "DeckName"), Text(entry + "/mapTitle")));
        Assert.Equal(CardManager.current.all_cards[1].MonsterImage, Get<Image>(deck + "/Hero").sprite);
        var preview = Get<Image>(entry + "/mapImage").sprite;
        Assert.Equal((Red, White, Grey), (Pixel(preview, 0, 0), Pixel(preview, 2, 0), Pixel(preview, 1, 1)));
        Assert.Equal(new[] { "Recruit", "Knight" }, GameMenuController.current.aiSelection.options.Skip(1).Select(o => o.text));
        // The picks send deckchange 1, mapchange with the map file's whole JSON, and addai 1, the
        // id of the chosen hero.
        run.Do("click " + deck, "click " + entry, "set " + L + "AiPanel/AiSelection Knight", "wait 0.3");
        Assert.Equal(("Dragons", "isle", false), (Text(L + "DeckName"), Text(L + "MapName"), On(L + "DeckPanel") || On(L + "MapPanel")));
        Assert.Equal(new[] { "1", map, "1" }, Sent(run, "deckchange").Concat(Sent(run, "mapchange")).Concat(Sent(run, "addai")));
    }

    [Fact]
    public void MapChangeBuildsAJsonMapATextMapAndTheDefaultMap()
    {
        // The objects values give x, y and z first, and SHIP's FF0000 colours its second material
        // red; both are asserted below.
        string json = "{\"skybox\":2,\"map\":\"" + Png(3) + "\",\"color_map\":\"" + Png(1) + "\",\"objects\":{\"TREE\":\"1 0 2 0 90 0\",\"SHIP\":\"3 0 1 0 0 0 FF0000\"},\"platforms\":"
            + "{\"0,0\":\"P1B\\t1\",\"1,0\":\"P1B\",\"0,1\":\"P1A\",\"4,4\":\"P2B\\t1\",\"2,2\":\"B\",\"2,0\":\"C\",\"3,3\":\"C2\",\"5,5\":\"D\"}}";
        // Three mapchange packets follow one another: JSON, text map, and one with no parameter.
        // Each "expect deckchange" holds the next one until run.Pass sends that packet.
        using var run = Join(null, Me, Asked, "mapchange\t" + json.Replace("\\", "\\\\"), "expect deckchange", "mapchange\t0,0\\tP1B\\t1\t1,0\\tP2B\\t1", "expect deckchange", "mapchange");
        var mm = MapManager.current;
        PlayerStart one = mm.players[0];
        // A trailing 1 on a base field marks the king: P1B at 0,0 and P2B at 4,4 become the kings
        // at those positions. The other P1B and the P1A become player 1's two base platforms and
        // its one additional platform.
        Assert.Equal((2, 1, Vector3.zero, new Vector3(4, 0, 4), 1, 7), (one.playerPlatforms.Length, one.additionalPlatforms.Length, one.kingPlatform.transform.position,
            mm.players[1].kingPlatform.transform.position, mm.gamePlatforms.Length, mm.map_layout.Count));
        // The camera mount is expected to sit 3.5 units from the point 3 above the king, compared
        // to 3 decimal places.
        Assert.Equal(3.5f, Vector3.Distance(one.camMount.position, Vector3.up * 3), 3);
        var bases = Find("MapManager/Map/CaptureBases").GetComponentsInChildren<Platform>();
        Assert.Equal(new[] { Color.white, Color.blue }, bases.Select(b => b.GetComponentInChildren<SpriteRenderer>().color));
        var spawned = Find("MapObjects/Spawned").transform;
        Assert.Equal(new[] { "Platform(Clone)", "TREE", "SHIP" }, spawned.Cast<Transform>().Select(t => t.name));
        Assert.Equal((new Vector3(3, 0, 1), Color.red), (spawned.Find("SHIP").position, spawned.Find("SHIP").GetComponent<MeshRenderer>().materials[1].color));
        Assert.Equal(6, mm.polyMap.GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.Equal(MapObjects.current.skyboxes[2], Camera.main.GetComponent<Skybox>().material);
        // The text map puts the second player's king on P2B at 1,0 and hides the JSON map's mesh,
        // leaving a layout of 2 entries.
        run.Pass();
        Assert.Equal((new Vector3(1, 0, 0), false, 2), (mm.players[1].kingPlatform.transform.position, mm.polyMap.gameObject.activeSelf, mm.map_layout.Count));
        Assert.Equal(Color.blue, mm.players[1].kingPlatform.GetComponent<MeshRenderer>().materials[0].color);
        // With no parameter, the default map is shown, a 7-by-7 layout of 49 fields.
        run.Pass();
        Assert.True(On("MapManager/DefaultMap") && !On("MapManager/Map") && mm.map_layout.Count == 49);
    }

    [Fact]
    public void StartGameShowsTheBoardOfTheGivenPlayersFromTheOwnBase()
    {
        // setblocks and setmaxblocks give "3 / 5", setenergy and setmaxenergy give "2 / 4", and
        // the player order lists player 8 before player 7.
        using var run = Join(null, Me, Asked, "clientlist\t7\\t0\\tAnna\\t0\\t1\\t3\\tFalse\t8\\t1\\tBob\\t1\\t0\\t5\\tTrue", "setblocks\t3", "setmaxblocks\t5",
            "setenergy\t2", "setmaxenergy\t4", "spawnunit\t(3.00, 3.00)\tTrue\t2\t1", "startgame\t2");
        run.Do("wait 0.5");
        var p = MapManager.current.players;
        string g = "Canvas/GamePanel/";
        Assert.True(On(g) && !On(L) && Get<AudioSource>("Sound Source").isPlaying);
        Assert.Equal(new[] { "3 / 5", "2 / 4", "Bob", "Anna" }, new[] { "BuildCredits/Text", "EnergyBar/Text", "PlayerOrder/Player1/Name", "PlayerOrder/Player2/Name" }.Select(t => Text(g + t)));
        Assert.True(p[0].kingPlatform.gameObject.activeSelf && !p[2].kingPlatform.gameObject.activeSelf && !p[3].kingPlatform.useable);
        Assert.Equal(p[1].camMount.position, Camera.main.transform.position);
        var mini = MapManager.current.mini_map_image.sprite;
        // The minimap of the default map is 7 pixels wide, one per field.
        Assert.Equal((7, Blue, Grey, Black), (mini.texture.width, Pixel(mini, 6, 6), Pixel(mini, 0, 0), Pixel(mini, 3, 3)));
    }

    [Fact]
    public void AFailedSendReconnectsWithTheKeyAndSendsThePacket()
    {
        // "drop" comes after the key is sent, so the Player's next send to the game server fails.
        using var run = Join(null, Me, Asked, "reconnect_key\tK3Y", "drop");
        run.Do("send GameMenuController selectedDeckIndexChanged 1", "wait 0.5");
        var log = run.Server.Log.Where(r => r.Source == "game").Select(r => r.Name + " " + string.Join(" ", r.Params)).ToList();
        Assert.Equal("K3Y", GameMenuController.current.reconnect_key);
        // The regex asks for at least two digits with no leading zero after the key.
        Assert.Matches("^reconnect K3Y [1-9][0-9]+$", log[^2]);
        Assert.Equal("deckchange 1", log[^1]);
    }

    [Fact]
    public void LeavingClosesTheSocketAndGoesBackToTheMenu()
    {
        using var run = Join(null, Me, Asked, "chat\thello");
        run.Do("click " + L + "LeaveButton", "wait 1");
        // After leaving, the Player is back in the menu scene with no game socket, and the
        // server's last game lists no players.
        Assert.Equal(("menu", null, 0), (Scene, NetworkController.current.gamesocket, run.Server.Games.Last().Players));
    }
}

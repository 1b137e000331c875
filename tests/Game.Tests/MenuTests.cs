using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameRun;
using Server = ServerStandIn.Server;

public class MenuTests
{
    // Card folders as Updater.DoConvert writes them from the Server's cards.
    static void Cards()
    {
        // Reads the card data from the data folder next to the test assembly.
        var data = new ServerStandIn.GameData(Path.Combine(AppContext.BaseDirectory, "data"));
        // Each key names the tab field one place after it, since field 0 is the card's folder; "-"
        // marks a field written as an empty line.
        var keys = "name description card_type - - attack attack_range attack_angles defense movement_range movement_angles summon_energy - - ability - category".Split(' ');
        string since = "", line;
        // Pages through the cards: each request passes the last field of the previous line as
        // since, and the loop stops when the answer text is empty.
        while ((line = data.Answer("cards.php", new Dictionary<string, string> { ["mode"] = "load_single", ["since"] = since }).Item2).Length > 0)
        {
            var f = line.Split('\t');
            since = f[^1];
            // Line breaks inside a field are written as a literal \n; the image bytes are the
            // base64 text of field 4 after its first 22 characters.
            GameRun.Card(f[0], string.Join("\n", keys.Select((k, i) => k == "-" ? "" : k + " = " + f[i + 1].Replace("\r\n", "\\n"))),
                Convert.FromBase64String(f[4].Substring(22)));
        }
    }

    /// <summary>
    /// Seeding per run makes background placement and pack contents repeat between runs.
    /// </summary>
    static GameRun Menu() => new GameRun("menu", prepare: f => { Cards(); UnityEngine.Random.InitState(3); });
    // U: the main panel, M: the server browser, D: the deck editor, A: its amount panel, S: the shop.
    static string P(string s) => s.Replace("U:", "Canvas/Menu/MainPanel/").Replace("M:", "Canvas/Menu/MultiplayerPanel/")
        .Replace("A:", "D:AmountPanel/").Replace("D:", "Canvas/Menu/DeckPanel/").Replace("S:", "Canvas/Menu/ShopPanel/");
    static void Do(GameRun run, params string[] commands) => run.Do(commands.Select(P).ToArray());
    static GameObject Go(string path) => GameRun.Find(P(path));
    static string Text(string path) => GameRun.Text(P(path));
    static bool On(string path) => GameRun.On(P(path));
    static bool Usable(string path) => GameRun.Usable(P(path));
    /// <summary>
    /// Maps every component of type T under the path, in hierarchy order, to a string.
    /// </summary>
    static string[] Shown<T>(string path, Func<T, string> f) => Go(path).GetComponentsInChildren<T>().Select(f).ToArray();
    static string[] CardNames(string path) => Shown<CardObjectInMenu>(path, c => c.cardName.text + " " + c.amount.text);

    [Fact]
    public void ProfileKeepsTheNameAndTheButtonsLeave()
    {
        using var run = Menu();
        var mm = MainMenuController.current;
        // At start only the main panel shows, and the logged-in text is hidden.
        Assert.True(On("U:") && !On("M:") && !On("D:") && !On("S:") && !mm.logged_in_text.gameObject.activeSelf);
        Assert.Same(mm.nonSteamProfileImage, mm.profileImage.sprite);
        Assert.Equal("Player", mm.username_field.text);
        // Return stores the name in settings.ini, which is where the restart below reads it from.
        Do(run, "type U:Username Alice", "key Return");
        Assert.Contains("username = Alice", File.ReadAllText("settings.ini"));

        mm.showErrorPanel("oops");
        run.Player.Pace = false;
        // The error panel still shows at 14.9 seconds and is gone by 15.1.
        run.Do("wait 14.9");
        Assert.Equal("oops", Text("Canvas/Menu/ErrorPanel/Message"));
        run.Do("wait 0.2");
        Assert.False(mm.errorPanel.gameObject.activeSelf);

        run.Restart("menu");
        Assert.Equal("Alice", MainMenuController.current.username_field.text);
        // Each button starts from a fresh menu; Quit stays in the menu scene and sets the player's
        // Quit flag.
        foreach (var (act, scene) in new[] { ("click U:Singleplayer", "singleplayer"), ("click U:MapEditor", "mapeditor"), ("key Backslash", "development"), ("click U:Quit", "menu") })
        {
            run.Restart("menu");
            Do(run, act, "wait 0.1");
            Assert.Equal(scene, Scene);
        }
        Assert.True(run.Player.Quit);
    }

    [Fact]
    public void ServerBrowserListsFiltersAndJoins()
    {
        using var run = Menu();
        Do(run, "click U:Multiplayer", "wait 0.3");
        // Lists each entry's filter string and player count, with * when it needs a password.
        string Entries() => string.Join(", ", Shown<ServerEntry>("M:Servers", e => e.filter_string + " " +
            e.transform.Find("Playeramount").GetComponent<Text>().text + (e.transform.Find("RequirePassword").gameObject.activeSelf ? " *" : "")));
        Assert.Equal("Open Lobby 1 / 4, Private Room 2 / 4 *", Entries());
        // The filter ignores letter case: ROOM keeps Private Room.
        Do(run, "type M:Filter ROOM");
        Assert.Equal("Private Room 2 / 4 *", Entries());
        Do(run, "type M:Filter \"\"");
        Assert.Equal(2, Entries().Split(',').Length);

        Do(run, "click M:Servers/ServerEntry(Clone)#2/JoinButton");
        Assert.True(On("M:PasswordPanel"));
        // A join packet carries the player name, user id and MD5 of the password, and goes to that
        // room's port; the wrong password comes back as an error message.
        Do(run, "type M:PasswordPanel/Password nope", "click M:PasswordPanel/Join", "wait 0.3");
        var join = run.Server.Packets("join").Single();
        Assert.Equal(new[] { "Player", Userdata.current.userid, Server.Md5("nope") }, join.Params);
        Assert.Equal(run.Server.PortOf("Private Room"), join.Port);
        Assert.Equal(Misc("wrong_server_password", "wrong password"), Text("Canvas/Menu/ErrorPanel/Message"));

        // A room without a password gets a join with only name and user id.
        Do(run, "click M:Servers/ServerEntry(Clone)#1/JoinButton", "wait 0.3");
        join = run.Server.Packets("join").Last();
        Assert.Equal((2, run.Server.PortOf("Open Lobby")), (join.Params.Length, join.Port));
        Assert.Equal("game", Scene);
    }

    [Fact]
    public void HostingAsksTheMasterServerAndJoins()
    {
        using var run = Menu();
        // Hosting sends the server name, mode pvp and password hash to the master, then joins the
        // port it hands out.
        Do(run, "click U:Multiplayer", "click M:Host", "type M:HostPanel/Password hunter2", "click M:HostPanel/Host", "wait 0.5");
        Assert.Equal(new[] { "Player's Server", "pvp", Server.Md5("hunter2") }, run.Server.Log.Single(r => r.Source == "master").Params);
        Assert.Equal(run.Server.PortOf("Player's Server"), run.Server.Packets("join").Single().Port);
        Assert.Equal("game", Scene);

        run.Restart("menu");
        // With the master unreachable, hosting creates no stray object on the canvas.
        NetworkController.current.masterServerIp = "nohost.invalid";
        Do(run, "click U:Multiplayer", "click M:Host", "click M:HostPanel/Host", "wait 0.5");
        Assert.Null(GameRun.Find("Canvas/New Game Object"));
    }

    [Fact]
    public void DeckEditorEditsRenamesAndSaves()
    {
        using var run = Menu();
        Do(run, "click U:Decks", "wait 0.4");
        // The collection lists every owned card by name with its owned amount.
        Assert.Equal(new[] { "Fire Drake x3", "Fireball x2", "Goblin Scout x4", "Healing Light x2", "Knight Commander x1", "Mirror Trap x1",
            "Recruit x1", "Shadow Cat x2", "Spike Pit x2" }, CardNames("D:Cards"));
        var all = CardManager.current.all_cards;
        // One button per deck, each showing the hero image of a card from all_cards.
        Assert.Equal(new[] { "Starter", "Dragons" }, Shown<Button>("D:Decks", b => b.GetComponentInChildren<Text>().text));
        Assert.Equal(new[] { all[0].MonsterImage, all[1].MonsterImage }, Go("D:Decks").GetComponentsInChildren<Image>().Where(i => i.name == "Hero").Select(i => i.sprite));

        Do(run, "click D:Decks/DeckEntry(Clone)#2", "wait 0.1");
        Assert.Equal(new[] { "Knight Commander x1", "Fire Drake x2", "Healing Light x1", "Mirror Trap x1" }, CardNames("D:DeckCards"));
        // Adds one Shadow Cat, lowers Fire Drake from 2 to 1, removes Mirror Trap with amount 0,
        // then renames the deck Cats.
        Do(run, "click D:Cards/Card(Clone)#8", "type A:Amount 1", "click A:OK", "click D:Cards/Card(Clone)#1",
            "set A:Slider 1", "click A:OK", "click D:Cards/Card(Clone)#6", "set A:Slider 0",
            "click A:OK", "click D:Rename", "type D:RenamePanel/Name Cats", "click D:RenamePanel/OK", "wait 0.1");
        var cats = new[] { "Knight Commander x1", "Fire Drake x1", "Healing Light x1", "Shadow Cat x1" };
        Assert.Equal(cats, CardNames("D:DeckCards"));

        // Saved: another deck is shown at once. Changed: another deck asks first and saves them as the deck they belong to.
        Do(run, "click D:Save", "wait 0.3", "click D:Decks/DeckEntry(Clone)#1", "wait 0.1");
        // deckdata is tab-separated and starts with the deck's number and new name.
        Assert.Equal("1\tCats\t1\t1\t2\t1\t6\t1\t3\t1", run.Server.Requests("savedeck.php").Single().Field("deckdata"));
        Assert.False(On("D:SavePanel"));
        // An unsaved change makes switching decks ask through SavePanel; Save stores the deck
        // being edited (Starter, number 0) and then shows the chosen one.
        Do(run, "click D:Cards/Card(Clone)#3", "set A:Slider 2", "click A:OK", "click D:Decks/DeckEntry(Clone)#2", "wait 0.1");
        Assert.True(On("D:SavePanel"));
        Do(run, "click D:SavePanel/Save", "wait 0.3");
        Assert.Equal("0\tStarter\t0\t1\t4\t2\t2\t1\t5\t1\t7\t1", run.Server.Requests("savedeck.php")[1].Field("deckdata"));
        Assert.Equal(cats, CardNames("D:DeckCards"));
        // A failed save still shows the chosen deck; an empty card list is told.
        using var none = new Server("none", 0, 0, new string[0]) { Output = null };
        none.Start();
        NetworkController.current.serverListUrl = none.Url;
        Do(run, "click D:Cards/Card(Clone)#1", "set A:Slider 2", "click A:OK", "click D:Decks/DeckEntry(Clone)#1", "wait 0.1", "click D:SavePanel/Save", "wait 0.3");
        // Even though the save fails, the chosen deck is shown, with its 5 cards.
        Assert.Equal(5, CardNames("D:DeckCards").Length);

        Do(run, "click D:Monsters", "type D:Search fire", "wait 0.3");
        Assert.Equal(new[] { "Fireball x2" }, CardNames("D:Cards"));
        // Reopening the deck editor with the failing server shows the error panel and hides the
        // loading panel.
        Do(run, "click D:Back", "click U:Decks", "wait 0.3");
        Assert.True(On("Canvas/Menu/ErrorPanel") && !On("Canvas/Menu/LoadingPanel"));
    }

    [Fact]
    public void AmountPanelOffersOnlyTheOwnedCardsOfAChosenDeck()
    {
        using var run = Menu();
        Do(run, "click U:Decks", "wait 0.4", "click D:Cards/Card(Clone)#8");
        // With no deck chosen, clicking a card does not open the amount panel.
        Assert.False(On("D:AmountPanel"));
        Do(run, "click D:Decks/DeckEntry(Clone)#2", "click D:Cards/Card(Clone)#8");
        var slider = Go("A:Slider").GetComponent<Slider>();
        // The slider's maximum is the owned count (Shadow Cat x2) and its value is the amount
        // already in the deck, here 0.
        Assert.Equal((2f, 0f), (slider.maxValue, slider.value));
        Assert.Equal(Misc("ability") + ": " + Misc("ability.TELEPORT.desc"), Text("A:Ability/Detail"));
        // A typed amount above the maximum is clamped to it, and the slider follows.
        Do(run, "type A:Amount 7");
        Assert.Equal(("2", 2f), (Go("A:Amount").GetComponent<InputField>().text, slider.value));
        Do(run, "click A:Cancel", "click D:Cards/Card(Clone)#1");
        // Fire Drake: 3 owned, 2 in the deck; a card without an ability hides the ability row.
        Assert.Equal((3f, 2f, false), (slider.maxValue, slider.value, On("A:Ability")));
    }

    [Fact]
    public void CardShopBuysAndOpensPacksAndKeepsTheirImages()
    {
        using var run = Menu();
        Do(run, "click U:Shop", "wait 0.4");
        Assert.Equal("500", Text("S:Coins"));
        Assert.Equal(new[] { "Starter Pack x1", "Dragon Pack x0" }, Shown<CardPack>("S:Packs", p => p.nameText.text + " " + p.amountText.text));
        // The first load writes pack images to data/packs but no checksum file, and the pack
        // display stays hidden.
        Assert.True(File.Exists("data/packs/2.png") && !File.Exists("data/packs/check.sum") && !On("S:PackDisplay"));

        Do(run, "click S:Packs/Pack(Clone)#2");
        Assert.Equal(new[] { "Knight Commander ", "Fire Drake ", "Healing Light ", "Mirror Trap " }, CardNames("S:PackDisplay/Cards"));
        Assert.True(Usable("S:PackDisplay/Buy") && !Usable("S:PackDisplay/Open"));
        // Two buys spend all 500 coins; after that Buy is disabled and Open enabled.
        Do(run, "click S:PackDisplay/Buy", "wait 0.3", "click S:PackDisplay/Buy", "wait 0.3");
        Assert.Equal(("0", "x2"), (Text("S:Coins"), Text("S:Packs/Pack(Clone)#2/amountText")));
        Assert.True(!Usable("S:PackDisplay/Buy") && Usable("S:PackDisplay/Open"));

        Do(run, "click S:PackDisplay/Open", "wait 0.3");
        Assert.True(On("S:RevealPanel") && Text("S:PackDisplay/Pack/amountText") == "x1");
        var reveals = Go("S:RevealPanel/Cards").GetComponentsInChildren<CardReveal>();
        // Three of the revealed cards lie face down and belong to the pack's card ids.
        Assert.Equal(3, reveals.Count(r => r.back.activeSelf && new[] { 1, 2, 6, 8 }.Contains(r.GetComponentInChildren<CardObjectInMenu>().deckcard.card_id)));
        Do(run, "click S:RevealPanel/RevealAll");
        Assert.DoesNotContain(reveals, r => r.back.activeSelf);
        Do(run, "click S:RevealPanel/Close");
        Assert.False(On("S:RevealPanel"));

        // The second load keeps the images' checksum; later ones read the images from their files.
        Do(run, "click S:Back", "click U:Shop", "wait 0.4");
        // The second load stores the server's image hash in check.sum.
        Assert.Equal(run.Server.Data.Answer("packs.php", new Dictionary<string, string> { ["hash"] = "true" }).Item2, File.ReadAllText("data/packs/check.sum"));
        // Overwrites a pack image with a 5 by 5 blank; the next load asks without images and uses
        // the file, so the sprite is 5 wide.
        File.WriteAllBytes("data/packs/1.png", ServerStandIn.Png.Blank(5, 5, 0xFFFFFFFF));
        Do(run, "click S:Back", "click U:Shop", "wait 0.4");
        Assert.Equal("false", run.Server.Requests("packs.php").Last().Field("load_images"));
        Assert.Equal(5, Go("S:Packs/Pack(Clone)").GetComponent<CardPack>().packImage.sprite.texture.width);
    }

    [Fact]
    public void SettingsSetVolumesHealthBarsCameraSpeedsAndQuality()
    {
        using var run = Menu();
        // A spare unit in the scene shows whether the health bar setting reaches existing units.
        var unit = UnityEngine.Object.Instantiate(MainMenuController.current.playerUnitPrefab).GetComponent<PlayerUnit>();
        unit.unit_id = 2;
        Do(run, "click U:Settings");
        foreach (var (slider, value) in new[] { ("Music", "40"), ("Sound", "70"), ("HealthBar", "150"), ("CameraSpeed", "1.237"), ("ZoomSpeed", "2.5"), ("Quality", "Low") })
            Do(run, "set Canvas/Menu/SettingsPanel/" + slider + " " + value);
        var u = Userdata.current;
        // Camera speed is kept to two decimals (1.237 becomes 1.24), and Low is quality level 1.
        Assert.Equal((40, 70, 150, 1.24f, 2.5f), (u.volume_music, u.volume_sound, u.healthBarSize, u.camMovementSpeed, u.camZoomSpeed));
        // Volumes apply as fractions of 100 and the health bar size as a scale: 150 gives 1.5.
        Assert.Equal((0.4f, 0.7f, 1.5f, 1), (Go("Music").GetComponent<AudioSource>().volume, Go("Sound").GetComponent<AudioSource>().volume,
            unit.healthBar.localScale.y, QualitySettings.GetQualityLevel()));

        // After a restart every value, including the quality dropdown, is read back from the saved
        // settings.
        run.Restart("menu");
        Do(run, "click U:Settings");
        u = Userdata.current;
        Assert.Equal((40, 70, 150, 1.24f, 2.5f, 1), (u.volume_music, u.volume_sound, u.healthBarSize, u.camMovementSpeed, u.camZoomSpeed, Go("Canvas/Menu/SettingsPanel/Quality").GetComponent<Dropdown>().value));
    }

    [Fact]
    public void MenuBackgroundBuildsItsMapAndPutsMonstersOnSomePlatforms()
    {
        using var run = Menu();
        run.Do("wait 0.1");
        Assert.Equal(256, Go("Background/Terrain").GetComponent<MeshFilter>().sharedMesh.vertexCount);
        Assert.NotNull(Go("Background/Terrain").GetComponent<MeshRenderer>().sharedMaterial.GetTexture("_MainTex"));
        // With the seed set in Menu, the background objects always land at these positions with
        // these colours.
        Assert.Equal(new[] { "TREE (4, 0, 5) FFFFFF", "TREE (-5, 0, 4) FFFFFF", "ROCK (5, 0, -3) 808080" }, Shown<MapObject>("Background",
            o => o.name + " " + o.transform.position.ToString("F0") + " " + ColorUtility.ToHtmlStringRGB(o.GetColor())));
        var units = Go("Background").GetComponentsInChildren<PlayerUnit>();
        Assert.NotEmpty(units);
        // Each unit shows the monster image of the card its unit_id points to.
        Assert.All(units, pu => Assert.Same(CardManager.current.all_cards[pu.unit_id].MonsterImage, pu.monsterImage.sprite));
        Assert.True(On("Background/Platform0") && On("Background/Platform7"));
    }
}

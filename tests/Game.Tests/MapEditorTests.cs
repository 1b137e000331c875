using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameRun;

public class MapEditorTests
{
    /// <summary>
    /// Reads the controller's static current instance on every use, so after a scene load or map
    /// load it refers to whatever editor the running scene holds.
    /// </summary>
    static MapEditorController Ed => MapEditorController.current;
    static string P(int i) => "mapHolder/Platform(Clone)#" + i; // 3 x 3: #1 is -1,-1, #2 -1,0 ... #9 1,1
    /// <summary>
    /// Builds one mouse command: button b on the first platform, then, when more numbers follow, a
    /// 0.04 value and the remaining platform paths. For example Mouse(0, 1, 2, 3) gives "mouse
    /// mapHolder/Platform(Clone)#1 0 0.04 mapHolder/Platform(Clone)#2 mapHolder/Platform(Clone)#3",
    /// a left drag over three platforms.
    /// </summary>
    static string Mouse(int b, params int[] ps) => "mouse " + P(ps[0]) + " " + b + (ps.Length > 1 ? " 0.04 " + string.Join(" ", ps.Skip(1).Select(P)) : "");
    static string Tool(string state) => "click mapToolPanel/" + state;
    static EditorPlatform Plat(int i) => Find(P(i)).GetComponent<EditorPlatform>();
    static string Field(string path) => Find(path).GetComponent<InputField>().text;
    static string Rgb(Color c) => ColorUtility.ToHtmlStringRGB(c);
    /// <summary>
    /// Compares within 1e-4 rather than exactly, since positions and scales come out of float
    /// arithmetic.
    /// </summary>
    static void Near(Vector3 a, Vector3 b) => Assert.True(Vector3.Distance(a, b) < 1e-4f);

    /// <summary>
    /// The caller owns the returned run and must dispose it; the map name is what the save tests
    /// expect as the file name.
    /// </summary>
    static GameRun NewMap(string name = "Duel")
    {
        var run = new GameRun("mapeditor");
        run.Do("click Menu/NewButton", "set widthSlider 3", "set heightSlider 3",
            "set borderSlider 2", "type mapNameField " + name, "click CreateButton");
        return run;
    }

    /// <summary>
    /// Gives each player one base with its start point, on opposite corners, which is the least a
    /// map needs before it can be saved.
    /// </summary>
    static void TwoPlayers(GameRun run) => run.Do(Tool("P1B"), Mouse(0, 1), Tool("P2B"), Mouse(0, 9));

    [Fact]
    public void CreateLaysGridAndTerrainAndAsksBeforeDroppingChanges()
    {
        using var run = new GameRun("mapeditor");
        run.Do("click Menu/NewButton", "set widthSlider 3", "set heightSlider 2", "set borderSlider 2");
        // A width of 3 and a height of 2 give a grid centred on the origin: x runs from -1 to 1
        // and z from -1 to 0, listed column by column.
        Assert.Equal("-1,-1 -1,0 0,-1 0,0 1,-1 1,0", string.Join(" ", Ed.platforms.Select(p => p.transform.position.x + "," + p.transform.position.z)));
        Near(new Vector3(0.5f, 0, 0.4f), Ed.borderPreview.localScale);
        run.Do("click CreateButton");
        var land = Ed.detailedMap;
        // Size plus border on each axis: 3 + 2 = 5 by 2 + 2 = 4 heightmap pixels, and the terrain
        // mesh has one vertex per pixel, 5 x 4 = 20.
        Assert.Equal((5, 4, 20), (land.heightmap.width, land.heightmap.height, land.GetComponent<MeshFilter>().sharedMesh.vertexCount));
        Assert.True(On("mapToolPanel"));

        // Once a platform is painted, New no longer opens the create panel directly but asks
        // through newOverridePanel first.
        run.Do(Mouse(0, 1), "click Menu/NewButton");
        Assert.True(On("newOverridePanel") && !On("createPanel"));
        run.Do("click newOverridePanel/YesButton");
        Assert.True(On("createPanel"));

        // The rest: skybox, pause panel, main menu.
        run.Do("click CreateButton", "click mapSettingsPanel/Skybox2", "click Menu/PauseButton");
        Assert.Same(MapObjects.current.skyboxes[2], Camera.main.GetComponent<Skybox>().material);
        Assert.True(On("pausePanel"));
        // The wait gives the scene switch time to finish before Scene is read.
        run.Do("click pausePanel/MainMenuButton", "wait 0.1");
        Assert.Equal("menu", Scene);
    }

    [Fact]
    public void PaintingSetsStatesStartsFlagsAndErases()
    {
        using var run = NewMap();
        run.Do(Tool("P1B"));
        Assert.Equal(PlatformState.P1B, Ed.currentBuildState);
        // Choosing a tool sets the build state and tints the tool's label with that team's colour.
        Assert.Equal(Ed.team_colors[0], Find("mapToolPanel/P1B/Text").GetComponent<Text>().color);
        // A drag paints every platform it passes as a player 1 base, but none of them becomes the
        // start point.
        run.Do(Mouse(0, 1, 2, 3));
        foreach (int i in new[] { 1, 2, 3 })
            Assert.Equal((PlatformState.P1B, false, Ed.team_colors[0]), (Plat(i).platformState, Plat(i).isLeaderSpawn, Plat(i).GetComponent<MeshRenderer>().sharedMaterial.color));
        // Clicking a platform that already holds this player's base makes it the start point,
        // marked by a Crown child.
        run.Do(Mouse(0, 2));
        Assert.True(Plat(2).isLeaderSpawn);
        Assert.Equal("Crown(Clone)", Plat(2).transform.GetChild(0).name);
        // A player has only one start point: setting it on 3 clears it from 2 and removes the
        // crown there.
        run.Do(Mouse(0, 3));
        Assert.True(Plat(3).isLeaderSpawn && !Plat(2).isLeaderSpawn);
        Assert.Equal(0, Plat(2).transform.childCount);

        // The C2 tool adds a sprite child tinted with team 2's colour.
        run.Do(Tool("C2"), Mouse(0, 5));
        Assert.Equal(Ed.team_colors[1], Plat(5).GetComponentInChildren<SpriteRenderer>().color);
        // The right button resets a platform to UB and removes its children, here the crown.
        run.Do(Mouse(1, 3));
        Assert.Equal((PlatformState.UB, 0), (Plat(3).platformState, Plat(3).transform.childCount));
    }

    [Fact]
    public void SaveWritesTheMapAndOverwritesOnlyWhenConfirmed()
    {
        using var run = NewMap();
        TwoPlayers(run);
        // Also paints a plain B platform and places a ship with the green channel set to 0, so its
        // colour saves as FF00FF.
        run.Do(Tool("B"), Mouse(0, 5), "click Menu/ObjectsButton", "set categoryDropdown SHIPS",
            "set valueG 0", "click Catalogue/SHIPS_Ship", Mouse(0, 4), "click Menu/SaveButton");
        string file = Path.Combine(run.Folder, "maps", "Duel.map");
        var map = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
        // Joins the string form of each named top-level property with "|", in the order given.
        string Values(string keys) => string.Join("|", keys.Split(' ').Select(k => map.GetProperty(k).ToString()));
        Assert.Equal("Duel|3|3|2|1", Values("name width height border skybox"));
        Assert.Equal("1000|200|5|5,4,3,2,1|10|8|1|6", Values("max_energy energy_per_round max_build_credits build_credtis_per_round max_gem_credits max_cards_in_hand draw_cards_per_round cards_at_start"));
        // Platforms are keyed by "x,z"; a base that is its player's start point carries a tab and
        // 1, and platforms left unpainted are not written at all.
        Assert.Equal(new[] { "-1,-1=P1B\t1", "0,0=B", "1,1=P2B\t1" }, map.GetProperty("platforms").EnumerateObject().Select(p => p.Name + "=" + p.Value));
        var ship = Find("mapObjectParent/SHIP").transform.position;
        // The objects value prints as {"SHIP": "..."}, so splitting on quotes puts the entry's
        // text at index 3: position, rotation, then colour hex.
        Assert.Equal(ship.x + " " + ship.y + " " + ship.z + " 0 0 0 FF00FF", Values("objects").Split('"')[3]);
        // Both terrain textures are stored as base64 PNG text.
        Assert.All(new[] { "map", "color_map" }, k => Assert.StartsWith("iVBORw0KGgo", map.GetProperty(k).GetString()));

        // Saving again under the same name asks through savingPanel; the file keeps its old
        // content until Yes is clicked.
        run.Do("click Menu/PlatformsButton", Tool("D"), Mouse(0, 6), "click Menu/SaveButton");
        Assert.True(On("savingPanel"));
        Assert.DoesNotContain("\"0,1\"", File.ReadAllText(file));
        run.Do("click savingPanel/YesButton");
        Assert.Contains("\"0,1\": \"D\"", File.ReadAllText(file));
        Assert.Equal("Duel has been saved!", Ed.successText.text);
    }

    [Fact]
    public void SaveRefusesBasesWithoutStartAndSinglePlayerMaps()
    {
        using var run = NewMap();
        // Dragging over two platforms paints bases but sets no start point, so the save is
        // refused.
        run.Do(Tool("P1B"), Mouse(0, 1, 2), "click Menu/SaveButton");
        Assert.Equal("Please set a start point for player 1.", Ed.errorText.text);
        // The second click on 1 sets player 1's start; player 2 then has bases without a start.
        run.Do(Mouse(0, 1), Tool("P2B"), Mouse(0, 8, 9), "click Menu/SaveButton");
        Assert.Equal("Please set a start point for player 2.", Ed.errorText.text);
        // The right drag clears both player 2 bases, leaving one player.
        run.Do(Mouse(1, 8, 9), "click Menu/SaveButton");
        Assert.Equal("Please add at least 2 players.", Ed.errorText.text);
        // None of the refused saves wrote a map file anywhere under the run's folder.
        Assert.Empty(Directory.GetFiles(run.Folder, "*.map", SearchOption.AllDirectories));
    }

    /// <summary>
    /// Returns a 5 by 5 PNG as base64 text, the form a saved map uses for its terrain images; only
    /// pixel 2,2 is set to the given colour.
    /// </summary>
    static string Png(Color color)
    {
        var t = new Texture2D(5, 5);
        t.SetPixel(2, 2, color);
        return Convert.ToBase64String(t.EncodeToPNG());
    }

    /// <summary>
    /// Finds the list entry whose first Text matches name and clicks its button; the index is
    /// 0-based here, so 1 is added to match the #n path numbering.
    /// </summary>
    static string Entry(string name, string button) => "click MapEntry(Clone)#" +
        (Enumerable.Range(0, Ed.mapEntryList.childCount).First(i => Ed.mapEntryList.GetChild(i).GetComponentInChildren<Text>().text == name) + 1) + "/" + button;

    [Fact]
    public void LoadListsRestoresOldTextMapsAndDeletes()
    {
        // Before the scene starts, writes one JSON map that gives some numbers as strings and
        // omits several keys, and one map in the older tab-separated text form.
        using var run = new GameRun("mapeditor", prepare: folder =>
        {
            Directory.CreateDirectory(Path.Combine(folder, "maps"));
            // Written with single quotes for readability; the final Replace turns them into double
            // quotes so the text is valid JSON.
            File.WriteAllText(Path.Combine(folder, "maps", "Alpha.map"), ("{'name': 'Alpha Map', 'width': 3, 'height': 3, 'border': 2, 'max_energy': '500', 'build_credtis_per_round': '3,2', " +
                "'max_gem_credits': '4', 'skybox': 2, 'objects': {'SHIP': '0.1 0.3 -0.9 0 45 0 FF00FF'}, 'platforms': {'-1,-1': 'P1B\\t1', " +
                "'0,0': 'C', '1,1': 'P2B\\t1'}, 'map': '" + Png(new Color(0.4f, 0.4f, 0.4f)) + "', 'color_map': '" + Png(Color.green) + "'}").Replace('\'', '"'));
            File.WriteAllText(Path.Combine(folder, "maps", "Old.map"), "0,0\tP1B\t1\n1,0\tP2B\n");
        });
        run.Do("click Menu/LoadButton");
        // The list shows file names, not the name stored inside the map: "Alpha", not "Alpha Map".
        Assert.Equal("Alpha Old", string.Join(" ", Ed.mapEntryList.GetComponentsInChildren<Text>().Where(t => t.name == "Name").Select(t => t.text).OrderBy(s => s)));
        run.Do(Entry("Alpha", "LoadButton"), "wait 0.1");
        // The display and the edit field take the stored name, while the name field takes the file
        // name.
        Assert.Equal("Alpha Map|Alpha Map|Alpha", Ed.mapNameDisplay.text + "|" + Ed.editMapNameField.text + "|" + Ed.mapNameField.text);
        // Missing energy_per_round falls back to 200, and the comma list "3,2" shows one value per
        // line.
        Assert.Equal("500|200|3\n2|4", Ed.maxEnergy.text + "|" + Ed.energyPerRound.text + "|" + Ed.buildCreditsPerRound.text + "|" + Ed.maxSpawnGems.value);
        Assert.Same(MapObjects.current.skyboxes[2], Camera.main.GetComponent<Skybox>().material);
        Assert.True(Plat(1).isLeaderSpawn && Plat(9).isLeaderSpawn && Plat(5).platformState == PlatformState.C);
        var ship = Find("mapObjectParent/SHIP").GetComponent<MapObject>();
        Assert.Equal(("FF00FF", 45f), (Rgb(ship.GetColor()), Mathf.Round(ship.transform.eulerAngles.y)));
        // The grey of 0.4 reads back as 0.4 x 255 = 102 in the red channel.
        Assert.Equal(102, ((Color32)Ed.detailedMap.heightmap.GetPixel(2, 2)).r);
        Assert.Equal("00FF00", Rgb(Ed.detailedMap.colormap.GetPixel(2, 2)));

        run.Do("click Menu/LoadButton");
        run.Do(Entry("Old", "LoadButton"), "wait 0.1");
        // The old text form gives no map size and loads into 441 platforms; its first line makes a
        // player 1 base with start at the origin, and its second a player 2 base without one.
        Assert.Equal(441, Ed.platforms.Count);
        var start = Ed.platforms.Single(p => p.transform.position == Vector3.zero);
        Assert.True(start.platformState == PlatformState.P1B && start.isLeaderSpawn);
        Assert.Equal(PlatformState.P2B, Ed.platforms.Single(p => p.transform.position == Vector3.right).platformState);
        Assert.Equal("Old", Ed.mapNameDisplay.text);

        run.Do("click Menu/LoadButton");
        run.Do(Entry("Old", "DeleteButton"));
        // Delete first asks for confirmation with the map name in quotes, and Yes removes only
        // that file.
        Assert.Equal("Do you really want to delete the map \"Old\"?", Text("deletePanel/Text"));
        run.Do("click deletePanel/YesButton");
        Assert.Equal(new[] { "Alpha.map" }, Directory.GetFiles(Path.Combine(run.Folder, "maps")).Select(Path.GetFileName));
    }

    [Fact]
    public void ShareSendsTheMapAndLoadsItBackByCode()
    {
        using var run = NewMap("Shared");
        TwoPlayers(run);
        run.Do("click Menu/ShareButton", "click shareConfirm/ShareButton");
        // Share waits for the server reply, so the test polls until the completed panel shows the
        // code.
        run.Until(() => On("sharePanel/shareCompleted"));
        string code = Field("shareCompleted/Code");
        Assert.Matches("^[A-Z0-9]{6}$", code);
        // The map goes to the server as its JSON text in the map_code field.
        Assert.Contains("\"name\": \"Shared\"", run.Server.Requests("sharemap.php").Single().Field("map_code"));

        // Painting D on platform 5 makes a visible change, so the wait below knows the shared map
        // has loaded once 5 is back to UB.
        run.Do("click shareCompleted/CloseButton", Tool("D"), Mouse(0, 5), "type shareCode " + code, "key Return");
        run.Until(() => Plat(5).platformState == PlatformState.UB);
        run.Do("wait 0.1");
        Assert.True(Plat(1).isLeaderSpawn && Plat(9).isLeaderSpawn);
        // After a successful load the code field is cleared.
        Assert.Equal("Shared|", Ed.mapNameField.text + "|" + Field("shareCode"));

        run.Do("type shareCode ZZZZZZ", "key Return");
        run.Until(() => Field("shareCode") != "ZZZZZZ");
        // For a code the server does not know, the reply text replaces the field's content.
        Assert.Equal("unknown share code", Field("shareCode"));
    }

    [Fact]
    public void TerrainToolRaisesLowersCopiesAndColoursByHeight()
    {
        using var run = NewMap();
        var land = Ed.detailedMap;
        // Heightmap pixels are grey, so grayscale gives the height as 0 to 1.
        float H(int x, int z) => land.heightmap.GetPixel(x, z).grayscale;
        string Colour() => Rgb(land.colormap.GetPixel(2, 2));
        var mesh = land.GetComponent<MeshFilter>().sharedMesh;
        // Holds the left button on the terrain for 0.1 seconds with strength 20, brush size 2 and
        // max height 255.
        run.Do("click Menu/TerrainButton", "set sliderToolStrength 20", "set sliderToolSize 2",
            "set sliderMaxHeight 255", "mouse LowPolyEditor 0 0.1");
        Assert.InRange(H(2, 2), 0.15f, 0.25f);
        // The brush raises the diagonal neighbour 1,1 by the same amount but leaves 0,2, two
        // pixels away, at 0.
        Assert.Equal((H(2, 2), 0f), (H(1, 1), H(0, 2)));
        Assert.Equal("00FF00", Colour());
        // Vertices follow the 5-wide grid row by row, so pixel 2,2 is vertex 2 x 5 + 2 = 12, and
        // its y is the height scaled by 20.
        Assert.Equal(H(2, 2) * 20, land.GetComponent<MeshFilter>().sharedMesh.vertices[12].y, 3);
        // The earlier mesh now compares equal to null, as destroyed Unity objects do: each edit
        // builds a new mesh.
        Assert.True(mesh == null);

        // A longer raise changes the colour to the higher band; button 2 copies the height under
        // the cursor into the max height slider.
        run.Do("mouse LowPolyEditor 0 0.3", "mouse LowPolyEditor 2");
        Assert.Equal("CBCBCB", Colour());
        Assert.InRange(Ed.sliderMaxHeight.value, H(2, 2) * 255 - 1, H(2, 2) * 255);

        // With max height 100, raising stops exactly at 100 in the red channel.
        run.Do("set sliderMaxHeight 100", "mouse LowPolyEditor 0");
        Assert.Equal(100, ((Color32)land.heightmap.GetPixel(2, 2)).r);
        // The right button lowers; the height reaches 0 and the colour returns to the lowest band.
        run.Do("mouse LowPolyEditor 1 0.3");
        Assert.Equal((0f, "986633"), (H(2, 2), Colour()));
    }

    [Fact]
    public void ObjectToolSpawnsMovesTurnsPlacesPaintsAndDeletes()
    {
        using var run = NewMap();
        run.Do("click Menu/ObjectsButton", "set categoryDropdown SHIPS");
        // The category dropdown shows only that category's catalogue entries.
        Assert.True(On("Catalogue/SHIPS_Boat") && !On("Catalogue/BUILDING_House"));
        // R turns the held object 45 degrees before the click places it; placing leaves nothing
        // selected.
        run.Do("click Catalogue/SHIPS_Ship", "wait 0.04", "key R", Mouse(0, 1));
        var ship = Find("mapObjectParent/SHIP").GetComponent<MapObject>();
        Assert.Null(MapObject.current_selected);
        Assert.Equal(45f, ship.transform.eulerAngles.y, 3);
        // Placed at platform 1 (-1,-1) with an offset of 0.1, 0.3, -0.1; the move to platform 9
        // (1,1) keeps the same offset, giving 1.1, 0.3, 0.9.
        Near(new Vector3(-0.9f, 0.3f, -1.1f), ship.transform.position);

        run.Do("mouse mapObjectParent/SHIP 0");
        Assert.Same(ship, MapObject.current_selected);
        run.Do(Mouse(0, 9));
        Assert.Null(MapObject.current_selected);
        Near(new Vector3(1.1f, 0.3f, 0.9f), ship.transform.position);

        // In Colorize mode a click paints the object with the current colour instead of selecting
        // it; red 0 turns FFFFFF into 00FFFF.
        run.Do("click Colorize", "set valueR 0", "mouse mapObjectParent/SHIP 0");
        Assert.Equal("00FFFF", Rgb(ship.GetColor()));
        Assert.Null(MapObject.current_selected);

        // With the platform tool active, objects turn see-through (second material alpha 0.3, mode
        // 2) and their colliders are off; switching back to the object tool restores alpha and
        // mode.
        run.Do("click Menu/PlatformsButton");
        var wool = ship.GetComponent<MeshRenderer>().sharedMaterials[1];
        Assert.Equal((0.3f, 2f, false), (wool.color.a, wool.GetFloat("_Mode"), ship.GetComponent<BoxCollider>().enabled));
        run.Do("click Menu/ObjectsButton");
        Assert.Equal((1f, 0f), (wool.color.a, wool.GetFloat("_Mode")));
        // The right button on an object deletes it.
        run.Do("mouse mapObjectParent/SHIP 1");
        Assert.Null(Find("mapObjectParent/SHIP"));
    }
}

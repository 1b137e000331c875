// Stand-in for the game's "mapeditor" scene file: panels, tools, platform/crown/flag prefabs, terrain, object catalogue, camera.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Kind = MapObjects.MapObjectElement.MapObjectType;
using K = SceneKit;

public static class MapEditorScene
{
    public static void Build()
    {
        var sky = K.MainCamera(new Vector3(0, 25, 0), new Vector3(90, 0, 0)).gameObject.AddComponent<Skybox>();
        var ui = K.Canvas().transform;
        var go = K.Obj("MapEditor");
        go.SetActive(false);
        var c = go.AddComponent<MapEditorController>();
        c.team_colors = new[] { Color.red, Color.blue, Color.green, Color.yellow };
        c.mapHolder = K.Obj("mapHolder").transform;
        c.mapObjectParent = K.Obj("mapObjectParent").transform;
        c.borderPreview = K.Obj("borderPreview", null, typeof(MeshRenderer)).transform;
        c.emptyField = Mat("Empty", new Color(1, 1, 1, 0.25f));
        c.playerBase = Mat("PlayerBase", Color.white);
        c.buildField = Mat("BuildField", new Color(0.55f, 0.4f, 0.25f));
        c.decoField = Mat("DecoField", new Color(0.3f, 0.55f, 0.25f));
        c.platformPrefab = K.Prefab("Platform", typeof(MeshRenderer), typeof(BoxCollider), typeof(EditorPlatform));
        c.crownObject = K.Prefab("Crown", typeof(MeshRenderer), typeof(BossLife));
        K.Obj<TextMesh>("Life", c.crownObject.transform);
        c.flagObject = K.Prefab("Flag", typeof(SpriteRenderer));
        c.flagObject.GetComponent<SpriteRenderer>().sprite = K.BlankSprite();

        var land = K.Obj("LowPolyEditor", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider), typeof(LowPolyTerrain), typeof(LowPolyEditor));
        land.GetComponent<MeshRenderer>().sharedMaterial = Mat("Terrain", Color.white);
        c.detailedMap = land.GetComponent<LowPolyEditor>();
        c.detailedMap.selectionMaterial = K.NewMaterial();

        c.errorText = K.Text("errorText", ui);
        c.successText = K.Text("successText", ui);
        c.mapNameDisplay = K.Text("mapNameDisplay", ui);
        c.shareCode = K.Input("shareCode", ui);
        var bar = K.Panel("Menu", ui).transform;
        Btn(bar, "NewButton", () => c.showCreatePanel(false), "new_map");
        Btn(bar, "LoadButton", c.showLoadingPanel, "load");
        Btn(bar, "SaveButton", () => c.saveMap(false), "save");
        Btn(bar, "ShareButton", c.showSharePanel, "share");
        Btn(bar, "PauseButton", c.togglePausePanel, "settings");
        c.mapTool = Tool(bar, "PlatformsButton", c.useMapTool, "platforms", "mapTool");
        c.terrainTool = Tool(bar, "TerrainButton", c.useTerrainTool, "terrain", "terrainTool");
        c.objectTool = Tool(bar, "ObjectsButton", c.useObjectTool, "objects", "objectTool");

        c.loadingPanel = Panel("loadingPanel", ui);
        c.mapEntryList = K.Obj("mapEntryList", c.loadingPanel).transform;
        Btn(c.loadingPanel, "CloseButton", c.hideLoadingPanel, "close");
        c.mapEntryToLoad = K.Prefab("MapEntry", typeof(Image));
        K.Text("Name", c.mapEntryToLoad.transform);
        Btn(c.mapEntryToLoad.transform, "LoadButton", null, "load");
        Btn(c.mapEntryToLoad.transform, "DeleteButton", null, "delete");
        c.savingPanel = Dialog(ui, "savingPanel", "map_exists", () => c.saveMap(true), c.hideSavingPanel);
        c.deletePanel = Dialog(ui, "deletePanel", null, c.ConfirmDelete, c.hideDeleteConfirmDialog);
        c.newOverridePanel = Dialog(ui, "newOverridePanel", "unsaved_changes", () => c.showCreatePanel(true), c.hideNewConfirmDialog);
        c.overrideWithLoadPanel = Dialog(ui, "overrideWithLoadPanel", "unsaved_changes", c.showLoadingPanel, c.hideLoadConfirmDialog);
        c.pausePanel = Panel("pausePanel", ui);
        Btn(c.pausePanel, "ResumeButton", c.togglePausePanel, "back");
        Btn(c.pausePanel, "MainMenuButton", c.goToMainMenu, "main_menu");

        var p = c.createPanel = Panel("createPanel", ui);
        InputField In(string name) => K.Input(name, p);
        c.mapNameField = In("mapNameField");
        c.widthSlider = Whole("widthSlider", p, 50, 21, c.updatedCreateMapValues);
        c.heightSlider = Whole("heightSlider", p, 50, 21, c.updatedCreateMapValues);
        c.borderSlider = Whole("borderSlider", p, 40, 10, c.updatedCreateMapValues);
        Btn(p, "CreateButton", () => c.makeNewMap(false), "new_map");
        Btn(p, "CancelButton", c.hideCreatePanel, "cancel");

        p = c.sharePanel = Panel("sharePanel", ui);
        c.shareConfirm = Panel("shareConfirm", p);
        Btn(c.shareConfirm, "ShareButton", c.startShareMap, "share");
        Btn(c.shareConfirm, "CancelButton", c.hideSharePanel, "cancel");
        c.shareInProgress = Panel("shareInProgress", p);
        c.shareCompleted = Panel("shareCompleted", p);
        K.Input("Code", c.shareCompleted);
        Btn(c.shareCompleted, "CloseButton", c.hideSharePanel, "close");

        var objects = K.Obj<MapObjects>("MapObjects");
        objects.skyboxes = Array.ConvertAll(new[] { "Day", "Clouds", "Dusk", "Night" }, n => Mat("Sky" + n, Color.gray));
        sky.material = objects.skyboxes[1];
        p = c.mapSettingsPanel = Panel("mapSettingsPanel", ui);
        foreach (var n in new[] { "editMapNameField", "maxEnergy", "energyPerRound", "maxBuildCredits", "buildCreditsPerRound", "cardStartAmount", "maxCardsInHand", "drawCardsPerRound" })
            typeof(MapEditorController).GetField(n).SetValue(c, In(n));
        c.maxSpawnGems = Whole("maxSpawnGems", p, 30, 10, null);
        for (int i = 0; i < objects.skyboxes.Length; i++)
        {
            int n = i;
            Btn(p, "Skybox" + i, () => c.setSkybox(n), null);
        }

        p = c.mapToolPanel = Panel("mapToolPanel", ui);
        foreach (PlatformState state in Enum.GetValues(typeof(PlatformState)))
        {
            string s = state.ToString();
            var b = K.Button(s, p, s);
            var pb = b.gameObject.AddComponent<PlayerButton>();
            pb.buttonState = state;
            pb.player_num = s.Length > 1 && char.IsDigit(s[1]) ? s[1] - '0' : 0;
            b.onClick.AddListener(pb.setBuildState);
        }

        p = c.terrainToolPanel = Panel("terrainToolPanel", ui);
        c.sliderToolSize = Whole("sliderToolSize", p, 15, 1, c.updateTool);
        c.sliderToolStrength = Whole("sliderToolStrength", p, 20, 1, c.updateTool);
        c.sliderMaxHeight = Whole("sliderMaxHeight", p, 255, 128, c.updateTool);
        c.updateTool();

        p = c.objectToolPanel = Panel("objectToolPanel", ui);
        var kinds = Enum.GetNames(typeof(Kind));
        objects.categoryDropdown = K.Dropdown("categoryDropdown", p, kinds, objects.ChangeFilterCategory);
        for (int i = 0; i < kinds.Length; i++) objects.categoryDropdown.options[i].image = K.NewSprite(kinds[i]);
        objects.canvas_parent = K.Obj("Catalogue", p).transform;
        K.Toggle("Colorize", p, "colorize", false, objects.setColorize);
        c.valueR = Whole("valueR", p, 255, 255, c.updateColor);
        c.valueG = Whole("valueG", p, 255, 255, c.updateColor);
        c.valueB = Whole("valueB", p, 255, 255, c.updateColor);
        c.displayColor = K.Image("displayColor", p, Color.white);
        objects.objects = Catalogue();
        go.SetActive(true);
    }

    static Material Mat(string name, Color color)
    {
        var m = K.NewMaterial(name);
        m.color = color;
        return m;
    }

    static Transform Panel(string name, Transform parent) => K.Panel(name, parent, false).transform;

    static void Btn(Transform parent, string name, UnityAction onClick, string key) => K.Button(name, parent, "", onClick, key);

    static Transform Tool(Transform parent, string name, UnityAction onClick, string key, string marker)
    {
        var b = K.Button(name, parent, "", onClick, key);
        return K.Image(marker, b.transform, Color.yellow).transform;
    }

    static Transform Dialog(Transform parent, string name, string key, UnityAction yes, UnityAction no)
    {
        var panel = Panel(name, parent);
        K.Text("Text", panel, "", key);
        Btn(panel, "YesButton", yes, "yes");
        Btn(panel, "NoButton", no, "no");
        return panel;
    }

    static Slider Whole(string name, Transform parent, float max, float value, UnityAction changed)
    {
        var s = K.Slider(name, parent, 0, max, value, changed == null ? null : v => changed());
        s.wholeNumbers = true;
        return s;
    }

    // The objects one may place (the game scene has the same): box-shaped models with their materials.
    public static MapObjects.MapObjectElement[] Catalogue() => new[]
    {
        Item("House", Kind.BUILDING, "Stone"), Item("Tower", Kind.BUILDING, "Stone"),
        Item("Wall", Kind.WALL, "Stone"), Item("Fence", Kind.WALL, "Wood"),
        Item("Ship", Kind.SHIPS, "Wood", "Wool"), Item("Boat", Kind.SHIPS, "Wood"),
        Item("Tree", Kind.NATURE, "Leaves"), Item("Rock", Kind.NATURE, "Stone"),
    };

    static MapObjects.MapObjectElement Item(string name, Kind kind, params string[] materials)
    {
        var model = K.Prefab(name, typeof(MeshFilter), typeof(MeshRenderer));
        var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        model.GetComponent<MeshFilter>().sharedMesh = cube.GetComponent<MeshFilter>().sharedMesh;
        UnityEngine.Object.DestroyImmediate(cube);
        model.GetComponent<MeshRenderer>().sharedMaterials = Array.ConvertAll(materials, m => Mat(m, m == "Wool" ? Color.white : Color.gray));
        return new MapObjects.MapObjectElement { objekt = model, category = kind };
    }
}

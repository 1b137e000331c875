// Stand-in for the game's "game" scene file: lobby, board, camera and game panels, with the prefabs its scripts copy.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using K = SceneKit;

public static class GameScene
{
    public static void Build()
    {
        var cam = K.MainCamera(new Vector3(0, 8, -8), new Vector3(45, 0, 0)).gameObject;
        cam.AddComponent<Skybox>();
        cam.AddComponent<CameraController>();
        var canvas = K.Canvas().transform;
        var sound = K.Obj<AudioSource>("Sound Source");
        sound.playOnAwake = false;
        sound.gameObject.AddComponent<AudioController>().music = true;
        UnityEngine.Events.UnityAction leave = () => NetworkController.current.StopHost();

        var objects = K.Obj<Objects>("Objects");
        objects.flagObject = K.Prefab("Flag", typeof(SpriteRenderer));
        objects.cardEffect = K.Prefab("CardEffect");
        K.Obj<SpriteRenderer>("Image", objects.cardEffect.transform);
        K.Obj<TextMesh>("Rounds", objects.cardEffect.transform);
        var ui = K.Fill(K.Prefab("UserInfo", typeof(Image)).AddComponent<UserInfo>());
        ui.boss_image.enabled = false;
        ui.teamDropdown.options = new[] { "1", "2", "3", "4" }.Select(t => new Dropdown.OptionData(t)).ToList();
        ui.teamColor.onClick.AddListener(ui.toggleThroughTeamColor);
        objects.userinfo_object = ui.gameObject;
        objects.deckEntry_object = K.Prefab("DeckEntry", typeof(Button));
        K.Obj<Image>("Hero", objects.deckEntry_object.transform);
        objects.mapEntry_object = K.Fill(K.Prefab("MapEntry", typeof(Button)).AddComponent<MapEntry>()).gameObject;
        var unit = K.Prefab("PlayerUnit", typeof(BoxCollider)).AddComponent<PlayerUnit>();
        unit.GetComponent<BoxCollider>().size = new Vector3(.5f, 1, .5f);
        unit.teamColor = Mesh("TeamColor", unit.transform, Mat("Team"));
        unit.crown = K.Obj("Crown", unit.transform, typeof(BossLife));
        K.Obj<TextMesh>("Life", unit.crown.transform).text = "";
        unit.crown.SetActive(false);
        K.Fill(unit).moveableMarker.SetActive(false);
        objects.playerUnit_object = unit.gameObject;

        var cc = K.Obj("ClientController", null, typeof(ClientController), typeof(MapController)).GetComponent<ClientController>();
        cc.attackEffect = K.Prefab("AttackEffect", typeof(DestroyAfter));
        K.Obj<SpriteRenderer>("Monster", cc.attackEffect.transform);
        cc.dyingUnit = K.Prefab("DyingUnit", typeof(DyingUnit), typeof(DestroyAfter));
        cc.dyingUnit.GetComponent<DestroyAfter>().time_to_destroy = 2;
        K.Obj<SpriteRenderer>("Monster", cc.dyingUnit.transform);
        Mesh("TeamColor", cc.dyingUnit.transform, Mat("Team"));
        K.Fill(cc);

        // Lobby
        var gm = K.Obj<GameMenuController>("GameMenuController");
        var lobby = gm.lobby_panel = K.Panel("Lobby", canvas).transform;
        objects.userinfo_parent = K.Obj("Players", lobby).transform;
        gm.readyButton = K.Button("ReadyButton", lobby, "", ui.onRdyButton, "ready");
        gm.readyButton.interactable = false;
        var start = K.Button("StartButton", lobby, "", gm.startGame, "start_game");
        start.interactable = false;
        start.gameObject.SetActive(false);
        objects.start_button = start.transform;
        K.Button("LeaveButton", lobby, "", leave, "leave");
        gm.selectedDeckName = K.Text("DeckName", lobby);
        var decks = Choice("DeckPanel", "DeckSelection", lobby, true, out objects.deckEntry_parent);
        K.Button("ChooseDeck", lobby, "", () => decks.SetActive(true), "select_deck");
        gm.selectedMapName = K.Text("MapName", lobby);
        Choice("MapPanel", "MapSelection", lobby, false, out objects.mapEntry_parent);
        gm.mapSelection = objects.mapEntry_parent.parent.parent;
        gm.aiSelection = K.Dropdown("AiSelection", K.Panel("AiPanel", lobby, false).transform, new string[0]);

        // Game
        var game = gm.game_panel = K.Panel("GamePanel", canvas, false).transform;
        gm.title_display = K.Text("Title", game);
        gm.subtitle_display = K.Text("Subtitle", game);
        gm.build_credits_text = K.Text("Text", K.Obj("BuildCredits", game).transform);
        gm.energyBar = K.Obj<LoadingBar>("EnergyBar", game);
        gm.energyBar.loadingBar = K.Image("Bar", gm.energyBar.transform, Color.cyan);
        gm.energyBar.loadingText = K.Text("Text", gm.energyBar.transform);
        var gems = gm.gemCredits = K.Obj<IconBar>("GemBar", game);
        gems.parentTransform = K.Obj("Icons", gems.transform, typeof(GridLayoutGroup)).transform;
        gems.upperIcon = Icon("UpperIcon", gems.transform);
        gems.lowerIcon = Icon("LowerIcon", gems.transform);
        var order = K.Obj("PlayerOrder", game).transform;
        gm.playerList = Enumerable.Range(1, 4).Select(i => K.Obj<Image>("Player" + i, order)).ToArray();
        foreach (var p in gm.playerList) K.Text("Name", p.transform);
        var hand = K.Obj("Hand", game).transform;
        var mini = K.Obj<Image>("MiniMap", game);
        mini.gameObject.AddComponent<MiniMap>();
        K.Button("ChatButton", game, "", gm.toggleChat, "chat");
        K.Button("LeaveButton", game, "", leave, "leave");

        var chat = K.Obj<ChatController>("Chat", canvas);
        gm.chatbox_panel = chat.transform;
        chat.messageParent = K.Obj("Messages", chat.transform).transform;
        chat.messageObject = K.Prefab("Message", typeof(Text));
        gm.dropCardPanel = K.Panel("DropCardPanel", canvas, false).transform;
        K.Text("Title", gm.dropCardPanel, "", "drop_cards");
        gm.dropCardText = K.Text("Text", gm.dropCardPanel);
        var end = gm.end_panel = K.Panel("EndPanel", canvas, false).transform;
        K.Text("Win", end, "", "game_won");
        K.Text("Message", end).gameObject.AddComponent<AnimatedText>();
        K.Button("LeaveButton", end, "", leave, "leave");
        gm.received_coins_display = K.Text("Text", K.Panel("ReceivedCoins", canvas, false).transform);
        var unlock = gm.unlock_panel = K.Panel("UnlockPanel", canvas, false).transform;
        gm.unlock_text = K.Text("Text", unlock);
        gm.unlock_image = K.Obj<Image>("Image", unlock);
        K.Button("CloseButton", unlock, "", () => unlock.gameObject.SetActive(false), "close");
        gm.reactionBubblePrefab = K.Prefab("ReactionBubble");
        K.Obj<TextMeshProUGUI>("Text", gm.reactionBubblePrefab.transform);
        K.Fill(gm);

        var cards = K.Obj<CardManager>("CardManager");
        cards.angleImages = Enumerable.Repeat(K.BlankSprite(), 3).ToArray();
        cards.cardPanel = hand;
        cards.cardObject = K.Fill(K.Obj<CardObjectInMenu>("CardPreview", canvas));
        cards.cardObject.gameObject.SetActive(false);
        var note = K.Fill(K.Obj<Notification>("Notification", canvas));
        note.hidePos.localPosition = note.transform.localPosition = new Vector3(0, 600, 0);
        note.showPos.localPosition = new Vector3(0, 400, 0);
        K.Fill(K.Obj<MonsterInfo>("MonsterInfo", canvas));
        K.Obj<FightInfo>("FightInfo", canvas);
        var arrow = K.Obj<AttackArrow>("AttackArrow");
        arrow.bodyObject = Mesh("Body", arrow.transform, Mat("Arrow")).gameObject;
        Mesh("Head", arrow.transform, Mat("Arrow"));

        var mo = K.Obj<MapObjects>("MapObjects");
        mo.objects = MapEditorScene.Catalogue();
        mo.skyboxes = new[] { Mat("Skybox Day"), Mat("Skybox Dusk"), Mat("Skybox Night") };
        mo.spawn_parent = K.Obj("Spawned", mo.transform).transform;
        Board(K.Obj<MapManager>("MapManager"), mini);
    }

    static void Board(MapManager mm, Image mini)
    {
        mm.team_colors = new[] { Color.red, Color.blue, Color.green, Color.yellow };
        mm.mini_map_image = mini;
        mm.dirtMaterial = Mat("Dirt");
        mm.stoneMaterial = Mat("Stone");
        mm.wireMaterial = Mat("Wire");
        mm.decoMaterial = Mat("Deco");
        mm.platformPrefab = K.Prefab("Platform");
        PlatformParts(mm.platformPrefab, mm.dirtMaterial);
        mm.summoningPlatform = K.Prefab("SummoningPlatform", typeof(SummonParticle));
        var circle = K.Prefab("MovementMarkers").AddComponent<AngleCircle>();
        circle.vertical = new[] { (1, 0), (-1, 0), (0, 1), (0, -1) }.Select(d => Pointer(circle.transform, d)).ToArray();
        circle.diagonal = new[] { (1, 1), (1, -1), (-1, 1), (-1, -1) }.Select(d => Pointer(circle.transform, d)).ToArray();
        mm.movementMarkers = circle.gameObject;
        mm.directionMarkers = K.Prefab("DirectionMarker", typeof(BoxCollider), typeof(TargetPointer));
        mm.attackMarker = K.Prefab("AttackMarker", typeof(BoxCollider), typeof(AttackMarker));
        mm.attackMarker.GetComponent<BoxCollider>().size = mm.directionMarkers.GetComponent<BoxCollider>().size = Vector3.one * .8f;
        mm.unitSelectionMarker = K.Prefab("UnitSelectionMarker", typeof(UnitSelectionMarker));

        // Default map: 7 x 7, a base of three and a possible platform in each corner
        var def = mm.defaultMapParent = K.Obj("DefaultMap", mm.transform).transform;
        int[] sx = { -1, 1, 1, -1 }, sz = { -1, 1, -1, 1 };
        mm.players = Enumerable.Range(0, 4).Select(i => Start(def, i)).ToArray();
        for (int i = 0; i < 4; i++)
        {
            var ps = mm.players[i];
            ps.playerPlatforms = new[] { (3, 3), (2, 3), (3, 2) }.Select(v => Platform(ps.transform, v.Item1 * sx[i], v.Item2 * sz[i], mm.stoneMaterial)).ToArray();
            foreach (var p in ps.playerPlatforms) p.isBuilt = p.player_base = true;
            ps.kingPlatform = ps.playerPlatforms[0];
            ps.additionalPlatforms = new[] { Platform(ps.transform.Find("PossiblePlatforms"), 2 * sx[i], 2 * sz[i], mm.dirtMaterial) };
            ps.camMount.position = ps.kingPlatform.transform.position + new Vector3(0, 3, 0);
            ps.camMount.LookAt(new Vector3(0, 1, 0));
            ps.camMount.position += -ps.camMount.forward * 3.5f;
        }
        var field = K.Obj("Platforms", def).transform;
        for (int x = -3; x <= 3; x++)
            for (int z = -3; z <= 3; z++)
                if (Mathf.Abs(x) < 2 || Mathf.Abs(z) < 2) Platform(field, x, z, mm.dirtMaterial);
        mm.gamePlatforms = field.GetComponentsInChildren<Platform>();

        var map = mm.mapParent = K.Obj("Map", mm.transform).transform;
        for (int i = 0; i < 4; i++) Start(map, i);
        K.Obj("Platforms", map);
        K.Obj("CaptureBases", map);
        map.gameObject.SetActive(false);
        var terrain = K.Obj("Terrain", mm.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
        terrain.GetComponent<MeshRenderer>().material = Mat("Terrain");
        mm.polyMap = terrain.AddComponent<LowPolyTerrain>();
        terrain.SetActive(false);
    }

    static PlayerStart Start(Transform map, int i)
    {
        var ps = K.Obj<PlayerStart>("Player" + (i + 1), map);
        K.Obj("PossiblePlatforms", ps.transform);
        ps.camMount = K.Obj("CamMount", ps.transform).transform;
        ps.playerPlatforms = ps.additionalPlatforms = new Platform[0];
        return ps;
    }

    static Platform PlatformParts(GameObject go, Material m)
    {
        foreach (var t in new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(Platform) }) K.Add(go, t);
        go.GetComponent<MeshRenderer>().material = m;
        return go.GetComponent<Platform>();
    }

    static Platform Platform(Transform parent, int x, int z, Material m)
    {
        var p = PlatformParts(K.Obj(x + "," + z, parent), m);
        p.transform.position = new Vector3(x, 0, z);
        return p;
    }

    static AnglePointer Pointer(Transform circle, (int x, int z) d)
    {
        var p = K.Obj("Pointer", circle, typeof(BoxCollider)).AddComponent<AnglePointer>();
        p.transform.localPosition = new Vector3(d.x, 0, d.z);
        return p;
    }

    static GameObject Icon(string name, Transform parent)
    {
        var icon = K.Obj<ToggleIcon>(name, parent);
        icon.active = K.Obj<Image>("Active", icon.transform).transform;
        icon.disabled = K.Obj<Image>("Disabled", icon.transform).transform;
        icon.gameObject.SetActive(false);
        return icon.gameObject;
    }

    // Panel/List/Viewport/Content: picking an entry closes the panel.
    static GameObject Choice(string panel, string list, Transform parent, bool open, out Transform content)
    {
        var p = K.Panel(panel, parent, open);
        content = K.Obj("Content", K.Obj("Viewport", K.Obj(list, p.transform).transform).transform).transform;
        return p.gameObject;
    }

    static MeshRenderer Mesh(string name, Transform parent, Material m)
    {
        var r = K.Obj(name, parent, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        r.material = m;
        return r;
    }

    static Material Mat(string name) => K.NewMaterial(name);
}

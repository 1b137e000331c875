// Stand-in for the game's "menu" scene file: the main menu, its panels (servers, deck editor, shop, settings) and the map behind it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using K = SceneKit;

public static class MenuScene
{
    // A button labelled by its translation key (its name in lower case unless given).
    static Button B(Transform parent, string name, UnityAction onClick, string key = null) => K.Button(name, parent, "", onClick, key ?? name.ToLower());

    static Transform Panel(string name, Transform parent, bool active = true) => K.Panel(name, parent, active).transform;

    static Transform Obj(string name, Transform parent) => K.Obj(name, parent).transform;

    static GameObject CardPrefab<T>() where T : CardObjectInMenu => K.Fill(K.Prefab("Card").AddComponent<T>()).gameObject;

    public static void Build()
    {
        K.MainCamera(new Vector3(0, 14, -16), new Vector3(40, 0, 0));
        foreach (var (name, music) in new[] { ("Music", true), ("Sound", false) })
            K.Obj(name, null, typeof(AudioSource), typeof(AudioController)).GetComponent<AudioController>().music = music;
        K.Obj<CardManager>("CardManager");
        Background();

        var mm = K.Obj<MainMenuController>("Menu", K.Canvas().transform);
        var m = mm.transform;
        Transform main = Panel("MainPanel", m), mp = Panel("MultiplayerPanel", m), deck = Panel("DeckPanel", m), shop = Panel("ShopPanel", m), set = Panel("SettingsPanel", m);
        mm.mainMenuPanel = main;
        mm.multiplayerPanel = mp;
        var unit = K.Fill(K.Prefab("PlayerUnit").AddComponent<PlayerUnit>());
        unit.crown.SetActive(false);
        unit.moveableMarker.SetActive(false);
        mm.playerUnitPrefab = unit.gameObject;
        mm.nonSteamProfileImage = K.NewSprite("nonSteamProfileImage");
        mm.profileImage = K.Obj<Image>("Profile", main);
        mm.username_field = K.Input("Username", main, "", _ => mm.setUsername(mm.username_field));
        mm.logged_in_text = K.Text("LoggedIn", main);

        mm.multiplayerServerFilter = K.Input("Filter", mp);
        mm.multiplayerServerFilter.onValueChanged.AddListener(_ => mm.filterServerList());
        mm.serverlistPanel = Obj("Servers", mp);
        mm.multiplayerPanelLoadingIndicator = K.Obj("Loading", mp, typeof(Image), typeof(LoadingIndicator)).transform;
        B(mp, "Refresh", mm.RefreshServerList);
        B(mp, "Host", mm.toggleHostPanel);
        var host = mm.host_panel = Panel("HostPanel", mp, false);
        mm.host_server_input = K.Input("Password", host);
        B(host, "Host", mm.HostServer);
        var join = mm.join_password_panel = Panel("PasswordPanel", mp, false);
        mm.join_server_input = K.Input("Password", join);
        B(join, "Join", mm.doJoinWithPassword);
        B(join, "Close", mm.closeJoinPanel);
        var entry = K.Prefab("ServerEntry", typeof(Image), typeof(ServerEntry)).transform;
        K.Text("Servername", entry);
        K.Text("Playeramount", entry);
        K.Obj<Image>("RequirePassword", entry);
        B(entry, "JoinButton", null, "join");
        mm.serverEntryPrefab = entry.gameObject;

        var dm = deck.gameObject.AddComponent<DeckManager>();
        Toggle Tog(string n) => K.Toggle(n, deck, n.ToLower(), true, _ => dm.FilterCards());
        dm.monsterToggle = Tog("Monsters");
        dm.heroToggle = Tog("Heroes");
        dm.magicToggle = Tog("Magic");
        dm.trapToggle = Tog("Traps");
        dm.searchString = K.Input("Search", deck);
        dm.searchString.onValueChanged.AddListener(_ => dm.FilterCards());
        dm.received_cards_parent = Obj("Cards", deck);
        dm.deck_cards_parent = Obj("DeckCards", deck);
        dm.deckSelection = Obj("Decks", deck);
        B(deck, "Rename", dm.showDeckRenamePanel);
        B(deck, "Save", dm.acceptSavePanel);
        B(deck, "Back", dm.GotoMenu);
        dm.deckSelectionPanel = Panel("ChooseDeck", deck, false);
        K.Text("Hint", dm.deckSelectionPanel, "", "select_deck");
        dm.deckSelectionPrefab = K.Prefab("DeckEntry", typeof(Button));
        K.Obj<Image>("Hero", dm.deckSelectionPrefab.transform);
        var amount = dm.amountPanel = Panel("AmountPanel", deck, false);
        K.Fill(K.Obj<CardObjectInMenu>("Card", amount));
        dm.amountPanelDetail = K.Text("Detail", Panel("Ability", amount));
        var slider = K.Slider("Slider", amount, 0, 1, 0);
        slider.wholeNumbers = true;
        slider.onValueChanged.AddListener(_ => dm.onChangeOfCardAmount(slider));
        dm.cardAmount = K.Input("Amount", amount, "0");
        dm.cardAmount.onValueChanged.AddListener(_ => dm.onChangeOfCardAmount(dm.cardAmount));
        B(amount, "OK", dm.acceptAmountPanelForCard);
        B(amount, "Cancel", dm.dismissAmountPanelForCard);
        var rename = dm.renamePanel = Panel("RenamePanel", deck, false);
        K.Input("Name", rename);
        B(rename, "OK", dm.acceptDeckRenamePanel);
        B(rename, "Cancel", dm.dismissDeckRenamePanel);
        var save = dm.savePanel = Panel("SavePanel", deck, false);
        K.Text("Question", save, "", "save_changes");
        B(save, "Save", dm.acceptSavePanel);
        B(save, "Discard", dm.dismissSavePanel);
        dm.cardObject = CardPrefab<CardObjectInMenu>();
        K.Fill(dm);

        var pm = shop.gameObject.AddComponent<PackManager>();
        pm.coinDisplay = K.Text("Coins", shop);
        pm.packParent = Obj("Packs", shop);
        var shown = pm.displayPackParent = Obj("PackDisplay", shop);
        pm.displayPack = K.Fill(K.Obj<CardPack>("Pack", shown));
        pm.packContentParent = Obj("Cards", shown);
        pm.buyButton = B(shown, "Buy", pm.buyPack);
        pm.openButton = B(shown, "Open", pm.openPack);
        var reveal = pm.reavealPanel = Panel("RevealPanel", shop, false);
        B(reveal, "RevealAll", pm.openAllPacks, "open_all");
        B(reveal, "Close", pm.closePackOpening);
        pm.revealCardParent = Obj("Cards", reveal);
        B(shop, "Back", dm.GotoMenu);
        pm.packPrefab = K.Fill(K.Prefab("Pack").AddComponent<CardPack>()).gameObject;
        pm.cardObjectPrefab = CardPrefab<CardObjectInPackMenu>();
        var card = K.Prefab("RevealCard").AddComponent<CardReveal>();
        K.Fill(K.Obj<CardObjectInPackMenu>("Card", card.transform));
        card.back = K.Obj<Image>("back", card.transform).gameObject;
        pm.revealCard = card.gameObject;
        K.Fill(pm);

        var sp = set.gameObject.AddComponent<SettingsPanel>();
        Slider S(string n, float min, float max, Action<Slider> on)
        {
            var s = K.Slider(n, set, min, max, min);
            s.wholeNumbers = max > 10;
            s.onValueChanged.AddListener(_ => on(s));
            return s;
        }
        sp.slider_music = S("Music", 0, 100, sp.setMusicVolume);
        sp.slider_sound = S("Sound", 0, 100, sp.setSoundVolume);
        sp.slider_health_scale = S("HealthBar", 50, 200, sp.setHealthBarSize);
        sp.slider_movement_speed = S("CameraSpeed", 0.1f, 5, sp.setCamMovementSpeed);
        sp.slider_zoom_speed = S("ZoomSpeed", 0.1f, 5, sp.setCamZoomSpeed);
        sp.quality_dropdown = K.Dropdown("Quality", set, QualitySettings.names, _ => sp.updateQualitySettings());
        B(set, "Back", dm.GotoMenu);

        B(main, "Singleplayer", mm.GotoSinglePlayer);
        B(main, "Multiplayer", mm.showMutliplayerPanel);
        B(main, "MapEditor", mm.GotoMapEditor, "map_editor");
        B(main, "Decks", () => { mm.showPanel(deck); dm.loadAllDecks(); }, "deck_editor");
        B(main, "Shop", () => { mm.showPanel(shop); pm.loadPacks(); });
        B(main, "Settings", () => mm.showPanel(set));
        B(main, "Quit", mm.ExitApplication);
        B(mp, "Back", dm.GotoMenu);
        mm.loadingPanel = Panel("LoadingPanel", m, false);
        mm.loadingPanel_Text = K.Text("Message", mm.loadingPanel);
        mm.errorPanel = Panel("ErrorPanel", m, false);
        K.Text("Message", mm.errorPanel);
        B(mm.errorPanel, "Close", mm.hideErrorPanel);
    }

    static GameObject Shape(GameObject go, string material)
    {
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().sharedMaterial = K.NewMaterial(material);
        return go;
    }

    // The map behind the menu: terrain and objects from its map file, and platforms where decoration units may stand.
    static void Background()
    {
        var mo = K.Obj<MapObjects>("MapObjects");
        mo.objects = new[] { "Tree", "Rock" }.Select(n => new MapObjects.MapObjectElement
            { objekt = Shape(K.Prefab(n), "Wool"), category = MapObjects.MapObjectElement.MapObjectType.NATURE }).ToArray();
        mo.canvas_parent = Obj("ObjectButtons", mo.transform);
        mo.canvas_parent.gameObject.SetActive(false);
        var bg = K.Obj<DisplayMapLoader>("Background");
        Texture2D height = new Texture2D(16, 16), colour = new Texture2D(16, 16);
        for (int x = 0; x < 16; x++)
            for (int y = 0; y < 16; y++)
            {
                float h = Mathf.Clamp01(1 - ((x - 8) * (x - 8) + (y - 8) * (y - 8)) / 64f) * 0.3f;
                height.SetPixel(x, y, new Color(h, h, h));
                colour.SetPixel(x, y, new Color(0.3f, 0.5f + h, 0.2f));
            }
        string Png(Texture2D t) => "\"" + Convert.ToBase64String(t.EncodeToPNG()) + "\"";
        bg.mapFile = new TextAsset("{\"map\":" + Png(height) + ",\"color_map\":" + Png(colour) +
            ",\"objects\":{\"TREE\":\"4 0 5 0 45 0\",\"TREE\":\"-5 0 4 0 0 0\",\"ROCK\":\"5 0 -3 0 90 0 808080\"}}");
        Shape(K.Obj("Terrain", bg.transform), "Terrain").AddComponent<LowPolyTerrain>();
        for (int i = 0; i < 8; i++)
        {
            var p = GameObject.CreatePrimitive(PrimitiveType.Cube);
            p.name = "Platform" + i;
            p.transform.SetParent(bg.transform, false);
            p.transform.localPosition = new Vector3(i * 2 - 7, 0.5f, -2 + i % 2);
            p.AddComponent<SpawnRandomUnit>().is_base = i == 0 || i == 7;
        }
    }
}

// Stand-in for the game's "singleplayer" scene file: its objects as the scene holds them.
using UnityEngine;
using UnityEngine.UI;
using K = SceneKit;

public static class SinglePlayerScene
{
    public static void Build()
    {
        var canvas = K.Canvas().transform;
        K.Obj<CardManager>("CardManager");

        var cam = K.MainCamera(new Vector3(0, 15, -12), new Vector3(50, 0, 0));
        var lsc = cam.gameObject.AddComponent<LevelSelectCamera>();
        lsc.requiredOnScreen = K.Obj("requiredOnScreen", cam.transform).transform;
        lsc.requiredOnScreen.localPosition = new Vector3(-10, 0, 20);
        var panel = K.Panel("EnemyPanel", canvas).gameObject;
        lsc.enemy_image = K.Obj<Image>("enemy_image", panel.transform);
        lsc.enemy_name = K.Text("enemy_name", panel.transform);
        lsc.enemy_text = K.Text("enemy_text", panel.transform);
        lsc.start_button = K.Button("start_button", panel.transform, "Start", null, "start");
        var bs = lsc.start_button.gameObject.AddComponent<ButtonStart>();
        lsc.start_button.onClick.AddListener(bs.onClick);
        K.Button("close", panel.transform, "X", lsc.closeEnemy);
        panel.SetActive(false);
        panel.AddComponent<LeanTweenWrapper>().time = 0.3f;
        K.Button("Back", canvas, "Back", lsc.returnToMenu, "back");
        var loading = K.Panel("LoadingPanel", canvas).gameObject;
        K.Text("Text", loading.transform, "Loading...");

        var root = new GameObject("singleplayer");
        var w1 = World(root.transform, "World1", 0);
        var tut = Level(w1, "tutorial", -8, 0, null, -1);
        var l1 = Level(w1, "1.1", -4, 2, tut, 4);
        var l2 = Level(w1, "1.2", 0, 0, l1, 3);
        var l3 = Level(w1, "1.3", 4, 2, l2, 2);
        var boss = Level(w1, "1.4", 7, 4, l3, 1, true);
        Map(w1, "Next", 8.5f, 1, boss);
        var w2 = World(root.transform, "World2", 100);
        var l21 = Level(w2, "2.1", -6, 0, null, -1);
        var l22 = Level(w2, "2.2", 0, 2, l21, 4);
        Level(w2, "2.3", 5, 4, l22, 2, true);
        Map(w2, "Previous", -9, -1, l21);

        var ws = root.AddComponent<WorldSelector>();
        ws.loadingPanel = loading;
        ws.worlds = new[] { w1.parent, w2.parent };
    }

    // A world with its camera mount and the ButtonConnector that holds its buttons; returns the connector.
    static Transform World(Transform root, string name, float x)
    {
        var world = K.Obj(name, root).transform;
        world.position = new Vector3(x, 0, 0);
        var mount = K.Obj("CamMount", world).transform;
        mount.localPosition = new Vector3(0, 15, -12);
        mount.localEulerAngles = new Vector3(50, 0, 0);
        var levels = K.Obj("Levels", world);
        var line = levels.AddComponent<LineRenderer>();
        line.material = K.NewMaterial();
        line.startWidth = line.endWidth = 0.3f;
        var con = levels.AddComponent<ButtonConnector>();
        con.selector = K.Obj("Selector", levels.transform, typeof(MeshFilter), typeof(MeshRenderer));
        return levels.transform;
    }

    static GameObject Cube(Transform parent, string name, float x, float z)
    {
        var go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = name;
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, 0, z);
        return go;
    }

    static LevelButton Level(Transform con, string level, float x, float z, LevelButton require, int card, bool boss = false)
    {
        var go = Cube(con, level, x, z);
        K.Obj<TextMesh>("Label", go.transform);
        K.Obj<SpriteRenderer>("Card", go.transform).transform.localPosition = new Vector3(0, 0.6f, 0);
        var b = go.AddComponent<LevelButton>();
        b.level = level;
        b.requireButton = require;
        b.display_card = card;
        b.isBoss = boss;
        return b;
    }

    static void Map(Transform con, string name, float x, int direction, params LevelButton[] required)
    {
        var m = Cube(con, name, x, 0).AddComponent<MapButton>();
        m.direction = direction;
        m.requiredForNextWorld = required;
    }
}

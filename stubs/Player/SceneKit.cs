// Stand-in for the Unity editor's scene files: builds a scene's objects, UI controls, prefabs and blank art in code.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class SceneKit
{
    public static string ServerUrl, MasterHost;
    public static int MasterPort;

    static Sprite blankSprite;

    public static GameObject Obj(string name, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (var t in components) Add(go, t);
        return go;
    }

    public static T Obj<T>(string name, Transform parent = null) where T : Component => (T)Add(Obj(name, parent), typeof(T));

    public static GameObject Prefab(string name, params Type[] components)
    {
        var go = PlayerLoop.CreatePrefab(name);
        foreach (var t in components) Add(go, t);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component => (T)Add(go, typeof(T));

    // Adds a component the way the editor's menu would: UI controls get their usual graphic and child texts.
    public static Component Add(GameObject go, Type t)
    {
        if (t == typeof(Transform)) return go.transform;
        if (typeof(Selectable).IsAssignableFrom(t))
        {
            // Every Selectable gets only this Image and the texts below, Slider, Scrollbar and
            // InputField included. The editor's menu also builds child objects for them, such as a
            // slider's fill area and handle, a toggle's checkmark or an input field's placeholder.
            var img = Add<Image>(go);
            var sel = (Selectable)go.AddComponent(t);
            sel.targetGraphic = img;
            if (t == typeof(Button)) Obj<Text>("Text", go.transform);
            else if (t == typeof(Toggle)) Obj<Text>("Label", go.transform);
            else if (sel is Dropdown d) d.captionText = Obj<Text>("Label", go.transform);
            return sel;
        }
        var c = go.AddComponent(t);
        if (c is Image image) image.sprite = BlankSprite();
        return c;
    }

    public static Canvas Canvas()
    {
        // Unlike the editor's menu, the event system gets no StandaloneInputModule here, and the
        // canvas gets no CanvasScaler or GraphicRaycaster.
        if (UnityEngine.Object.FindObjectOfType<EventSystem>() == null)
            Obj("EventSystem", null, typeof(EventSystem));
        return Obj<Canvas>("Canvas");
    }

    public static Camera MainCamera(Vector3 position, Vector3 euler)
    {
        // The Main Camera of a new Unity scene also carries an AudioListener, but this one holds
        // only the Camera.
        var go = Obj("Main Camera", null, typeof(Camera));
        go.tag = "MainCamera";
        go.transform.position = position;
        go.transform.eulerAngles = euler;
        return go.GetComponent<Camera>();
    }

    public static Image Panel(string name, Transform parent, bool active = true)
    {
        var img = Obj<Image>(name, parent);
        if (!active) img.gameObject.SetActive(false);
        return img;
    }

    public static Image Image(string name, Transform parent, Color color)
    {
        var img = Obj<Image>(name, parent);
        img.color = color;
        return img;
    }

    public static Text Text(string name, Transform parent, string text = "", string key = null) => Label(Obj<Text>(name, parent), text, key);

    // A text, translated by key if one is given.
    static Text Label(Text t, string text, string key)
    {
        t.text = text;
        if (key != null) t.gameObject.AddComponent<StaticTranslation>().key = key;
        return t;
    }

    public static Button Button(string name, Transform parent, string label, UnityAction onClick = null, string key = null)
    {
        var b = Obj<Button>(name, parent);
        Label(b.GetComponentInChildren<Text>(true), label, key);
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    public static InputField Input(string name, Transform parent, string text = "", UnityAction<string> onEndEdit = null)
    {
        var f = Obj<InputField>(name, parent);
        f.text = text;
        if (onEndEdit != null) f.onEndEdit.AddListener(onEndEdit);
        return f;
    }

    public static Slider Slider(string name, Transform parent, float min, float max, float value, UnityAction<float> onChange = null)
    {
        var s = Obj<Slider>(name, parent);
        s.minValue = min;
        s.maxValue = max;
        s.value = value;
        if (onChange != null) s.onValueChanged.AddListener(onChange);
        return s;
    }

    public static Toggle Toggle(string name, Transform parent, string key, bool isOn, UnityAction<bool> onChange)
    {
        var tg = Obj<Toggle>(name, parent);
        Label(tg.GetComponentInChildren<Text>(true), "", key);
        tg.isOn = isOn;
        tg.onValueChanged.AddListener(onChange);
        return tg;
    }

    public static Dropdown Dropdown(string name, Transform parent, IEnumerable<string> options, UnityAction<int> onChange = null)
    {
        var d = Obj<Dropdown>(name, parent);
        d.options.Clear();
        foreach (var o in options) d.options.Add(new Dropdown.OptionData(o));
        d.RefreshShownValue();
        if (onChange != null) d.onValueChanged.AddListener(onChange);
        return d;
    }

    public static Sprite BlankSprite() => blankSprite != null ? blankSprite : blankSprite = NewSprite("blank");

    public static Sprite NewSprite(string name)
    {
        var s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    public static Material NewMaterial(string name = null)
    {
        var m = new Material(Shader.Find("Standard"));
        if (name != null) m.name = name;
        return m;
    }

    // Gives every unset reference field its own child object named after the field, as a scene holds one object per reference.
    public static T Fill<T>(T c, int depth = 2) where T : Component
    {
        for (var type = c.GetType(); type != null && type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.GetValue(c) is UnityEngine.Object o && o != null) continue;
                var ft = f.FieldType;
                if (ft == typeof(Sprite)) f.SetValue(c, BlankSprite());
                else if (ft == typeof(Material)) f.SetValue(c, NewMaterial());
                else if (ft == typeof(GameObject)) f.SetValue(c, Obj(f.Name, c.transform));
                else if (typeof(Component).IsAssignableFrom(ft))
                {
                    var added = Add(Obj(f.Name, c.transform), ft);
                    f.SetValue(c, added);
                    if (depth > 1 && added is MonoBehaviour mb && ft.Assembly == typeof(StaticTranslation).Assembly)
                        Fill(mb, depth - 1);
                }
            }
        return c;
    }

    // NetworkController and the dispatcher: made by the first scene and kept across loads.
    public static void CoreObjects()
    {
        if (NetworkController.current == null)
        {
            var go = new GameObject("NetworkController");
            go.SetActive(false);
            var c = go.AddComponent<NetworkController>();
            c.serverListUrl = ServerUrl;
            c.masterServerIp = MasterHost;
            c.masterServerPort = MasterPort;
            go.SetActive(true);
        }
        if (UnityEngine.Object.FindObjectOfType<UnityMainThreadDispatcher>() == null)
            new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
    }
}

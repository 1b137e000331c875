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
    public static string ServerUrl = "http://127.0.0.1:8080/";
    public static string MasterHost = "127.0.0.1";
    public static int MasterPort = 1306;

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
        if (t == typeof(Transform) || t == typeof(RectTransform)) return go.transform;
        if (t == typeof(Graphic) || t == typeof(MaskableGraphic)) t = typeof(Image);
        else if (t == typeof(Selectable)) t = typeof(Button);
        else if (t == typeof(Collider)) t = typeof(BoxCollider);
        else if (t == typeof(Renderer)) t = typeof(MeshRenderer);
        if (t.IsAbstract) return null;
        var have = go.GetComponent(t);
        if (have != null && (t == typeof(Image) || t == typeof(Text))) return have;
        if (t == typeof(Button))
        {
            var img = Add<Image>(go);
            var b = go.AddComponent<Button>();
            b.targetGraphic = img;
            Obj<Text>("Text", go.transform);
            return b;
        }
        if (t == typeof(Toggle))
        {
            var img = Add<Image>(go);
            Obj<Text>("Label", go.transform);
            var tg = go.AddComponent<Toggle>();
            tg.targetGraphic = img;
            return tg;
        }
        if (t == typeof(InputField) || t == typeof(Slider))
        {
            var img = Add<Image>(go);
            var sel = (Selectable)go.AddComponent(t);
            sel.targetGraphic = img;
            return sel;
        }
        if (t == typeof(Dropdown))
        {
            var img = Add<Image>(go);
            var label = Obj<Text>("Label", go.transform);
            var d = go.AddComponent<Dropdown>();
            d.targetGraphic = img;
            d.captionText = label;
            return d;
        }
        if (t == typeof(Image))
        {
            var img = go.AddComponent<Image>();
            img.sprite = BlankSprite();
            return img;
        }
        return go.AddComponent(t);
    }

    public static Canvas Canvas(string name = "Canvas")
    {
        if (UnityEngine.Object.FindObjectOfType<EventSystem>() == null)
            Obj("EventSystem", null, typeof(EventSystem));
        return Obj<Canvas>(name);
    }

    public static Camera MainCamera(Vector3 position, Vector3 euler)
    {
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

    public static Text Text(string name, Transform parent, string text = "", string key = null, string section = "")
    {
        var t = Obj<Text>(name, parent);
        t.text = text;
        if (key != null) Translate(t, key, section);
        return t;
    }

    public static StaticTranslation Translate(Text t, string key, string section = "")
    {
        var st = t.gameObject.AddComponent<StaticTranslation>();
        st.key = key;
        st.section = section;
        return st;
    }

    public static Button Button(string name, Transform parent, string label, UnityAction onClick = null, string key = null, string section = "")
    {
        var b = Obj<Button>(name, parent);
        var t = b.GetComponentInChildren<Text>(true);
        t.text = label;
        if (key != null) Translate(t, key, section);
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

    public static Toggle Toggle(string name, Transform parent, string label, bool isOn, UnityAction<bool> onChange = null)
    {
        var tg = Obj<Toggle>(name, parent);
        tg.GetComponentInChildren<Text>(true).text = label;
        tg.isOn = isOn;
        if (onChange != null) tg.onValueChanged.AddListener(onChange);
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

    public static Sprite BlankSprite()
    {
        if (blankSprite != null) return blankSprite;
        var tex = new Texture2D(4, 4);
        blankSprite = Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        blankSprite.name = "blank";
        return blankSprite;
    }

    public static Material NewMaterial() => new Material(Shader.Find("Standard"));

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
                    var child = Obj(f.Name, c.transform);
                    var added = Add(child, ft);
                    if (added == null) { UnityEngine.Object.DestroyImmediate(child); continue; }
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

// Stand-in for the Unity player's input: what the user's click, type, set, send, mouse and key commands do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class PlayerHost
{
    GameObject hover;

    static EventSystem Events => UnityEngine.Object.FindObjectOfType<EventSystem>();

    static PointerEventData Pointer(int button = 0) => new PointerEventData(Events) { button = (PointerEventData.InputButton)button };

    static bool IsUi(GameObject go) => go.GetComponentInParent<Canvas>() != null;

    // Acting on an object moves the selection there (or to nothing), so a focused field ends its edit.
    static void SelectFor(GameObject go)
    {
        var target = go != null && go.GetComponent<Selectable>() != null ? go : null;
        var es = target != null ? EventSystem.current : Events;
        if (es != null && es.currentSelectedGameObject != target) es.SetSelectedGameObject(target);
    }

    void Hover(GameObject go)
    {
        if (hover == go) return;
        if (hover != null)
            foreach (var h in hover.GetComponents<IPointerExitHandler>()) h.OnPointerExit(Pointer());
        hover = go;
        EventSystem.pointerOverObject = go != null && IsUi(go) ? go : null;
        if (go != null)
            foreach (var h in go.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(Pointer());
    }

    static string Blocked(GameObject go)
    {
        var sel = go.GetComponent<Selectable>();
        return sel != null && !sel.IsInteractable() ? "not interactable" : null;
    }

    string Click(GameObject go, List<string> rest)
    {
        if (rest.Count > 0) return "expects only PATH";
        if (!IsUi(go)) return Press(go, 0, 1, "clicked");
        var target = go.transform;
        while (target != null && target.GetComponent<IPointerClickHandler>() == null) target = target.parent;
        if (target == null)
        {
            if (go.GetComponent<InputField>() == null) return "nothing to click";
            target = go.transform;
        }
        string blocked = Blocked(target.gameObject);
        if (blocked != null) return blocked;
        Hover(target.gameObject);
        SelectFor(target.gameObject);
        foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(Pointer());
        var toggle = target.GetComponent<Toggle>();
        Frame();
        return toggle != null ? "clicked, " + (toggle.isOn ? "on" : "off") : "clicked";
    }

    // The mouse moves onto a 3-D object and a button goes down, is held (dragged on over `then`), and comes up.
    string Press(GameObject go, int button, int frames, string done, List<GameObject> then = null)
    {
        if (IsUi(go))
        {
            string blocked = Blocked(go);
            if (blocked != null) return blocked;
            Hover(go);
            SelectFor(go);
            foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(Pointer(button));
            Input.SetMouseButton(button, true);
            Frames(frames);
            Input.SetMouseButton(button, false);
            foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(Pointer(button));
            Frame();
            return done;
        }
        var cam = Camera.main;
        if (cam == null) return "no camera";
        var path = new List<GameObject> { go };
        if (then != null) path.AddRange(then);
        var points = path.Select(g => cam.WorldToScreenPoint(Centre(g))).ToList();
        if (points.Any(p => p.z <= 0 || p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height)) return "not on screen";
        SelectFor(null);
        for (int i = 0; i < path.Count; i++)
        {
            Hover(path[i]);
            Input.SetMousePosition(new Vector3(points[i].x, points[i].y, 0));
            Input.SetMouseButton(button, true);
            Frames(frames);
        }
        Input.SetMouseButton(button, false);
        Frame();
        return done + " at " + string.Join(" ", points.Select(p => Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y)));
    }

    static Vector3 Centre(GameObject go)
    {
        var box = go.GetComponent<BoxCollider>();
        if (box != null && box.enabled) return go.transform.TransformPoint(box.center);
        var mesh = go.GetComponent<MeshCollider>();
        if (mesh != null && mesh.enabled && mesh.sharedMesh != null && mesh.sharedMesh.vertexCount > 0) return go.transform.TransformPoint(mesh.sharedMesh.bounds.center);
        return go.transform.position;
    }

    // More PATHs after SECONDS: the held button is dragged over each in turn.
    string Mouse(GameObject go, List<string> rest)
    {
        if (rest.Count < 1 || !int.TryParse(rest[0], out int button) || button < 0 || button > 2)
            return "expects BUTTON (0, 1 or 2) [SECONDS [PATH...]]";
        if (rest.Count >= 2 && !float.TryParse(rest[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _)) return "expects SECONDS";
        var then = rest.Skip(2).Select(Find).ToList();
        if (then.Any(g => g == null || !g.activeInHierarchy)) return "a PATH to drag over is not active";
        int frames = rest.Count >= 2 ? FramesFor(rest[1]) : 1;
        return Press(go, button, frames, "held button " + button + (rest.Count >= 2 ? " for " + rest[1] + " s" : ""), then);
    }

    string Key(List<string> w)
    {
        if (w.Count < 1 || w.Count > 2) return "key: expects KEY [SECONDS]";
        if (!Enum.TryParse(w[0], true, out KeyCode key) || int.TryParse(w[0], out _)) return "key " + w[0] + ": no such key";
        if (w.Count == 2 && !float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _)) return "key: expects SECONDS";
        var selected = Events != null ? Events.currentSelectedGameObject : null;
        var field = selected != null ? selected.GetComponent<InputField>() : null;
        Input.SetKey(key, true);
        Frames(w.Count == 2 ? FramesFor(w[1]) : 1);
        Input.SetKey(key, false);
        // Here a focused field ends its edit on Enter whatever its line type, unlike Unity, where
        // a field set to multi-line newline takes Enter as a new line.
        if ((key == KeyCode.Return || key == KeyCode.KeypadEnter) && field != null && field.isFocused) field.DeactivateInputField();
        Frame();
        return "key " + key + (w.Count == 2 ? " held " + w[1] + " s" : "");
    }

    string Type(GameObject go, string text)
    {
        var field = go.GetComponent<InputField>();
        if (field == null) return "not an input field";
        if (!field.IsInteractable()) return "not interactable";
        Hover(go);
        SelectFor(go);
        if (!field.isFocused) field.ActivateInputField();
        if (text.Length == 0) field.text = "";
        else field.SetTextWithoutNotify("");
        foreach (char ch in text) field.text += ch;
        return "typed \"" + field.text + "\"";
    }

    string Set(GameObject go, string value)
    {
        var slider = go.GetComponent<Slider>();
        var drop = go.GetComponent<Dropdown>();
        var toggle = go.GetComponent<Toggle>();
        if (slider == null && drop == null && toggle == null) return "not a slider, dropdown or toggle";
        string blocked = Blocked(go);
        if (blocked != null) return blocked;
        SelectFor(go);
        if (slider != null)
        {
            if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return "expects a number";
            slider.value = f;
            return "value " + Num(slider.value);
        }
        if (toggle != null)
        {
            if (!bool.TryParse(value, out bool on)) return "expects true or false";
            toggle.isOn = on;
            return toggle.isOn ? "on" : "off";
        }
        int index = drop.options.FindIndex(o => o.text == value);
        if (index < 0 && (!int.TryParse(value, out index) || index < 0 || index >= drop.options.Count)) return "no entry " + value;
        drop.value = index;
        return "entry " + drop.value + " \"" + drop.options[drop.value].text + "\"";
    }

    string Send(GameObject go, List<string> rest)
    {
        if (rest.Count == 0) return "expects METHOD";
        string name = rest[0];
        var args = rest.Skip(1).ToList();
        var candidates = go.GetComponents<Component>().Where(c => c != null)
            .SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == name).Select(m => (c, m)))
            .ToList();
        if (candidates.Count == 0) return "no component has a public method " + name;
        // Parameters left out take their default values.
        foreach (var (c, m) in candidates.Where(x => x.m.GetParameters().Length >= args.Count && x.m.GetParameters().Count(p => !p.IsOptional) <= args.Count)
                     .OrderBy(x => x.m.GetParameters().Count(p => p.ParameterType == typeof(string))))
        {
            var ps = m.GetParameters();
            var values = new object[ps.Length];
            bool ok = true;
            for (int i = 0; i < ps.Length && ok; i++)
                if (i < args.Count) ok = Convert(args[i], ps[i].ParameterType, out values[i]);
                else values[i] = ps[i].DefaultValue;
            if (!ok) continue;
            SelectFor(go);
            object result;
            try { result = m.Invoke(c, values); }
            catch (TargetInvocationException e) { return "called " + c.GetType().Name + "." + name + ": " + e.InnerException?.GetType().Name + ": " + e.InnerException?.Message; }
            return "called " + c.GetType().Name + "." + name + (m.ReturnType == typeof(void) ? "" : " = " + result);
        }
        return "no " + name + " takes " + (args.Count == 0 ? "no arguments" : string.Join(" ", args));
    }

    static bool Convert(string arg, Type t, out object value)
    {
        value = null;
        var inv = CultureInfo.InvariantCulture;
        if (t == typeof(string)) { value = arg; return true; }
        if (t == typeof(bool)) { bool ok = bool.TryParse(arg, out bool b); value = b; return ok; }
        if (t == typeof(int)) { bool ok = int.TryParse(arg, NumberStyles.Integer, inv, out int i); value = i; return ok; }
        if (t == typeof(float)) { bool ok = float.TryParse(arg, NumberStyles.Float, inv, out float f); value = f; return ok; }
        if (t.IsEnum) { bool ok = Enum.TryParse(t, arg, true, out object e); value = e; return ok; }
        if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
        {
            var go = Find(arg);
            if (go == null) return false;
            value = t == typeof(GameObject) ? go : go.GetComponent(t);
            return value is UnityEngine.Object o && o != null;
        }
        return false;
    }

    static string Num(float f) => f.ToString("0.###", CultureInfo.InvariantCulture);
}

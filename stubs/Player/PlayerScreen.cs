// Stand-in for the Unity player's screen: prints the active objects with the state of their UI and renderer components.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerHost
{
    string Show(string path)
    {
        var sb = new StringBuilder();
        if (path == null)
        {
            sb.Append("scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            foreach (var root in PlayerLoop.SceneRoots().Where(g => g != null && g.activeInHierarchy)) Tree(root, 1, sb);
            return sb.ToString();
        }
        var go = Find(path);
        if (go == null) return "show " + path + ": not found";
        if (!go.activeInHierarchy) return "show " + path + ": not active";
        sb.Append("show " + PathOf(go));
        Tree(go, 1, sb);
        return sb.ToString();
    }

    static void Tree(GameObject go, int depth, StringBuilder sb)
    {
        sb.Append('\n').Append(' ', depth * 2).Append(go.name);
        foreach (var s in State(go)) sb.Append("  ").Append(s);
        foreach (Transform child in go.transform)
            if (child.gameObject.activeSelf) Tree(child.gameObject, depth + 1, sb);
    }

    static IEnumerable<string> State(GameObject go)
    {
        foreach (var c in go.GetComponents<Component>())
        {
            if (c == null || c is Transform) continue;
            if (c is Behaviour b && !b.enabled) { yield return "(" + c.GetType().Name + " off)"; continue; }
            switch (c)
            {
                case InputField f: yield return "InputField " + Quote(f.text) + (f.isFocused ? " focused" : "") + Interactable(f); break;
                case Text t: yield return "Text " + Quote(t.text); break;
                case TMP_Text t: yield return "TextMeshPro " + Quote(t.text); break;
                case Slider s: yield return "Slider " + Num(s.value) + " [" + Num(s.minValue) + ".." + Num(s.maxValue) + "]" + Interactable(s); break;
                case Toggle t: yield return "Toggle " + (t.isOn ? "on" : "off") + Interactable(t); break;
                case Dropdown d: yield return "Dropdown " + d.value + " " + Quote(d.options.Count > d.value ? d.options[d.value].text : "") + " of " + string.Join("|", d.options.Select(o => o.text)) + Interactable(d); break;
                case Button bt: yield return "Button" + (bt.IsInteractable() ? "" : " not interactable"); break;
                case Image i: yield return "Image " + Hex(i.color) + (i.sprite != null && i.sprite.name != "blank" ? " sprite " + i.sprite.name : "") + (i.fillAmount < 1f ? " fill " + Num(i.fillAmount) : ""); break;
                case TextMesh tm: yield return "TextMesh " + Quote(tm.text); break;
                case SpriteRenderer sr: yield return "SpriteRenderer " + (sr.sprite != null ? sr.sprite.name : "none") + " " + Hex(sr.color); break;
                case Renderer r: yield return r.GetType().Name + (r.sharedMaterial != null ? " " + Hex(r.sharedMaterial.color) : ""); break;
                case Camera _: yield return "Camera"; break;
                case Canvas _: yield return "Canvas"; break;
                case AudioSource a: yield return "AudioSource " + (a.isPlaying ? "playing" : "stopped") + " volume " + Num(a.volume); break;
                case Collider col: yield return col.GetType().Name; break;
                case MonoBehaviour m when m.GetType().Assembly == typeof(StaticTranslation).Assembly && !(m is StaticTranslation): yield return "[" + m.GetType().Name + "]"; break;
            }
        }
    }

    static string Interactable(Selectable s) => s.IsInteractable() ? "" : " not interactable";

    static string Quote(string s) => s == null ? "null" : "\"" + s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\"", "\\\"") + "\"";

    static string Hex(Color c)
    {
        int B(float v) => Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
        return "#" + B(c.r).ToString("X2") + B(c.g).ToString("X2") + B(c.b).ToString("X2") + B(c.a).ToString("X2");
    }
}

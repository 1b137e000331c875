// Stand-in for Unity's QualitySettings, RenderSettings, GUI/GUIStyle (OnGUI draws nothing), Font and TextAsset.
namespace UnityEngine
{
    public static partial class QualitySettings
    {
        static int level = 5;
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
        internal static void Reset() => level = 5;
    }

    internal static class RenderState
    {
#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => PlayerLoop.onReset += Reset;
#pragma warning restore CA2255

        internal static void Reset()
        {
            QualitySettings.Reset();
            RenderSettings.skybox = null;
            RenderTexture.active = null;
            GUI.color = GUI.backgroundColor = GUI.contentColor = Color.white;
            GUI.enabled = true;
            GUI.depth = 0;
        }
    }

    public static partial class RenderSettings
    {
        public static Material skybox;
    }

    public static partial class GUI
    {
        public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
        public static bool enabled = true;
        public static int depth;
    }

    public partial class GUIStyle
    {
        public int fontSize;
        public bool richText, wordWrap;
        public Font font;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { fontSize = other.fontSize; richText = other.richText; wordWrap = other.wordWrap; font = other.font; }
    }

    public partial class Font : Object
    {
        public Font() { name = ""; }
        public Font(string name) { this.name = name; }
    }

    public partial class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { name = ""; data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        public string text => System.Text.Encoding.UTF8.GetString(data);
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }
}

// Stand-in for Unity's QualitySettings, GUI/GUIStyle (OnGUI draws nothing), Font and TextAsset.
namespace UnityEngine
{
    public static partial class QualitySettings
    {
        // The player keeps the chosen level from one start to the next, in a file of the game's folder.
        const string file = "quality.txt";
        internal static int level = -1;
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => level >= 0 ? level : level = System.IO.File.Exists(file) && int.TryParse(System.IO.File.ReadAllText(file), out int kept) ? kept : names.Length - 1;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => System.IO.File.WriteAllText(file, "" + (level = Mathf.Clamp(index, 0, names.Length - 1)));
    }

    internal static class RenderState
    {
#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => PlayerLoop.onReset += () => { QualitySettings.level = -1; RenderTexture.active = null; };
#pragma warning restore CA2255
    }

    public static partial class GUI
    {
        public static Color color = Color.white;
    }

    public partial class GUIStyle
    {
    }

    public partial class Font : Object
    {
    }

    public partial class TextAsset : Object
    {
        public TextAsset(string text) { name = ""; this.text = text ?? ""; }
        public string text { get; }
    }
}

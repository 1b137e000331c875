// Stand-in for Unity's QualitySettings, GUI/GUIStyle (OnGUI draws nothing), Font and TextAsset.
namespace UnityEngine
{
    public static partial class QualitySettings
    {
        static int level = 5;
        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
    }

    internal static class RenderState
    {
#pragma warning disable CA2255
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => PlayerLoop.onReset += () => { QualitySettings.SetQualityLevel(5); RenderTexture.active = null; };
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

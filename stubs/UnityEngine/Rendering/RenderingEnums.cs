// Stand-in for the UnityEngine.Rendering enums the scripts set on renderers.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { On = 1, TwoSided = 2 }
}

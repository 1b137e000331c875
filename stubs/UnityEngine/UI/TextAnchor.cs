// Stand-in for Unity's TextAnchor: where text sits in its box.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, LowerCenter = 7 }
}

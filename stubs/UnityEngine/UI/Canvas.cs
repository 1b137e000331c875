// Stand-in for Unity's Canvas: the root the UI objects sit under (nothing is drawn).
namespace UnityEngine
{
    public sealed partial class Canvas : Behaviour
    {
    }
}

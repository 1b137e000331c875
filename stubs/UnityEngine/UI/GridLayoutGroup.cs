// Stand-in for Unity's GridLayoutGroup: keeps its cell size.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
    }
}

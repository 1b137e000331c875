// Stand-in for Unity's Graphic and MaskableGraphic: a UI element's colour.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract partial class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public abstract partial class MaskableGraphic : Graphic
    {
    }
}

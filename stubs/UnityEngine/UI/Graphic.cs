// Stand-in for Unity's Graphic and MaskableGraphic: a UI element's colour and raycast flag.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract partial class Graphic : UIBehaviour
    {
        protected Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget { get; set; } = true;
    }

    public abstract partial class MaskableGraphic : Graphic
    {
    }
}

// Stand-in for Unity's UI Image: keeps its sprite, colour and fill amount.
namespace UnityEngine.UI
{
    public partial class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = System.Math.Clamp(value, 0f, 1f);
        }
    }
}

// Stand-in for Unity's UI Text: keeps its text, font and layout settings.
namespace UnityEngine.UI
{
    public partial class Text : MaskableGraphic
    {
        string m_Text = "";

        public Text()
        {
            m_Color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        }

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize = 10;
        public int resizeTextMaxSize = 40;
    }
}

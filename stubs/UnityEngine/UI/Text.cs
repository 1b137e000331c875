// Stand-in for Unity's UI Text: keeps its text, font and layout settings.
namespace UnityEngine.UI
{
    public partial class Text : MaskableGraphic
    {
        string m_Text = "";

        public Text()
        {
            color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        }

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public Font font;
        public TextAnchor alignment;
        public bool resizeTextForBestFit;
        public int resizeTextMaxSize = 40;
    }
}

// Stand-in for TextMesh Pro's TMP_Text and TextMeshProUGUI: keep their text.
using UnityEngine.UI;

namespace TMPro
{
    public abstract partial class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";

        public void SetText(string sourceText) => text = sourceText ?? "";
    }

    public partial class TextMeshProUGUI : TMP_Text
    {
    }
}

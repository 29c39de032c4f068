// Stands in for TextMeshPro (TMPro.TMP_Text, TextMeshProUGUI): nothing is drawn; the text is kept.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string m_text = string.Empty;

        public virtual string text { get { return m_text; } set { m_text = value; } }

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}

// Stand-in for the TextMesh Pro plug-in's UI text (TMPro): a text holder; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;

        public virtual string text { get { return m_text; } set { m_text = value; } }
        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}

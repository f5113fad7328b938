using UnityEngine;
using UnityEngine.UI;

namespace Zenrovan.UI
{
    /// <summary>
    /// Shows a value in a text through a format
    /// </summary>
    public abstract class UIDisplay : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("The text to display in, the text on this object by default")]
        private Text displayText;

        [SerializeField]
        [Tooltip("The format of the display")]
        protected string format = "{0}";

        protected virtual void Awake()
        {
            if (!displayText)
            {
                displayText = GetComponent<Text>();
            }
        }

        /// <summary>
        /// Shows the value through the format
        /// </summary>
        protected void SetDisplayText(string value)
        {
            displayText.text = string.Format(format, value);
        }
    }
}

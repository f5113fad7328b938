/*
 * UI Text that accepts int or float values from UnityEvents; floats are formatted with the current
 * culture.
 */
using Zenrovan.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Zenrovan.UI
{
    public class TextExtension : Text
    {
        public void SetIntValue(int value)
        {
            text = value.ToString();
        }

        public void SetFloatValue(float value)
        {
            text = value.ToString();
        }
    }
}

using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Shows a field in the inspector only while another field holds the given value. Inspector only,
    /// it has no effect at runtime.
    /// </summary>
    public class DisplayIfAttribute : PropertyAttribute
    {
        public string fieldName;
        public object value;

        public DisplayIfAttribute(string fieldName, object value)
        {
            this.fieldName = fieldName;
            this.value = value;
        }
    }
}

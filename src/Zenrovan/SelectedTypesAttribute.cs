using System;
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Limits the types the inspector offers for a <see cref="DynamicValue"/>
    /// </summary>
    public class SelectedTypesAttribute : PropertyAttribute
    {
        public Type[] types;

        public SelectedTypesAttribute(params Type[] types)
        {
            this.types = types;
        }
    }
}

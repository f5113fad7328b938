/*
 * A value set in the inspector whose type is chosen there: one of Types.VariableTypes (bool, int,
 * float, string), kept in a field of its own. Compare tests another value against it: numbers by
 * size, bools and strings only for equality.
 */
using System;
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// A bool, int, float or string value chosen in the inspector
    /// </summary>
    [Serializable]
    public class DynamicValue
    {
        [Tooltip("The type of the value")]
        [SerializeField]
        private VariableType type = VariableType.INT;

        [SerializeField]
        private bool boolValue;

        [SerializeField]
        private int intValue;

        [SerializeField]
        private float floatValue;

        [SerializeField]
        private string stringValue;

        /// <summary>
        /// The value, of the chosen type
        /// </summary>
        public object Value
        {
            get
            {
                switch (type)
                {
                    case VariableType.BOOL:
                        return boolValue;
                    case VariableType.INT:
                        return intValue;
                    case VariableType.FLOAT:
                        return floatValue;
                    case VariableType.STRING:
                        return stringValue;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// The type of the value
        /// </summary>
        public Type ValueSetType { get { return type.ToType(); } }

        /// <summary>
        /// Whether the other value stands in the given relation to this value (other mode Value); false for null
        /// </summary>
        /// <param name="other">The value to test</param>
        /// <param name="mode">The comparison</param>
        public bool Compare(object other, ComparisonMode mode)
        {
            if (other == null || Value == null)
            {
                return false;
            }

            if (type == VariableType.INT || type == VariableType.FLOAT)
            {
                int order = Convert.ToDouble(other).CompareTo(Convert.ToDouble(Value));
                switch (mode)
                {
                    case ComparisonMode.EQUAL:
                        return order == 0;
                    case ComparisonMode.NOT_EQUAL:
                        return order != 0;
                    case ComparisonMode.LESS:
                        return order < 0;
                    case ComparisonMode.LESS_OR_EQUAL:
                        return order <= 0;
                    case ComparisonMode.GREATER:
                        return order > 0;
                    default:
                        return order >= 0;
                }
            }

            switch (mode)
            {
                case ComparisonMode.EQUAL:
                    return Value.Equals(other);
                case ComparisonMode.NOT_EQUAL:
                    return !Value.Equals(other);
                default:
                    return false;
            }
        }
    }
}

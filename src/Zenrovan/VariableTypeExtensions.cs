using System;

namespace Zenrovan
{
    public static class VariableTypeExtensions
    {
        /// <summary>
        /// The system type of the variable type, null for NONE
        /// </summary>
        /// <param name="variableType">The variable type</param>
        public static Type ToType(this VariableType variableType)
        {
            if (variableType == VariableType.NONE)
            {
                return null;
            }

            return Types.VariableTypes[(int)variableType - 1];
        }
    }
}

namespace Zenrovan
{
    /// <summary>
    /// How a value is compared with a <see cref="DynamicValue"/>
    /// </summary>
    public enum ComparisonMode
    {
        EQUAL,
        NOT_EQUAL,
        LESS,
        LESS_OR_EQUAL,
        GREATER,
        GREATER_OR_EQUAL
    }
}

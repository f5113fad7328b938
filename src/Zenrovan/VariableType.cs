namespace Zenrovan
{
    /// <summary>
    /// The type of a value passed with an event, NONE for no value; the others follow <see cref="Types.VariableTypes"/>
    /// </summary>
    public enum VariableType
    {
        NONE,
        BOOL,
        INT,
        FLOAT,
        STRING
    }
}

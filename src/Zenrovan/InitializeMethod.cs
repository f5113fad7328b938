namespace Zenrovan
{
    /// <summary>
    /// The Unity message on which a component initializes itself
    /// </summary>
    public enum InitializeMethod
    {
        AWAKE,
        START,
        ENABLE
    }
}

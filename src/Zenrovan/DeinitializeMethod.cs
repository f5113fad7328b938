namespace Zenrovan
{
    /// <summary>
    /// The Unity message on which a component deinitializes itself
    /// </summary>
    public enum DeinitializeMethod
    {
        DISABLE,
        DESTROY
    }
}

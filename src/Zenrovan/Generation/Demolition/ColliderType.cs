namespace Zenrovan.Generation.Demolition
{
    /// <summary>
    /// The collider a chunk is given
    /// </summary>
    public enum ColliderType
    {
        NONE,
        BOX,
        MESH
    }
}

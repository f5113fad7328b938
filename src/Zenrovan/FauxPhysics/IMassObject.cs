namespace Zenrovan.FauxPhysics
{
    /// <summary>
    /// An object that adds mass
    /// </summary>
    public interface IMassObject
    {
        float Mass { get; }
    }
}

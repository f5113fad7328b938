namespace Zenrovan
{
    /// <summary>
    /// A component told when its object has been spawned
    /// </summary>
    public interface ISpawnable
    {
        void OnSpawn();
    }
}

namespace Zenrovan
{
    /// <summary>
    /// A component that can be set up again from code
    /// </summary>
    public interface IInitializable
    {
        bool Initialized { get; }
        void Initialize();
    }
}

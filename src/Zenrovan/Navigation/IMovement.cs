namespace Zenrovan.Navigation
{
    /// <summary>
    /// A component that moves its object to a target
    /// </summary>
    public interface IMovement
    {
        bool Moving { get; }

        void Move(Target target);
        void Stop();
    }
}

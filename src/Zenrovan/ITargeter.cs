namespace Zenrovan
{
    /// <summary>
    /// A component that acts on a target handed to it
    /// </summary>
    public interface ITargeter
    {
        Target OurTarget { get; set; }

        void ClearTarget();
    }
}

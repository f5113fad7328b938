namespace Zenrovan.Timing
{
    /// <summary>
    /// A source of the current time
    /// </summary>
    public interface ITimeKeeper
    {
        float Time { get; }
    }
}

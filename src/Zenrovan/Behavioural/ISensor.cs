namespace Zenrovan.Behavioural
{
    /// <summary>
    /// A component that detects interests around it
    /// </summary>
    public interface ISensor
    {
    }
}

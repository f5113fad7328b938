namespace Zenrovan.Rendering
{
    /// <summary>
    /// The shape of a fade curve
    /// </summary>
    public enum Graph
    {
        LINEAR,
        EXPONENTIAL
    }
}

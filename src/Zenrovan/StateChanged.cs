namespace Zenrovan
{
    /// <summary>
    /// A notification that some state has changed, with no arguments
    /// </summary>
    public delegate void StateChanged();
}

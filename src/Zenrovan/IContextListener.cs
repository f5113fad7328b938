namespace Zenrovan
{
    /// <summary>
    /// A component told when a context it listens to changes
    /// </summary>
    public interface IContextListener
    {
        void ContextChanged(object context);
    }
}

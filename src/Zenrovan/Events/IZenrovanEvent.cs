namespace Zenrovan.Events
{
    /// <summary>
    /// A receiver of a <see cref="GlobalEvent"/>, invoked with or without a value
    /// </summary>
    public interface IZenrovanEvent
    {
        UnityEngine.Object Owner { get; }

        void InvokeEvent();

        void InvokeEvent(object value);
    }
}

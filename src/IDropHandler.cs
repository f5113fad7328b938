using UnityEngine.EventSystems;

/// <summary>
/// Receives the request to drop what is held before the menu opens (not the pointer drop of UnityEngine.EventSystems)
/// </summary>
public interface IDropHandler : IEventSystemHandler
{
    void OnDrop(BaseEventData eventData);
}

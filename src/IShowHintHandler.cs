using UnityEngine.EventSystems;

/// <summary>
/// Receives the gamepad request to show the hint
/// </summary>
public interface IShowHintHandler : IEventSystemHandler
{
    void OnShowHint(BaseEventData eventData);
}

using UnityEngine.EventSystems;

/// <summary>
/// Receives the gamepad dismiss button from the CursorController
/// </summary>
public interface IDismissButtonHandler : IEventSystemHandler
{
    void OnDismissButton(BaseEventData eventData);
}

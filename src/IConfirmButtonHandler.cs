using UnityEngine.EventSystems;

/// <summary>
/// Receives the gamepad confirm button from the CursorController
/// </summary>
public interface IConfirmButtonHandler : IEventSystemHandler
{
    void OnConfirmButton(BaseEventData eventData);
}

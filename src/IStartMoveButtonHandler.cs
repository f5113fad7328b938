using UnityEngine.EventSystems;

/// <summary>
/// Receives the gamepad button that starts the character's run
/// </summary>
public interface IStartMoveButtonHandler : IEventSystemHandler
{
    void OnStartMoveButton(BaseEventData eventData);
}

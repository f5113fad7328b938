using UnityEngine.EventSystems;

/// <summary>
/// Receives the gamepad rotation of a block; the sign of axisData is the direction
/// </summary>
public interface IRotateBlockHandler : IEventSystemHandler
{
    void OnRotateBlock(BaseEventData eventData, float axisData);
}

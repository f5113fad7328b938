using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Receives the gamepad request to swap the selected block for the one of another tin
/// </summary>
public interface ISwapBlockHandler : IEventSystemHandler
{
    void OnSwapBlock(BaseEventData eventData, GameObject nextBlockButton);
}

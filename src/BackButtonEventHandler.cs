/*
 * Raises an inspector-set event on Escape, letting one shared focus object limit which instance
 * responds.
 */
using UnityEngine;
using UnityEngine.Events;

public class BackButtonEventHandler : MonoBehaviour
{
    private static GameObject focusedObject;

    public UnityEvent onBackKeyPressed;

    private void Update()
    {
        // Focus is static and shared; while it is null, every active instance fires on a single
        // press.
        if( focusedObject != null && gameObject != focusedObject ) return;

        if( Input.GetKeyDown( KeyCode.Escape ) )
        {
            onBackKeyPressed.Invoke();
        }
    }

    public void SetFocuse( GameObject objectToFocus )
    {
        focusedObject = objectToFocus;
    }

    public void ClearFocus()
    {
        focusedObject = null;
    }
}

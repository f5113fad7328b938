/*
 * Shows this object only while the broadcast step ID is in its list, and hides it outright under
 * controller input when disableOnXBox is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialStepCheck : MonoBehaviour
{
    [SerializeField] bool disableOnXBox = default;
    [SerializeField] List<int> tutorialStepIDs = default;

    public void CurrentStep( int id )
    {
        if( CursorController.UsingController && disableOnXBox )
        {
            gameObject.SetActive( false );

            return;
        }

        if( tutorialStepIDs.Contains( id ) )
        {
            gameObject.SetActive( true );
        }
        else
        {
            gameObject.SetActive( false );
        }
    }
}

/*
 * Shows this object as a drag hint during listed tutorial steps. It holds at a start transform for
 * 1.5 s, then tweens to an end position over 3 s and repeats from the start until the step
 * changes. Under controller input it simply hides.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class TutorialDragBlock : MonoBehaviour
{
    [SerializeField] List<TutorialDragData> tutorialDragData = default;
    [System.Serializable] public struct TutorialDragData
    {
        public int tutorialStep;
        public Transform dragStartTransform;
        public Vector3 dragEndPosition;
    }

    Tweener tweener;

    public void OnTutorialStepChange( int step )
    {
        if( CursorController.UsingController )
        {
            gameObject.SetActive( false );

            return;
        }

        int index = tutorialDragData.FindIndex(x => x.tutorialStep == step);

        if( index >= 0 )
        {
            // An object that is already showing keeps its current loop, even when the step changes
            // to another listed step.
            if(gameObject.activeSelf)
                return;

            tweener.Kill();

            StopAllCoroutines();

            if( tutorialDragData[ index ].dragStartTransform )
            {
                gameObject.SetActive( true );
                transform.position = tutorialDragData[ index ].dragStartTransform.position;
                StartCoroutine( DelayTween(index) );
            }
        }
        else
        {
            tweener.Kill();

            gameObject.SetActive( false );
        }
    }

    IEnumerator DelayTween(int index)
    {
        float timeStart = Time.time;
        while (Time.time - timeStart < 1.5f)
        {
            // Follows the start transform during the hold, in case the transform moves.
            transform.position = tutorialDragData[index].dragStartTransform.position;
            yield return null;
        }

        TweenFinger(index);
    }

    void TweenFinger(int index)
    {
        transform.position = tutorialDragData[ index ].dragStartTransform.position;
        // OnComplete restarts from the start position, so the loop runs until the tween is killed.
        tweener = transform.DOMove(tutorialDragData[ index ].dragEndPosition, 3f).OnComplete(() =>
        {
            TweenFinger(index);
        });
    }
}

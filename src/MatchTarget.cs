/*
 * Checks whether a block sits on its partner target and whether its rotation matches a configured
 * angle, reporting each result through UnityEvents. The partner is the other MatchTarget that
 * shares this matchID. StartCheckExactMatch must run first to pick the partner and start a
 * per-frame check; CheckPosition and the rotation checks give one-off answers. With a controller
 * the block's own transform is compared, otherwise the object that DragableSnapping reports as
 * snapped. Awake registers this component on a BlockController when one is present, and the
 * tutorial methods revert or redirect a step when a block is released or deselected.
 */
using Zenrovan.Events;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using Zenrovan.Control;
using NodeCanvas.StateMachines;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Zenrovan.SceneUtility;

public class MatchTarget : MonoBehaviour
{
    [SerializeField] private int matchID = 0;
    [SerializeField] private Vector3 rotationToMatch;
    [SerializeField] private bool needExactMatch = false;
    public GlobalEvent hideMatchTarget;

    public TutorialData tutorialData;
    public int tutorialID;

    public UnityEvent onMatch;
    public UnityEvent onMismatch;
    public UnityEvent onExactMatch;
    public UnityEvent onNotExactMatch;
    public UnityEvent onMatchRotation;
    public UnityEvent onRotationMismatch;

    public UnityEvent controllerOnExactMatch;
    public UnityEvent controllerOnDeselect;

    /// <summary>
    /// Partner chosen by StartCheckExactMatch; it is null until then, and CheckPosition does
    /// nothing while it is null.
    /// </summary>
    private MatchTarget target;
    private DragableSnapping dragableSnapping;
    private Zenrovan.BlockController blockController;
    private Coroutine rotationCheck;

    private void Awake()
    {
        dragableSnapping = GetComponent<DragableSnapping>();
        blockController = GetComponent<Zenrovan.BlockController>();
        if(blockController != null)
        {
            blockController.matchTarget = this;
        }
    }

    public void StartCheckExactMatch()
    {
        MatchTarget[] matchTargets = FindObjectsOfType<MatchTarget>();
        foreach (MatchTarget match in matchTargets)
        {
            // The name test excludes a copy with the same name; the first qualifying object
            // returned by FindObjectsOfType wins.
            if (match != this && match.matchID == matchID && match.gameObject.name != gameObject.name)
            {
                target = match;
                break;
            }
        }

        // Stops every coroutine on this component, including a pending rotation check, so only one
        // exact-match loop runs.
        StopAllCoroutines();
        if (target != null)
        {
            StartCoroutine(CheckExactMatch());
        }
    }

    /// <summary>
    /// While a partner exists, invokes onExactMatch or onNotExactMatch on every frame, so listeners
    /// get repeated calls rather than one call per change.
    /// </summary>
    IEnumerator CheckExactMatch()
    {
        while (true)
        {
            if (target == null)
            {
                yield return null;
            }
            else
            {
                Transform snappedObject = CursorController.UsingController ? transform : dragableSnapping.SnappedObject;
                // X must be within 0.1 of the partner. With needExactMatch, Y must also be within
                // 0.1. Otherwise overshoot away from zero is allowed: for a partner at y 2, y 2.5
                // gives 0.5 > -0.1 and matches, while y 1.8 gives -0.2 and fails. A partner at
                // exactly y 0 never matches.
                if (snappedObject != null && Mathf.Abs(target.transform.position.x - snappedObject.position.x) < 0.1f &&
                    ((needExactMatch && Mathf.Abs(target.transform.position.y - snappedObject.position.y) < 0.1f) ||
                    (!needExactMatch && ((target.transform.position.y > 0 && snappedObject.position.y - target.transform.position.y > -0.1f) ||
                    (target.transform.position.y < 0 && snappedObject.position.y - target.transform.position.y < 0.1f)))))
                {
                    onExactMatch.Invoke();
                    if (CursorController.UsingController)
                    {
                        controllerOnExactMatch.Invoke();
                    }
                }
                else
                {
                    onNotExactMatch.Invoke();
                }
                yield return null;
            }
        }
    }

    public void ShowMatchTarget(int id)
    {
        if(matchID == id)
            gameObject.SetActive(true);
    }

    public void HideMatchTarget(int id)
    {
        if (matchID == id)
            gameObject.SetActive(false);
    }

    public void CheckPosition()
    {
        CheckPosition(false);
    }

    public void CheckPosition(bool invokeOnMismatch)
    {
        if (target != null)
        {
            Transform snappedObject = CursorController.UsingController ? transform : dragableSnapping.SnappedObject;
            if (snappedObject != null && Mathf.Abs(target.transform.position.x - snappedObject.position.x) < 0.1f &&
                ((needExactMatch && Mathf.Abs(target.transform.position.y - snappedObject.position.y) < 0.1f) ||
                (!needExactMatch && ((target.transform.position.y > 0 && snappedObject.position.y - target.transform.position.y > -0.1f) ||
                (target.transform.position.y < 0 && snappedObject.position.y - target.transform.position.y < 0.1f)))))
            {
                onMatch.Invoke();
            }
            else
            {
                // With a controller, a miss raises onMismatch only when the caller asks for it
                // through invokeOnMismatch.
                if (!CursorController.UsingController || invokeOnMismatch)
                {
                    onMismatch.Invoke();
                }
            }
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Only for mouse or touch input: sends the block back, hides its target through the global
    /// event, reverts the tutorial step and cancels the pending deselect.
    /// </summary>
    public void TutorialOnRelease()
    {
        if (!CursorController.UsingController)
        {
            RewindPosition rewind = GetComponent<RewindPosition>();
            if(rewind != null)
            {
                rewind.Rewind();
            }
            if (hideMatchTarget != null)
                hideMatchTarget.InvokeGlobal(matchID);
            if (tutorialData != null)
                tutorialData.UndoCompleteTutorial(tutorialID);

            blockController.CancelDeselect();
            StopAllCoroutines();
        }
    }

    public void TutorialOnDeselect()
    {
        // During step Prologue1_3 the selection moves to the second block button, which needs at
        // least two registered buttons.
        if (tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue1_3)
        {
            if (BlockButtonController.AllControllers.Count >= 2)
            {
                if (BlockButtonController.AllControllers[1] != null)
                {
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(BlockButtonController.AllControllers[1].gameObject);
                    BlockButtonController.AllControllers[1].EnableDisplayObject();
                    controllerOnDeselect.Invoke();
                }
            }
        }
    }

    public void CheckRotation()
    {
        if (rotationCheck != null)
            StopCoroutine(rotationCheck);
        rotationCheck = StartCoroutine(DelayCheckRotation());
    }

    IEnumerator DelayCheckRotation()
    {
        yield return new WaitForSeconds(0.2f);
        // localEulerAngles lies in 0 to 360, so rotationToMatch must use that range (270, not
        // -90); a squared difference under 0.03 allows about 0.17 degrees on a single axis.
        if ((transform.localEulerAngles - rotationToMatch).sqrMagnitude < 0.03f)
        {
            onMatchRotation.Invoke();
        }
        else
        {
            onRotationMismatch.Invoke();
        }
    }

    /// <summary>
    /// Uses the same 0.03 threshold as DelayCheckRotation but without its 0.2 second wait, and
    /// reports only a mismatch.
    /// </summary>
    public void CheckRotationForMismatch()
    {
        if((transform.localEulerAngles - rotationToMatch).sqrMagnitude >= 0.03f)
        {
            onMismatch.Invoke();
        }
    }

    public void ShowTutorialHint()
    {
        if(HintsManager.Instance != null)
        {
            HintsManager.Instance.ShowConfirm();
        }
    }
}

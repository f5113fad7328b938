/*
 * A selectable UI button that takes one item from its inventory and spawns a block when it is
 * pressed or confirmed. A static registry of live buttons lets callers cycle to the next non-empty
 * one. A button counts as empty when its canvas group stops blocking raycasts, and that flag is
 * toggled by the inventory callbacks. Some tutorial steps block clicks on the button at registry
 * index 1 or hide its display. Update also re-anchors a grandparent rect whenever the button's
 * rotation changes.
 */
using System;
using System.Collections.Generic;
using Zenrovan;
using Zenrovan.Collections.InventorySystem;
using Zenrovan.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BlockButtonController : Selectable, IConfirmButtonHandler
{
    /// <summary>
    /// Buttons register in Awake and unregister in OnDestroy, so order follows Awake order; the
    /// tutorial checks refer to index 1 of this list.
    /// </summary>
    private static List<BlockButtonController> controllers = new List<BlockButtonController>();

    public static List<BlockButtonController> AllControllers
    {
        get
        {
            return controllers;
        }
    }

    public Spawner Spawner { get { return spawner; } }
    [SerializeField] private GlobalEvent deselectAllEvent = default;
    [SerializeField] private InventoryAccessor inventoryAccessor = default;
    [SerializeField] private Spawner spawner = default;
    [SerializeField] private Animator buttonAnimator = default;
    [SerializeField] private CanvasGroup canvasGroup = default;
    [SerializeField] private TutorialData tutorialData = default;
    [SerializeField] private GameObject buttonDisplayObject = default;

    /// <summary>
    /// Shared search cursor for cyclic lookup. OnButtonClick sets it to the clicked button's index,
    /// and GetNextAvailableBlockButton moves it.
    /// </summary>
    private static int currentIndex = 0;
    private float prevRotation = 0f;

    /// <summary>
    /// When startFromCurrentIndex is true, the search steps one place at a time from currentIndex
    /// (backward if inverse), wrapping at the ends, and checks the starting button last. For
    /// example, with 3 buttons, currentIndex 1 and a forward search, it checks 2, then 0, then 1.
    /// Otherwise it scans from the start, or from the end if inverse. If nothing is found, it
    /// returns null when asked to; otherwise it returns the first registered button, or null if
    /// there are none.
    /// </summary>
    public static BlockButtonController GetNextAvailableBlockButton( bool returnNullIfAllEmpty = false, bool startFromCurrentIndex = false, bool inverse = false )
    {
        if( startFromCurrentIndex )
        {
            // Pulls a stale index back into range after buttons have been removed.
            if( currentIndex >= controllers.Count ) currentIndex = 0;

            int prevIndex = currentIndex;

            do
            {
                if( inverse )
                {
                    currentIndex--;

                    if( currentIndex < 0 )
                    {
                        currentIndex = controllers.Count - 1;
                    }
                }
                else
                {
                    currentIndex++;

                    if( currentIndex >= controllers.Count )
                    {
                        currentIndex = 0;
                    }
                }

                // currentIndex keeps the found position, so the next call carries on from this
                // button.
                if( !controllers[ currentIndex ].IsEmpty() ) return controllers[ currentIndex ];
            }
            while( currentIndex != prevIndex );
        }
        else
        {
            if( inverse )
            {
                for( int i = controllers.Count - 1; i >= 0; i-- )
                {
                    if( !controllers[ i ].IsEmpty() ) return controllers[ i ];
                }
            }
            else
            {
                for( int i = 0; i < controllers.Count; i++ )
                {
                    if( !controllers[ i ].IsEmpty() ) return controllers[ i ];
                }
            }
        }

        if( returnNullIfAllEmpty ) return null;

        if( controllers.Count > 0 ) return controllers[ 0 ];

        return null;
    }

    protected override void Awake()
    {
        base.Awake();

        controllers.Add( this );
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        controllers.Remove( this );

        // Destroying any block button puts the shared tutorial data back to the Default step.
        tutorialData.SetTutorialStep(TutorialData.TutorialStepName.Default);
    }

    void Update()
    {
        // Anchors are recomputed only when the z rotation has changed since the last frame.
        if(prevRotation != transform.eulerAngles.z)
        {
            prevRotation = transform.eulerAngles.z;

            var rect = transform.parent.parent as RectTransform;
            // The test is true when this button and the rect's parent are either both near 0° or
            // both not near 0°. For example, a button at 0° under a parent at 180° takes the else
            // branch and gets anchors 0.8–0.9.
            if((Mathf.Abs(transform.eulerAngles.z % 360f) < 1f && Mathf.Abs(rect.parent.eulerAngles.z % 360) < 1f) || Mathf.Abs(transform.eulerAngles.z % 360f) >= 1f && Mathf.Abs(rect.parent.eulerAngles.z % 360) >= 1f)
            {
                rect.anchorMax = new Vector2(0.98f, rect.anchorMax.y);
                rect.anchorMin = new Vector2(0.88f, rect.anchorMin.y);
            }
            else
            {
                rect.anchorMax = new Vector2(0.9f, rect.anchorMax.y);
                rect.anchorMin = new Vector2(0.8f, rect.anchorMin.y);
            }
        }
    }

    public override void OnPointerDown( PointerEventData eventData )
    {
        base.OnPointerDown( eventData );

        // A pointer press marks input as non-controller, while OnConfirmButton marks it as
        // controller; tutorial visibility reads this flag.
        CursorController.UsingController = false;

        OnButtonClick();
    }

    public override void OnMove( AxisEventData eventData )
    {
        base.OnMove( eventData );

        // Left and right leave the buttons and select a block through
        // BlockController.GetNextBlock. Other directions stay with the base Selectable navigation.
        if( eventData.moveDir == MoveDirection.Left || eventData.moveDir == MoveDirection.Right )
        {
            if( BlockController.AllBlockControllers.Count > 0 )
            {
                // When the camera's z angle is above 150°, left and right are swapped before the
                // lookup.
                if( Camera.main.transform.localEulerAngles.z > 150f )
                {
                    if( eventData.moveDir == MoveDirection.Left )
                    {
                        eventData.moveDir = MoveDirection.Right;
                    }
                    else
                    {
                        eventData.moveDir = MoveDirection.Left;
                    }
                }

                EventSystem.current.SetSelectedGameObject( Zenrovan.BlockController.GetNextBlock( eventData.moveDir ) );
            }
        }
    }

    public void OnConfirmButton( BaseEventData eventData )
    {
        // A confirm is ignored while the button is empty.
        if( !canvasGroup.blocksRaycasts ) return;

        CursorController.UsingController = true;

        OnButtonClick();
    }

    private void OnButtonClick()
    {
        if( IsInteractable() )
        {
            // C1L1_2 and C1L1_6 block every button; the other listed steps block only the button
            // at registry index 1.
            if( tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue1_1 && controllers.IndexOf( this ) == 1
            || tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_2
            || tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_6
            || tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_3 && controllers.IndexOf( this ) == 1
            || tutorialData.CurrentStep == TutorialData.TutorialStepName.C1L1_4 && controllers.IndexOf( this ) == 1
            || tutorialData.CurrentStep == TutorialData.TutorialStepName.C7L1_1 && controllers.IndexOf( this ) == 1 
            || tutorialData.CurrentStep == TutorialData.TutorialStepName.C7L1_2 && controllers.IndexOf( this ) == 1 )

            { return; }

            // The steps run in this order: remember this button as the cursor, deselect all, take
            // one item, spawn, and hide hints.
            currentIndex = controllers.IndexOf( this );

            deselectAllEvent.InvokeGlobal();

            inventoryAccessor.RemoveItem();

            spawner.Spawn();

            HintsManager.Instance.HideHints();
        }
    }

    /// <summary>
    /// Fills the empty flag back in: blocksRaycasts is the state IsEmpty reads.
    /// </summary>
    public void OnInventoryPopulated()
    {
        canvasGroup.blocksRaycasts = true;
    }

    public void OnInventoryEmptied()
    {
        canvasGroup.blocksRaycasts = false;
    }

    public void OnBlockButtonEnter()
    {
        buttonAnimator.SetBool( "Showing", true );
    }

    public void OnBlockButtonExit()
    {
        buttonAnimator.SetBool( "Showing", false );
    }

    /// <summary>
    /// Disables interaction until OnRewind re-enables it; this overload is separate from the
    /// navigation override.
    /// </summary>
    public void OnMove()
    {
        interactable = false;
    }

    public void OnRewind()
    {
        interactable = true;
    }

    public bool IsEmpty()
    {
        return ( !canvasGroup.blocksRaycasts );
    }

    public void OnTutorialStepChange( int step )
    {
        // Only the button at registry index 1 reacts. The listed steps hide its display, C7L1_3
        // shows it, and Prologue1_3 shows it only under non-controller input; any other step
        // leaves it as it is.
        if(step == (int)TutorialData.TutorialStepName.Prologue1_1 && controllers.IndexOf( this ) == 1
           || (step == (int)TutorialData.TutorialStepName.Prologue1_4 && controllers.IndexOf( this ) == 1)
            || (step == (int)TutorialData.TutorialStepName.C1L1_3 && controllers.IndexOf(this) == 1)
            || (step == (int)TutorialData.TutorialStepName.C7L1_1 && controllers.IndexOf(this) == 1)
           || (step == (int)TutorialData.TutorialStepName.C7L1_2 && controllers.IndexOf(this) == 1)
           || (step == (int)TutorialData.TutorialStepName.C7L1_4 && controllers.IndexOf(this) == 1))
        {
            buttonDisplayObject.SetActive( false );
        }
        else if((step == (int)TutorialData.TutorialStepName.C7L1_3 && controllers.IndexOf( this ) == 1) || (step == (int)TutorialData.TutorialStepName.Prologue1_3 && controllers.IndexOf( this ) == 1 && !CursorController.UsingController))
        {
            buttonDisplayObject.SetActive( true );
        }
    }

    public void EnableDisplayObject()
    {
        buttonDisplayObject.SetActive( true );
    }
}

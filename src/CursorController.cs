/*
 * Turns gamepad input into Unity UI events through a singleton cursor with one active state object
 * at a time. Update reads the shared static ControllerInput through its ReadInput delegate and,
 * when there is input, hands it to the current nested state, which sends move, confirm, dismiss,
 * rotate, swap, menu or hint events through the EventSystem. LateUpdate places the cursor anchors
 * and highlight over the current selection and picks a fallback selection when there is none. It
 * also switches between the in-game, hub and menu states from the menu Animator's "Enter" bool.
 * States change through ChangeState or ReturnToPreviousState, which call Exit on the old state and
 * Enter on the new one and keep one level of history. The static UsingController flag and its
 * saved copy wasUsingController keep their values across scene loads.
 */
using Zenrovan;
using DG.Tweening;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.PlayerLoop;
using UnityStandardAssets._2D;

public class CursorController : Singleton<CursorController>
{
    /// <summary>
    /// Minimum unscaled seconds between rotate events while a stick or trigger is held in
    /// CursorInGameState; move events use their own 0.1 second spacing in IssueMoveDirectionEvent.
    /// </summary>
    private const float AxisRepeatInterval = 0.2f;
    /// <summary>
    /// PlayerPrefs flag for the controller tutorial prompt: 0 means it has not been shown yet, and
    /// Awake writes 1 when it switches to the tutorial state.
    /// </summary>
    private const string ControllerTutorialPrefsKey = "ControllerTutorial";
    /// <summary>
    /// Seconds after a level loads during which Update ignores all input, so no state sees input in
    /// that window.
    /// </summary>
    private const float LoadingTime = 1;
    /// <summary>
    /// Stores the button layout choice through GameSaveManager; nonzero means the alternative
    /// layout, where X dismisses and B starts movement.
    /// </summary>
    private const string AlternativeControlPrefsKey = "AlternativeControl";

    public static ControllerInput Controller { get => controllerInput; }
    /// <summary>
    /// True while the gamepad drives the cursor; LateUpdate hides the cursor and highlight when it
    /// is false, and the in-game and menu states set it to true on every frame that has input.
    /// </summary>
    public static bool UsingController;
    /// <summary>
    /// Saved copy of UsingController, restored by ResetControllerState and by Awake after the first
    /// scene.
    /// </summary>
    private static bool wasUsingController;
    /// <summary>
    /// Created once and kept static, so every later CursorController reuses the same input reader.
    /// </summary>
    private static ControllerInput controllerInput;
    /// <summary>
    /// Looked up on first use when the start-move button is pressed, then reused.
    /// </summary>
    private PlatformerCharacter2D cachedCharacter = null;

    public GameObject menuButton;
    public GameObject firstMenuButton;
    public GameObject highlight;
    public GameObject tutorialPrompt;
    public TutorialData tutorialData;
    public SettingsUIController settingsUIController;

    public bool AlternativeControl { get => alternativeControl; }
    /// <summary>
    /// Loaded in Awake, changed only by the tutorial state and saved when that state is confirmed
    /// with A.
    /// </summary>
    private bool alternativeControl;

    /// <summary>
    /// Unscaled time of the last rotate event, compared against AxisRepeatInterval.
    /// </summary>
    private float rotateTriggerTime;
    /// <summary>
    /// Unscaled time of the last move event, used to space repeats while a direction is held.
    /// </summary>
    private float moveTriggerTime;

    /// <summary>
    /// Selection saved when the player starts movement, so OnRewind can select it again.
    /// </summary>
    private GameObject previousSelected;

    private Animator menuAnimator;
    private RectTransform cachedRectTransform;
    private Image cursorImage;
    private HubNextLevel hubNextLevel;
    /// <summary>
    /// While true the hub state ignores all input; set in Awake for the Hub scene and cleared three
    /// seconds later by DelayUnblockButton.
    /// </summary>
    private bool buttonsBlocked;
    /// <summary>
    /// Static, so only the first Awake in the session detects joysticks; later scenes restore the
    /// previous flag.
    /// </summary>
    private static bool isFirstTime = true;

    /// <summary>
    /// The state objects are plain serialized classes held by this component; each one needs
    /// Initialize before its Update, because they reach the controller through the reference
    /// Initialize stores.
    /// </summary>
    [SerializeField]
    private CursorInGameState cursorInGameState;
    [SerializeField]
    private CursorInGameMenuState cursorInGameMenuState;
    [SerializeField]
    private CursorInGameHintState cursorInGameHintState;
    [SerializeField]
    private CursorHubState cursorHubState;
    [SerializeField]
    private CursorIAPState cursorIAPState;
    [SerializeField]
    private CursorCutsceneState cursorCutsceneState;
    [SerializeField]
    private CursorTutorialState cursorTutorialState;

    /// <summary>
    /// Can stay null when the scene is not the Hub and no in-game state is assigned; Update and
    /// Awake check for that.
    /// </summary>
    private BaseCursorState currentState;
    /// <summary>
    /// One level of history only: ChangeState overwrites it and ReturnToPreviousState clears it.
    /// </summary>
    private BaseCursorState previousState;

    /// <summary>
    /// Set by RecordControllerState to stop LateUpdate from turning the highlight back on until
    /// ResetControllerState clears it.
    /// </summary>
    private bool turnOffCursor;

    #region MonoBehaviour

    private void Awake()
    {
        base.Awake();

        // Cursor position is set later through these anchors, so this component needs a
        // RectTransform on the same object.
        cachedRectTransform = GetComponent<RectTransform>();
        cursorImage = GetComponent<Image>();

        if (menuButton != null)
        {
            menuAnimator = menuButton.GetComponentInParent<Animator>();
        }

        if (cursorImage != null)
        {
            // Starts hidden; nothing in this class turns the image back on.
            cursorImage.enabled = false;
        }

        // The ReadInput delegate set here is what Update calls each frame to refresh the button
        // and axis fields.
        if (controllerInput == null)
        {
            controllerInput = new ControllerInput();
            controllerInput.InitializeRewired();
            controllerInput.ReadInput = controllerInput.ReadRewiredInput;
        }

        if (isFirstTime)
        {
            // First scene only: the gamepad counts as active if any joystick is connected at
            // startup.
            UsingController = ReInput.controllers.joystickCount > 0;
            wasUsingController = UsingController;
            isFirstTime = false;
        }
        else
        {
            UsingController = wasUsingController;
        }

        // Hub input is blocked for three seconds after load, and Update already skips the first
        // second. So hub buttons respond only after about three seconds, when DelayUnblockButton
        // clears the block.
        if (SceneManager.GetActiveScene().name == "Hub")
        {
            OnBlockButton(true);
            unblockButtonDelay = StartCoroutine(DelayUnblockButton());
            hubNextLevel = FindObjectOfType<HubNextLevel>();
            // cursorHubState is used here without a null check, so Hub scenes need it assigned.
            cursorHubState.Initialize(this);
            currentState = cursorHubState;
        }
        else if (cursorInGameState != null)
        {
            // The hint state is set up together with the in-game state because ToggleHint can
            // switch between them at any time.
            cursorInGameState.Initialize(this);
            cursorInGameHintState.Initialize(this);
            currentState = cursorInGameState;
        }

        if (cursorInGameMenuState != null)
        {
            cursorInGameMenuState.Initialize(this);
        }

        if (cursorTutorialState != null)
        {
            cursorTutorialState.Initialize(this);
        }

        // Shows the controller tutorial once per save: it needs an active gamepad, an unset
        // PlayerPrefs flag and a prompt object. The scene's normal state goes into previousState
        // so that confirming the tutorial returns to it.
        if (UsingController && PlayerPrefs.GetInt(ControllerTutorialPrefsKey, 0) == 0 && tutorialPrompt != null)
        {
            PlayerPrefs.SetInt(ControllerTutorialPrefsKey, 1);

            previousState = currentState;
            currentState = cursorTutorialState;
        }

        // Any nonzero saved value selects the alternative layout.
        alternativeControl = GameSaveManager.Instance.GetInt(AlternativeControlPrefsKey, 0) != 0;

        // Only the first array is null-checked; each array holds the hint objects for one layout,
        // and exactly one set is active.
        if (controlTutorial1Object != null)
        {
            for (int i = 0; i < controlTutorial1Object.Length; i++)
            {
                controlTutorial1Object[i].SetActive(!alternativeControl);
            }

            for (int i = 0; i < controlTutorial2Object.Length; i++)
            {
                controlTutorial2Object[i].SetActive(alternativeControl);
            }
        }

        if (cursorIAPState != null)
        {
            cursorIAPState.Initialize(this);
        }

        // Called once for the starting state; of the state classes only the tutorial state
        // overrides Enter, and it shows the prompt.
        if (currentState != null)
        {
            currentState.Enter();
        }
    }

    private void Update()
    {
        // Don't process any more input if we are still loading the level
        if (Time.timeSinceLevelLoad < LoadingTime)
        {
            return;
        }

        if (controllerInput.ReadInput != null)
		{
            // Refreshes the input fields before HasInput reads them.
            controllerInput.ReadInput();
        }

		if (controllerInput.HasInput())
        {
            // A fresh event data object is built for each frame that has input, and the current
            // state uses it for every event it sends that frame.
            BaseEventData eventData = new BaseEventData(EventSystem.current);

            if (currentState != null)
            {
                currentState.Update(controllerInput, eventData);
            }
        }
    }

    private void LateUpdate()
    {
        // The cursor and highlight stay hidden when the gamepad is not in use and during tutorial
        // steps Prologue1_5 and Prologue2_4.
        if (!UsingController || tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue1_5 || tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue2_4)
        {
            if (cursorImage != null)
            {
                cursorImage.enabled = false;
            }

            if (highlight != null)
            {
                highlight.SetActive(false);
            }
        }
        else if (UsingController)
        {
            // Fallback when the selection is missing or inactive. In the hub it starts
            // HighlightNextLevel and skips the rest of this frame. In game it selects the next
            // available block button, or skips the rest of the frame if there is none.
            if (EventSystem.current.currentSelectedGameObject == null || EventSystem.current.currentSelectedGameObject.activeInHierarchy == false)
            {
                if (currentState != null && currentState == cursorHubState)
                {
                    StartCoroutine(hubNextLevel.HighlightNextLevel());
                    return;
                }
                else if (currentState != null && currentState == cursorInGameState)
                {
                    if (BlockButtonController.GetNextAvailableBlockButton() == null)
                    {
                        return;
                    }

                    EventSystem.current.SetSelectedGameObject(BlockButtonController.GetNextAvailableBlockButton().gameObject);
                }
            }


            // turnOffCursor keeps the highlight hidden between RecordControllerState and
            // ResetControllerState.
            if (highlight != null && turnOffCursor == false)
            {
                highlight.SetActive(true);
            }


            GameObject selected = EventSystem.current.currentSelectedGameObject;

            if (selected != null && selected.activeInHierarchy)
            {
                // On a screen-space overlay canvas the transform position is already in screen
                // pixels. For example, a button at (960, 540) on a 1920x1080 screen gives viewport
                // (0.5, 0.5), and setting both anchors there centres the cursor on it.
                // IsRenderMode needs a Canvas among the selection's parents.
                if (selected.transform is RectTransform && IsRenderMode(selected.transform, RenderMode.ScreenSpaceOverlay))
                {
                    // It's easier to just set the anchors like this than to try to convert the selected position to rect position and everything
                    Vector3 pos = Camera.main.ScreenToViewportPoint(selected.transform.position);
                    cachedRectTransform.anchorMin = pos;
                    cachedRectTransform.anchorMax = pos;
                }
                else
                {
                    // Other objects are converted from world space to viewport coordinates, and
                    // the highlight follows them in world space. In the overlay branch the
                    // highlight is not moved.
                    Vector3 pos = Camera.main.WorldToViewportPoint(selected.transform.position);

                    cachedRectTransform.anchorMin = pos;
                    cachedRectTransform.anchorMax = pos;

                    if (highlight != null)
                    {
                        highlight.transform.position = selected.transform.position;
                    }
                }
            }
        }
        else
        {
            if (cursorImage != null)
            {
                cursorImage.enabled = false;
            }

            if (highlight != null)
            {
                highlight.SetActive(false);
            }
        }

        // Runs every frame, so the state follows the menu Animator whatever opened or closed the
        // menu. ToggleMenu only clicks the button and relies on this check to change state.
        if (menuAnimator != null && menuAnimator.gameObject.activeSelf)
        {
            bool isEnter = menuAnimator.GetBool("Enter");

            if (isEnter)
            {
                // Menu is open
                if (currentState == cursorInGameState || currentState == cursorHubState)
                {
                    ChangeState(cursorInGameMenuState);
                }
            }
            else
            {
                // Menu is closed
                if (currentState == cursorInGameMenuState)
                {
                    // The scene name decides which normal state to return to when the menu closes.
                    if (SceneManager.GetActiveScene().name == "Hub")
                    {
                        ChangeState(cursorHubState);
                    }
                    else
                    {
                        ChangeState(cursorInGameState);
                    }
                }
            }
        }

        // Leaves the hint state once the selection has moved off the HintsManager object.
        if (HintsManager.Instance != null && EventSystem.current.currentSelectedGameObject != HintsManager.Instance.gameObject && currentState == cursorInGameHintState)
        {
            ChangeState(cursorInGameState);
        }
    }

    #endregion MonoBehaviour

    #region CursorController

    public void SetMenuButton(GameObject target)
    {
        menuButton = target;
        // target must not be null, since its parent Animator is fetched right away for the menu
        // check in LateUpdate.
        menuAnimator = menuButton.GetComponentInParent<Animator>();

    }
    public void SetFirstMenuButton(GameObject target)
    {
        firstMenuButton = target;
    }

    /// <summary>
    /// Restores the saved controller flag and, in game, selects again the object that was selected
    /// when movement started.
    /// </summary>
    public void OnRewind()
    {
        ResetControllerState();

        if (currentState == cursorInGameState)
        {
            EventSystem.current.SetSelectedGameObject(previousSelected);
        }
    }

    /// <summary>
    /// Opposite of RecordControllerState. For example, after Record with the gamepad active, Reset
    /// sets UsingController back to true and lets the highlight show again.
    /// </summary>
    public void ResetControllerState()
    {
        turnOffCursor = false;
        UsingController = wasUsingController;
    }

    public void RecordControllerState()
    {
        turnOffCursor = true;
        wasUsingController = UsingController;
    }

    public void OnBlockButton(bool block)
    {
        // Cancels any pending delayed unblock, so an explicit call is not undone by the three
        // second timer.
        if (unblockButtonDelay != null)
        {
            StopCoroutine(unblockButtonDelay);
            unblockButtonDelay = null;
        }

        buttonsBlocked = block;
    }
    Coroutine unblockButtonDelay = null;
    /// <summary>
    /// WaitForSeconds uses scaled time, so a changed time scale changes this delay.
    /// </summary>
    private IEnumerator DelayUnblockButton()
    {
        yield return new WaitForSeconds(3.0f);

        OnBlockButton(false);
    }

    public void EnterIAP()
    {
        // ChangeState records the current state, so ExitIAP can return to it.
        ChangeState(cursorIAPState);
    }

    public void ExitIAP()
    {
        ReturnToPreviousState();
    }

    private bool IsRenderMode(Transform targetTransform, RenderMode renderMode)
    {
        // Looks up the nearest Canvas above the transform; with no Canvas above it there is
        // nothing to read renderMode from.
        return targetTransform.GetComponentInParent<Canvas>().renderMode == renderMode;
    }

    #endregion

    #region Input

    /// <summary>
    /// Closing selects a block button and opening drops onto the current selection, then selects
    /// the first menu button. Both paths end by clicking menuButton, which opens or closes the
    /// menu, and LateUpdate then switches state from the Animator.
    /// </summary>
    public void ToggleMenu()
    {
        if (currentState == cursorInGameMenuState)
        {
            // Close the current menu

            BlockButtonController blockButton = BlockButtonController.GetNextAvailableBlockButton();
            if (blockButton != null)
            {
                EventSystem.current.SetSelectedGameObject(blockButton.gameObject);
            }
        }
        else if (currentState == cursorInGameState || currentState == cursorHubState)
        {
            BaseEventData eventData = new BaseEventData(EventSystem.current);
            // Open it
            ExecuteEvents.Execute<IDropHandler>(EventSystem.current.currentSelectedGameObject, eventData, (x, y) => x.OnDrop(eventData));

            // Set the highlight to the first correct button. It doesn't quite work because sometimes this function triggers before the menu is open, so the highlight is in a different place, but it's better than nothing. If the button actually exists.
            EventSystem.current.SetSelectedGameObject(firstMenuButton);
        }

        PointerEventData pointerEvent = new PointerEventData(EventSystem.current);

        ExecuteEvents.Execute<IPointerClickHandler>(menuButton, pointerEvent, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>
    /// Sends show-hint to the HintsManager object, then toggles between the hint and in-game states
    /// and moves the selection to match. From any other state only the event is sent.
    /// </summary>
    private void ToggleHint(BaseEventData eventData)
    {
        if (HintsManager.Instance != null && HintsManager.Instance.gameObject.activeSelf)
        {
            ExecuteEvents.Execute<IShowHintHandler>(HintsManager.Instance.gameObject, eventData, (x, y) => x.OnShowHint(eventData));

            if (currentState == cursorInGameHintState)
            {
                BlockButtonController blockButton = BlockButtonController.GetNextAvailableBlockButton();
                EventSystem.current.SetSelectedGameObject(blockButton != null ? blockButton.gameObject : null);
                ChangeState(cursorInGameState);
            }
            else if (currentState == cursorInGameState)
            {
                EventSystem.current.SetSelectedGameObject(HintsManager.Instance.gameObject);
                ChangeState(cursorInGameHintState);
            }
        }
    }

    private void ToggleSettings()
    {
        EventSystem.current.SetSelectedGameObject(firstMenuButton);
        
        PointerEventData pointerEvent = new PointerEventData(EventSystem.current);

        if (firstMenuButton.activeInHierarchy)
        {
            ExecuteEvents.Execute<IPointerClickHandler>(firstMenuButton, pointerEvent, ExecuteEvents.pointerClickHandler);
        }
        else
        {
            ExecuteEvents.Execute<IPointerClickHandler>(menuButton, pointerEvent, ExecuteEvents.pointerClickHandler);
        }
    }

    private bool IssueMoveDirectionEvent(BaseEventData eventData)
    {
        // Move input is ignored during tutorial steps Prologue1_5, Prologue2_3 and Prologue2_4.
        if (tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue1_5 || tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue2_3 || tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue2_4)
        {
            return false;
        }

        if (controllerInput.up || controllerInput.down || controllerInput.left || controllerInput.right || controllerInput.leftStickUp || controllerInput.leftStickDown || controllerInput.leftStickLeft || controllerInput.leftStickRight)
        {
            // We don't want to send the event over and over again if the analog stick is held in the same direction
            if (Time.unscaledTime > moveTriggerTime + 0.1f)
            {
                moveTriggerTime = Time.unscaledTime;

                AxisEventData axisEvent = new AxisEventData(EventSystem.current);
                axisEvent.moveDir = MoveDirection.None;

                // When several directions are held, the first match wins in the order up, down,
                // left, right. For example, up and right held together give Up.
                if (controllerInput.up || controllerInput.leftStickUp)
                {
                    axisEvent.moveDir = MoveDirection.Up;
                }
                else if (controllerInput.down || controllerInput.leftStickDown)
                {
                    axisEvent.moveDir = MoveDirection.Down;
                }
                else if (controllerInput.left || controllerInput.leftStickLeft)
                {
                    axisEvent.moveDir = MoveDirection.Left;
                }
                else if (controllerInput.right || controllerInput.leftStickRight)
                {
                    axisEvent.moveDir = MoveDirection.Right;
                }

                // The handler receives axisEvent, which carries the direction, not the shared
                // eventData.
                ExecuteEvents.Execute<IMoveHandler>(EventSystem.current.currentSelectedGameObject, eventData, (x, y) => x.OnMove(axisEvent));
                // Returns true only when an event went out; callers use that to skip their other
                // checks.
                return true;
            }
        }

        return false;
    }

    private bool IssueConfirmEvent(BaseEventData eventData)
    {
        // Confirm is ignored during the same three tutorial steps as move.
        if (tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue1_5 || tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue2_3 || tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue2_4)
        {
            return false;
        }

        if (controllerInput.buttonA || controllerInput.rightStick)
        {
            // With nothing selected, the first press only selects a block button and does not
            // confirm.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                // If nothing is selected, select something
                BlockButtonController blockButton = BlockButtonController.GetNextAvailableBlockButton();
                if (blockButton != null)
                {
                    EventSystem.current.SetSelectedGameObject(blockButton.gameObject);
                }
            }
            else
            {
                // Confirm the current thing
                ExecuteEvents.Execute<IConfirmButtonHandler>(EventSystem.current.currentSelectedGameObject, eventData, (x, y) => x.OnConfirmButton(eventData));
            }
            // Returns true whenever confirm was pressed, even if only a selection was made, which
            // ends the caller's else-if chain.
            return true;
        }

        return false;
    }

    private bool IssueDismissEvent(BaseEventData eventData)
    {
        // Unlike move and confirm, dismiss is still allowed at step Prologue2_3.
        if (tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue1_5 || tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue2_4)
        {
            return false;
        }

        // B dismisses in the default layout and X in the alternative one; CursorInGameState uses
        // the other button of the pair to start movement.
        if ((!alternativeControl && controllerInput.buttonB) || (alternativeControl && controllerInput.buttonX))
        {
            ExecuteEvents.Execute<IDismissButtonHandler>(EventSystem.current.currentSelectedGameObject, eventData, (x, y) => x.OnDismissButton(eventData));
            return true;
        }

        return false;
    }

    #endregion
    #region States

    /// <summary>
    /// Plain classes, not components; nested so they can use the controller's private members
    /// through the reference stored by Initialize.
    /// </summary>
    public abstract class BaseCursorState
    {
        protected CursorController cursorController;

        public virtual void Initialize(CursorController controller)
        {
            cursorController = controller;
        }

        public virtual void Update(ControllerInput controllerInput, BaseEventData eventData)
        { }

        public virtual void LateUpdate()
        { }

        public virtual void Enter()
        { }

        public virtual void Exit()
        { }
    }

    [Serializable]
    public class CursorInGameState : BaseCursorState
    {
        public override void Update(ControllerInput controllerInput, BaseEventData eventData)
        {
            // Any gamepad input while in game marks the gamepad as active, so LateUpdate shows the
            // cursor again.
            UsingController = true;
            if (cursorController.IssueMoveDirectionEvent(eventData))
            {

            }
            if (controllerInput.rightStickX != 0.0f || controllerInput.leftTrigger != 0.0f || controllerInput.rightTrigger != 0.0f || controllerInput.rightStickY != 0.0f)
            {
                // Rotation repeats at most every AxisRepeatInterval. Steps before Prologue2_1
                // other than Default return before the timestamp is updated, which also skips the
                // button handling below for that frame.
                if (Time.unscaledTime > cursorController.rotateTriggerTime + AxisRepeatInterval)
                {
                    if (cursorController.tutorialData.CurrentStep < TutorialData.TutorialStepName.Prologue2_1 && cursorController.tutorialData.CurrentStep != TutorialData.TutorialStepName.Default)
                    {
                        return;
                    }

                    cursorController.rotateTriggerTime = Time.unscaledTime;
                    
                    float val = 0;

                    // The stick wins over the triggers and its stronger axis gives the value. For
                    // example, X 0.3 and Y -0.8 give -0.8. Otherwise the left trigger gives a
                    // negative value and the right trigger a positive one.
                    if (controllerInput.rightStickX != 0.0f || controllerInput.rightStickY != 0.0f)
                    {
                        val = Mathf.Abs(controllerInput.rightStickX) > Mathf.Abs(controllerInput.rightStickY) ? controllerInput.rightStickX : controllerInput.rightStickY;
                    }
                    else if (controllerInput.leftTrigger != 0.0f)
                    {
                        val = -controllerInput.leftTrigger;
                    }
                    else if (controllerInput.rightTrigger != 0.0f)
                    {
                        val = controllerInput.rightTrigger;
                    }

                    ExecuteEvents.Execute<IRotateBlockHandler>(EventSystem.current.currentSelectedGameObject, eventData, (x, y) => x.OnRotateBlock(eventData, val));
                }
            }

            // Confirm, start-move, dismiss, swap, start and select are checked in that order, and
            // only the first match runs each frame.
            if (cursorController.IssueConfirmEvent(eventData))
            {

            }
            else if ((cursorController.alternativeControl == false && controllerInput.buttonX) || (cursorController.alternativeControl && controllerInput.buttonB))
            {
                // Saves the gamepad flag and the selection so OnRewind can restore them, then
                // clears UsingController so the cursor hides while the character moves.
                wasUsingController = UsingController;
                cursorController.previousSelected = EventSystem.current.currentSelectedGameObject;

                if (cursorController.cachedCharacter == null)
                {
                    cursorController.cachedCharacter = FindObjectOfType<PlatformerCharacter2D>();
                }

                if (cursorController.cachedCharacter != null)
                {
                    ExecuteEvents.Execute<IStartMoveButtonHandler>(cursorController.cachedCharacter.gameObject, eventData, (x, y) => x.OnStartMoveButton(eventData));
                }
                UsingController = false;
            }
            else if (cursorController.IssueDismissEvent(eventData))
            {

            }
            else if(controllerInput.buttonY || controllerInput.leftStick || controllerInput.leftShoulderPad || controllerInput.rightShoulderPad)
            {
                // Swapping is disabled during tutorial steps Prologue1_1 through Prologue1_5.
                if (cursorController.tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue1_1 ||
                    cursorController.tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue1_2 ||
                    cursorController.tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue1_3 ||
                    cursorController.tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue1_4 ||
                    cursorController.tutorialData.CurrentStep == TutorialData.TutorialStepName.Prologue1_5)
                {
                    return;
                }

                // The left shoulder flag is passed on as the third argument; the swap event goes
                // to the current selection with the block found here.
                BlockButtonController blockButtonController = BlockButtonController.GetNextAvailableBlockButton(true, true, controllerInput.leftShoulderPad);
                if (blockButtonController != null)
                {
                    ExecuteEvents.Execute<ISwapBlockHandler>(EventSystem.current.currentSelectedGameObject, eventData, (x, y) => x.OnSwapBlock(eventData, blockButtonController.gameObject));
                }
            }
            else if (controllerInput.start)
            {
                // In the prologue, start opens the controller tutorial instead of the menu.
                if (SceneManager.GetActiveScene().name == "PrologueLevel")
                {
                    cursorController.ShowTutorial();
                }
                else
                {
                    cursorController.ToggleMenu();
                }
            }
            else if (controllerInput.select && HintsManager.Instance != null)
            {
                cursorController.ToggleHint(eventData);
            }
        }
    }

    [Serializable]
    public class CursorInGameMenuState : BaseCursorState
    {
        public override void Update(ControllerInput controllerInput, BaseEventData eventData)
        {
            UsingController = true;
            if (cursorController.IssueMoveDirectionEvent(eventData))
            {

            }
            else if (controllerInput.start || controllerInput.buttonB)
            {
                cursorController.ToggleMenu();
            }
            else if (controllerInput.buttonA || controllerInput.rightStick)
            {
                // In menus, A and right-stick click send a standard submit, not the custom confirm
                // event used in game.
                ExecuteEvents.Execute<ISubmitHandler>(EventSystem.current.currentSelectedGameObject, eventData, (x, y) => x.OnSubmit(eventData));
            }
        }
    }

    [Serializable]
    public class CursorInGameHintState : BaseCursorState
    {
        public override void Update(ControllerInput controllerInput, BaseEventData eventData)
        {
            // Keeps the gamepad cursor hidden while the hint is open; Exit turns the flag back on
            // when the state is left.
            UsingController = false;
            if (cursorController.IssueConfirmEvent(eventData))
            {
            }
            else if (cursorController.IssueDismissEvent(eventData))
            {
            }
            else if (controllerInput.select)
            {
                cursorController.ToggleHint(eventData);
            }
        }
        public override void Exit()
        {
            UsingController = true;
        }
    }

    [Serializable]
    public class CursorHubState : BaseCursorState
    {
        /// <summary>
        /// Once a level is being entered this stays set, so later hub input is ignored and cannot
        /// start a second load.
        /// </summary>
        private bool enteringLevel;
        private bool inDebug;

        public override void Update(ControllerInput controllerInput, BaseEventData eventData)
        {
            // Hub input waits for both the level entry latch and the post-load button block.
            if (enteringLevel || cursorController.buttonsBlocked)
            {
                return;
            }
            else if (inDebug)
            {
                if (cursorController.IssueMoveDirectionEvent(eventData))
                {

                }
                else if (controllerInput.buttonA)
                {
                    PointerEventData pointerEvent = new PointerEventData(EventSystem.current);
                    ExecuteEvents.Execute<IPointerClickHandler>(EventSystem.current.currentSelectedGameObject, pointerEvent, ExecuteEvents.pointerClickHandler);
                }
                else if (controllerInput.buttonB || controllerInput.select)
                {
                    inDebug = false;
                }
            }
            else if (controllerInput.start)
            {
                if (!cursorController.settingsUIController.IsResetConfirmPromptVisible())
                {
                    cursorController.ToggleMenu();
                }
            }
            else if (controllerInput.buttonA)
            {
                // Tries to select every level button. If none selects and none shows its
                // highlight, it starts highlighting the next level instead.
                bool containsHighlight = false;
                for (int i = 0; i < cursorController.hubNextLevel.levelButtons.Length; i++)
                {
                    if (cursorController.hubNextLevel.levelButtons[i].SelectButton())
                    {
                        enteringLevel = true; // Prevents the input from triggering twice when we are entering the level
                        containsHighlight = true;
                    }
                    else if (cursorController.hubNextLevel.levelButtons[i].highlight.activeSelf)
                    {
                        containsHighlight = true;
                    }
                }

                if (!containsHighlight)
                {
                    cursorController.StartCoroutine(cursorController.hubNextLevel.HighlightNextLevel());
                }
            }
            else if (controllerInput.leftStickX != 0.0f || controllerInput.leftStickY != 0.0f)
            {
                for (int i = 0; i < cursorController.hubNextLevel.levelButtons.Length; i++)
                {
                    // The raw stick vector goes to every level button.
                    cursorController.hubNextLevel.levelButtons[i].OnLeftStick(new Vector2(controllerInput.leftStickX, controllerInput.leftStickY));
                }
            }
            else if (controllerInput.rightTrigger > 0.0f)
            {
                cursorController.hubNextLevel.NextChapter();
            }
            else if (controllerInput.leftTrigger > 0.0f)
            {
                cursorController.hubNextLevel.PreviousChapter();
            }
            else if (controllerInput.rightShoulderPad)
            {
                cursorController.hubNextLevel.HighlightNextLevelButton();
            }
            else if (controllerInput.leftShoulderPad)
            {
                cursorController.hubNextLevel.HighlightPreviousLevelButton();
            }
            else if(controllerInput.buttonX)
            {
                // Latches only when GoToNextLevel reports a level is starting.
                enteringLevel = cursorController.hubNextLevel.GoToNextLevel();
            }
        }
    }

    [Serializable]
    public class CursorIAPState : BaseCursorState
    {
        public override void Update(ControllerInput controllerInput, BaseEventData eventData)
        {
            // Unlike the other states, all three checks run every frame, so one frame can both
            // move and confirm.
            cursorController.IssueMoveDirectionEvent(eventData);
            cursorController.IssueDismissEvent(eventData);
            cursorController.IssueConfirmEvent(eventData);
        }
    }

    /// <summary>
    /// Keeps the default empty Update, so input is ignored during cutscenes.
    /// </summary>
    [Serializable]
    public class CursorCutsceneState : BaseCursorState
    {
    }

    [Serializable]
    public class CursorTutorialState : BaseCursorState
    {
        public override void Enter()
        {
            // Shows the prompt on entry; Awake only reaches this state when tutorialPrompt is set.
            cursorController.tutorialPrompt.SetActive(true);
        }

        public override void Update(ControllerInput controllerInput, BaseEventData eventData)
        {
            // A saves the current layout choice, hides the prompt and returns to the state saved
            // before the tutorial.
            if (controllerInput.buttonA)
            {
                GameSaveManager.Instance.SetInt(AlternativeControlPrefsKey, cursorController.alternativeControl ? 1 : 0);
                if (cursorController.tutorialPrompt != null && cursorController.tutorialPrompt.activeSelf)
                {
                    cursorController.tutorialPrompt.SetActive(false);
                }
                cursorController.ReturnToPreviousState();
            }
            else if (controllerInput.buttonX)
            {
                // X flips the layout, and left or right set the default or alternative layout
                // directly; the hint objects change right away.
                cursorController.alternativeControl = !cursorController.alternativeControl;
                UpdateAlternativeControlTutorialObject();
            }
            else if (controllerInput.left || controllerInput.leftStickLeft)
            {
                cursorController.alternativeControl = false;
                UpdateAlternativeControlTutorialObject();
            }
            else if (controllerInput.right || controllerInput.leftStickRight)
            {
                cursorController.alternativeControl = true;
                UpdateAlternativeControlTutorialObject();
            }
        }

        private void UpdateAlternativeControlTutorialObject()
        {
            // Same rule as in Awake: the first array is shown for the default layout and the
            // second for the alternative one.
            for (int i = 0; i < cursorController.controlTutorial1Object.Length; i++)
            {
                cursorController.controlTutorial1Object[i].SetActive(!cursorController.alternativeControl);
            }

            for (int i = 0; i < cursorController.controlTutorial2Object.Length; i++)
            {
                cursorController.controlTutorial2Object[i].SetActive(cursorController.alternativeControl);
            }
        }
    }

    #endregion States

    #region Misc

    public void StartCutscene()
    {
        ChangeState(cursorCutsceneState);
    }

    public void ShowTutorial()
    {
        ChangeState(cursorTutorialState);
    }

    private void ChangeState(BaseCursorState state)
    {
        // Does nothing when the target is already current. currentState must not be null here
        // because Exit is called on it.
        if (currentState != state)
        {
            previousState = currentState;
            previousState.Exit();

            currentState = state;
            currentState.Enter();
        }
    }

    /// <summary>
    /// With no recorded state it falls back by scene name, to the hub state in the Hub and the
    /// in-game state elsewhere. For example, in game: ShowTutorial, then A, returns to the in-game
    /// state and clears previousState, so the next return uses the fallback again.
    /// </summary>
    public void ReturnToPreviousState()
    {
        if (previousState == null)
        {
            // When we return to the Hub from a level SetState won't have been called so we won't know which simple state we are in until this function is first called
            if (SceneManager.GetActiveScene().name == "Hub")
            {
                previousState = cursorHubState;
            }
            else
            {
                previousState = cursorInGameState;
            }
        }

        // Still null only when the fallback state field is unassigned.
        if (previousState == null)
        {
            return;
        }

        // The old state exits before the new one enters, the same order as in ChangeState.
        currentState.Exit();

        currentState = previousState;
        previousState = null;

        currentState.Enter();
    }

    #endregion Misc
    /// <summary>
    /// Hint objects for the default layout, shown when alternativeControl is false.
    /// </summary>
    public GameObject[] controlTutorial1Object;
    /// <summary>
    /// Hint objects for the alternative layout, shown when alternativeControl is true.
    /// </summary>
    public GameObject[] controlTutorial2Object;
}

/*
 * Turns horizontal drags into a virtual axis on CustomInput and moves focus between chapter wheels
 * once a chapter change settles. Drag handlers accumulate pointer movement into value and push it
 * through SetInputValue. StartChapter records the chapter when a drag or step begins. Half a
 * second after a change, LoadBackground compares StartChapter with HubController.CurrentChapter,
 * unfocuses the old wheel, focuses the new one, raises onChangeChapter and shows or hides the edge
 * triggers.
 */
using Zenrovan;
using Zenrovan.Events;
using Zenrovan.UserInput;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HubSwipeControls : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public int StartChapter
    {
        get;
        set;
    }

    //Input.
    public string axis;
    public CustomInput input;
    private float lastValue;

    [ReadOnly]
    public float value;

    public HubController hubController;
    public Camera characterCamera;
    public GameObject leftTrigger;
    public GameObject rightTrigger;

    public GlobalEvent onChangeChapter;

    [SerializeField]
    private ChapterWheelController[] wheelControllers;

    [SerializeField]
    private Animator fadeAnimator;

    [SerializeField]
    private Text chapterDebugText;

    void Start()
    {
        SetInputValue();

        // -1 means no previous chapter, so the first LoadBackground focuses the current wheel
        // without unfocusing another.
        StartChapter = -1;

        StartCoroutine(LoadBackground());

        for (int i = 0; i < wheelControllers.Length; i++)
        {
            if (i != hubController.CurrentChapter)
            {
                wheelControllers[i].OnWheelLostFocus();
            }
        }
    }

    public void OnDrag(PointerEventData data)
    {
        // Pointer x is taken as a fraction of screen width; moving from 0.5 to 0.6 adds (0.6 -
        // 0.5) * 4 = 0.4 to value.
        var screenPosition = Input.mousePosition.x / Screen.width;

        var difference = (screenPosition - lastValue);
        value += difference * 4;
        SetInputValue();

        lastValue = screenPosition;
    }

    public void OnBeginDrag(PointerEventData data)
    {
        value = 0;

        lastValue = Input.mousePosition.x / Screen.width;

        SetInputValue();

        // Recorded here so LoadBackground can tell afterwards whether the drag changed chapter.
        StartChapter = hubController.CurrentChapter;
    }

    public void OnEndDrag(PointerEventData data)
    {
        // Zeroing the axis on release stops a stale swipe value from remaining in CustomInput.
        value = 0;
        SetInputValue();

        StartCoroutine(LoadBackground());
    }

    private Coroutine unloadCoroutine;
    private int unloadChapter = -1;

    public IEnumerator LoadBackground()
    {
        // No work happens unless the chapter differs from StartChapter.
        if (hubController != null && hubController.CurrentChapter != StartChapter)
        {
            var cachedStartChapter = StartChapter;

            dragging = false;

            yield return new WaitForSeconds(.5f);

            if (cachedStartChapter >= 0)
            {
                wheelControllers[cachedStartChapter].OnWheelLostFocus();
            }

            if (unloadCoroutine != null) {
                yield return unloadCoroutine;
            }

            unloadCoroutine = null;

            wheelControllers[hubController.CurrentChapter].OnWheelFocus();

            onChangeChapter.InvokeGlobal(hubController.CurrentChapter);

            // Shown one-based: chapter 0 displays "C1".
            chapterDebugText.text = "C" + (hubController.CurrentChapter + 1);

            // The left trigger is hidden on chapter 0 and the right one on chapter 8, the upper
            // limit HubNextLevel clamps to.
            if (hubController.CurrentChapter == 0)
            {
                leftTrigger.SetActive(false);
            }
            else
            {
                leftTrigger.SetActive(true);
            }

            if (hubController.CurrentChapter == 8)
            {
                rightTrigger.SetActive(false);
            }
            else
            {
                rightTrigger.SetActive(true);
            }
        }
    }

    private bool dragging = true;

    public IEnumerator UnloadBackground()
    {
        dragging = true;

        if (hubController != null)
        {
            for (int i = 0; i < wheelControllers.Length; i++)
            {
                wheelControllers[i].OnWheelLostFocus();
            }
        }

        yield return null;
    }

    void SetInputValue()
    {
        // Any camera roll other than exactly 0 degrees inverts the sign sent to CustomInput.
        if (characterCamera.transform.localEulerAngles.z == 0)
        {
            input.SetAxis(axis, value);
        }
        else
        {
            input.SetAxis(axis, -value);
        }
    }
}

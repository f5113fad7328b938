/*
 * Slides a UI element in from the side when it starts and slides it back out on request, using
 * DOTween. The direction depends on the XOR of GameSettings.IsUIOptionLeft and opposite. Start
 * records the element's resting local x, and both Enter and Exit move relative to it. Delays
 * follow the sibling index, so buttons under one parent move one after another.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class LevelUIAnimation : MonoBehaviour
{
    public float distance = 300f;
    public float delayBetweenButtons = .2f;
    public bool opposite;
    public float duration = .5f;
    public Ease easeType = Ease.OutBack;

    [SerializeField]
    private UnityEngine.Events.UnityEvent onEnterTweenComplete;

    [SerializeField]
    private UnityEngine.Events.UnityEvent onExitTweenComplete;

    private float originalPosX;

    private IEnumerator Start()
    {
        transform.localEulerAngles = Vector3.zero;
        bool isLeft = GameSettings.IsUIOptionLeft;
        // When the left option and opposite differ, the offset is negative. When they match, it is
        // positive.
        if (isLeft != opposite)
        {
            transform.parent.Translate(-distance, 0f, 0f);
        }
        else
        {
            transform.parent.Translate(distance, 0f, 0f);
        }

        // The parent is moved away for one frame and then moved back by the same amount, so it
        // ends where it began.
        yield return new WaitForEndOfFrame();
        if (isLeft != opposite)
        {
            transform.parent.Translate(distance, 0f, 0f);
        }
        else
        {
            transform.parent.Translate(-distance, 0f, 0f);
        }

        // The resting x is read after the parent is restored. Enter returns to it, and Exit moves
        // away from it.
        originalPosX = transform.localPosition.x;
        StartEnter();
    }

    public void StartEnter()
    {
        StartCoroutine(Enter());
    }

    private IEnumerator Enter()
    {
        bool isLeft = GameSettings.IsUIOptionLeft;
        if (isLeft != opposite)
        {
            // This offset is scaled by lossyScale.x, but Exit adds distance to localPosition
            // directly.
            transform.Translate(-distance * transform.lossyScale.x, 0f, 0f);
        }
        else
        {
            transform.Translate(distance * transform.lossyScale.x, 0f, 0f);
        }

        // For example, sibling index 2 with a delay of 0.2 waits (2 + 1) × 0.2 = 0.6 s.
        yield return new WaitForSeconds((transform.GetSiblingIndex() + 1) * delayBetweenButtons);

        transform.DOLocalMoveX(originalPosX, duration).SetEase(easeType).OnComplete(() => onEnterTweenComplete.Invoke());
    }

    public void StartExit()
    {
        StartCoroutine(Exit());
    }

    private IEnumerator Exit()
    {
        bool isLeft = GameSettings.IsUIOptionLeft;
        yield return new WaitForSeconds((transform.GetSiblingIndex() + 1) * delayBetweenButtons);

        if (isLeft != opposite)
        {
            transform.DOLocalMoveX(originalPosX - distance, duration).SetEase(easeType).OnComplete(() =>
            {
                onExitTweenComplete.Invoke();
            });
        }
        else
        {
            transform.DOLocalMoveX(originalPosX + distance, duration).SetEase(easeType).OnComplete(() =>
            {
                onExitTweenComplete.Invoke();
            });
        }
    }
}

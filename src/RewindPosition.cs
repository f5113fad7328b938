/*
 * Tweens the object back to targetTransform, raising onStart at the end of that frame and
 * onComplete when the tween ends.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;

public class RewindPosition : MonoBehaviour
{
    public Transform targetTransform;
    public bool useInitialPosition = false;
    public float duration;
    public Ease ease;

    public UnityEvent onStart;
    public UnityEvent onComplete;

    bool rewinding;

    public RewindPosition()
    {

    }

    /// <summary>
    /// For a spawned block, targets the button whose spawner uses the same prefab; if several
    /// match, the last one wins.
    /// </summary>
    void Start()
    {
        Zenrovan.BlockController controller = GetComponent<Zenrovan.BlockController>();
        if(controller != null)
        {
            GameObject prefab = controller.PrefabConnection.Prefab;
            for(int i = 0; i < BlockButtonController.AllControllers.Count; i++)
            {
                if(BlockButtonController.AllControllers[i] != null && BlockButtonController.AllControllers[i].Spawner.Prefab == prefab)
                {
                    targetTransform = BlockButtonController.AllControllers[i].transform;
                }
            }
        }
    }

    public void Rewind()
    {
        // rewinding is never cleared in this class, so each component rewinds at most once; with
        // no target nothing happens.
        if(rewinding || targetTransform == null)
        {
            return;
        }
        rewinding = true;
        StartCoroutine(DelayedOnStart());
        transform.DOMove(targetTransform.position, duration).SetEase(ease).OnComplete(() =>
        {
            onComplete.Invoke();
        });
    }

    IEnumerator DelayedOnStart()
    {
        // Waiting until the end of the frame makes onStart fire after this frame's other updates.
        yield return new WaitForEndOfFrame();
        onStart.Invoke();
    }
}

/*
 * Shows or hides a portal after a solution check, and opens the left or right mask depending on
 * which side of the portal a target is on.
 */
using UnityEngine;
using System.Collections;

public class PortalController : MonoBehaviour
{
  public bool showIfCorrect;
  public GameObject maskLeft;
  public GameObject maskRight;

  public void Reset()
  {
    maskLeft.SetActive(false);
    maskRight.SetActive(false);
    StopAllCoroutines();
  }

  public void EnablePortalMaskBasedOnTargetPosition(Component target)
  {
    // A target left of the portal's x opens the right mask, and any other target opens the left
    // one. Reset closes both masks again.
    if(target.transform.position.x < transform.position.x)
      maskRight.SetActive(true);
    else
      maskLeft.SetActive(true);
  }

  public void EnablePortalMaskBasedOnTargetPositionDelay(Component target)
  {
    StartCoroutine(DelayEnablePortal(target));
  }

  IEnumerator DelayEnablePortal(Component target)
  {
    // Both branches wait 0.2 seconds.
    yield return new WaitForSeconds(showIfCorrect ? 0.2f : 0.2f);
    EnablePortalMaskBasedOnTargetPosition(target);
  }

  public void CheckSolution()
  {
    HintsManager.Instance.PopulateBlockPrefabs();
    // The first callback handles a correct solution and the second handles a wrong one. The portal
    // stays active only when the result matches showIfCorrect.
    HintsManager.Instance.CheckHint(
    () =>
      gameObject.SetActive(showIfCorrect),
    (index, placement) =>
      gameObject.SetActive(!showIfCorrect));
  }
}

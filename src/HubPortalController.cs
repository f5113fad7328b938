/*
 * Drives portal visuals. Opening replays the open particle, hides the small effects and disables
 * the click handler, and closing does the reverse. The vines are animated open or closed, and a
 * closed vine set is deactivated after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HubPortalController : MonoBehaviour
{
    public GameObject PortalOpenParticle;
    public GameObject PortalCloseParticle;
    public GameObject PortalSmallEffects;

    public GameObject ClickHandler;

    public Animator[] portalVineAnimators;

    public void OnPortalOpen()
    {
        // Deactivating before activating replays the effect even if the object was still active
        // from an earlier call.
        PortalOpenParticle.SetActive(false);
        PortalOpenParticle.SetActive(true);

        PortalSmallEffects.SetActive(false);

        // ClickHandler is optional, unlike the particle objects.
        if (ClickHandler != null)
        {
            ClickHandler.SetActive(false);
        }
    }

    public void OnPortalClose()
    {
        PortalCloseParticle.SetActive(false);
        PortalCloseParticle.SetActive(true);

        PortalSmallEffects.SetActive(true);

        if (ClickHandler != null)
        {
            ClickHandler.SetActive(true);
        }
    }

    public void HidePortalVines()
    {
        for (int i = 0; i < portalVineAnimators.Length; i++)
        {
            portalVineAnimators[i].SetBool("Open", false);
        }

        // Cancels an earlier pending hide so only one timer runs.
        this.StopAllCoroutines();

        StartCoroutine(DelayHidePortalVines());
    }

    IEnumerator DelayHidePortalVines()
    {
        // The three-second wait gives the closing animation time before the vines are switched
        // off.
        yield return new WaitForSeconds(3);

        for (int i = 0; i < portalVineAnimators.Length; i++)
        {
            portalVineAnimators[i].gameObject.SetActive(false);
        }
    }

    public void ShowPortalVines()
    {
        // Stopping the pending hide keeps vines reopened within three seconds from being switched
        // off afterwards.
        StopAllCoroutines();

        for (int i = 0; i < portalVineAnimators.Length; i++)
        {
            portalVineAnimators[i].gameObject.SetActive(true);
            portalVineAnimators[i].SetBool("Open", true);
        }
    }
}

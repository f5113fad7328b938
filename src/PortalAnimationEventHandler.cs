/*
 * Plays the portal open and close sounds when a collection is assigned. PortalClose always raises
 * onPortalClose, whether or not audio played.
 */
using UnityEngine;
using Zenrovan.Audio;
using UnityEngine.Events;

public class PortalAnimationEventHandler : MonoBehaviour
{
    public AudioPlayer audioPlayer;
    public AudioCollection portalOpenAudio;
    public AudioCollection portalCloseAudio;
    public UnityEvent onPortalClose;

    public void PortalOpen()
    {
        if (portalOpenAudio != null)
        {
            audioPlayer.PlayRandomWorldAudio(portalOpenAudio);
        }
    }

    public void PortalClose()
    {
        if (portalCloseAudio != null)
        {
            audioPlayer.PlayRandomWorldAudio(portalCloseAudio);
        }
        onPortalClose.Invoke();
    }


}

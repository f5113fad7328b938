/*
 * Moves a character on to the next section by firing the "Next" animator trigger, with its
 * collider off for one second. It also plays a scratch clip on request and logs a component's
 * name.
 */
using Zenrovan.Audio;
using UnityEngine;

public class BlockNavigator : MonoBehaviour
{
    public Animator squirrelAnimator;
    public Collider2D squirrelCollider;

    public AudioPlayer audioPlayer;
    public AudioClip scratchAudio;

    public void NextSection()
    {
        squirrelCollider.enabled = false;
        squirrelAnimator.SetTrigger("Next");
        StartCoroutine(ContinuePath());
    }

    private System.Collections.IEnumerator ContinuePath()
    {
        yield return new WaitForSeconds(1);
        squirrelCollider.enabled = true;
    }

    public void SFX_Scratch()
    {
        audioPlayer.PlayLocalAudio(scratchAudio);
    }

    public void DebugX(Component component)
    {
        Debug.Log(component.name);
    }
}

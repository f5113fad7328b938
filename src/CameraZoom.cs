/*
 * On the first level of each chapter, it starts the camera zoomed in on the player and then, after
 * delayStart seconds, tweens the field of view and position back out.
 */
using UnityEngine;
using Zenrovan.SceneUtility;
using DG.Tweening;
using System.Collections;

public class CameraZoom : MonoBehaviour
{
    public SceneControls sceneControls;
    public Camera zoomCamera;

    public float delayStart = 2f;
    public float duration = 1f;
    public Ease easeType = Ease.Linear;

    private void Start()
    {
        // With N levels per chapter, a remainder of 1 picks levels 1, N+1, 2N+1 and so on.
        if(sceneControls.GetSceneProperty<int>(sceneControls.CurrentScene, "LevelNumber") % ButtonLoader.levelsPerChapter == 1)
        {
            StartCoroutine(StartZooming());
        }
    }

    private IEnumerator StartZooming()
    {
        // Save original value
        float originalFOV = zoomCamera.fieldOfView;
        Vector3 originalPosition = zoomCamera.transform.position;

        // Find player
		GameObject character = GameObject.FindGameObjectWithTag("Player Good");
		if (character == null) {
			character = GameObject.FindGameObjectWithTag("Player Evil");
		}

        zoomCamera.fieldOfView = 5;
        // The player's position is added to the camera's position, not substituted for it.
        zoomCamera.transform.position += character.transform.position;

        // Wait for delay
        yield return new WaitForSeconds(delayStart);

        // Both tweens start together with the same duration and ease, returning to the values
        // saved above.
        DOTween.To(()=>zoomCamera.fieldOfView, x=>zoomCamera.fieldOfView=x, originalFOV, duration).SetEase(easeType);
        DOTween.To(()=>zoomCamera.transform.position, x=>zoomCamera.transform.position=x, originalPosition, duration).SetEase(easeType);
    }
}

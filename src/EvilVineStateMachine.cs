/*
 * Hides or configures the vine plants when their animator's state machine is entered in play mode.
 * It reads the current scene's "Chapter" property: chapter 0 turns off every child Renderer, and
 * any other chapter sets the animator's "Level" integer from the scene's level number.
 */
using UnityEngine;
using Zenrovan.SceneUtility;

[SharedBetweenAnimators]
public class EvilVineStateMachine : StateMachineBehaviour
{
	public SceneControls sceneControls;

	public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
	{
		if (!Application.isPlaying)
			return;

		int chapterNumber = sceneControls.GetSceneProperty<int>(sceneControls.CurrentScene, "Chapter");

		if (chapterNumber == 0)
		{
			Renderer[] plants = animator.GetComponentsInChildren<Renderer>();

			for (int i = 0; i < plants.Length; i++)
			{
				plants[i].enabled = false;
			}
		}
		else
		{
			// The remainder is taken before halving, so levels 9 to 24 map to 0 to 7 and the
			// pattern repeats; level 12 gives (3 % 16) * 0.5 = 1.5, floored to 1.
			int currentLevel = Mathf.FloorToInt((sceneControls.GetSceneProperty<int>(sceneControls.CurrentScene, "LevelNumber") - 9)
				 % 16 * 0.5f);
			animator.SetInteger("Level", currentLevel);
		}
	}
}

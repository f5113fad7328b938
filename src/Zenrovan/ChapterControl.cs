/*
 * Loads the next scene unless the level number is a multiple of levelsPerChapter, which marks a
 * chapter's last level; in that case it loads MainMenu.
 */
using UnityEngine;
using Zenrovan.SceneUtility;

namespace Zenrovan
{
	public class ChapterControl : MonoBehaviour
	{
		public SceneControls sceneControls;
		
		public void TryLoadNext()
		{
			// Level 8n
			if (sceneControls.GetSceneProperty<int>(sceneControls.CurrentScene, "LevelNumber") % ButtonLoader.levelsPerChapter != 0) {
				sceneControls.LoadNextScene();
			}
			else {
				sceneControls.LoadScene ("MainMenu");
			}
		}
	}
}

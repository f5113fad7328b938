/*
 * Picks and plays a transition for the level in the current context. The first level of each
 * chapter gets the chapter transition, and every other level gets the load transition. The chosen
 * object is activated, its orientation flip is reset, and its Animator is given the "Show"
 * trigger.
 */
using Zenrovan.Context;
using Zenrovan.SceneUtility;
using UnityEngine;
using UnityStandardAssets._2D;

namespace Zenrovan
{
    public class TransitionController : MonoBehaviour
    {
        public SceneControls sceneControls;
        public ContextManager contextManager;

        public GameObject chapterTransition;
        public GameObject loadTransition;

        public void Show()
        {
            int levelNumber = sceneControls.GetSceneProperty<int>((SceneData)contextManager.Context, "LevelNumber");
            GameObject obj = null;
            // Level numbers start at 1. If levelsPerChapter were 3, levels 1, 4 and 7 would give a
            // remainder of 0. Level 0 gives -1 in C#, which is non-zero unless levelsPerChapter is
            // 1.
            if ((levelNumber - 1) % ButtonLoader.levelsPerChapter == 0)
            {
                obj = chapterTransition;
            }
            else
            {
                obj = loadTransition;
            }
            obj.SetActive(true);
            // Both transition objects need DeviceOrientationUIFlip and Animator components. The
            // reset runs before the trigger fires.
            obj.GetComponent<DeviceOrientationUIFlip>().Reset();
            obj.GetComponent<Animator>().SetTrigger("Show");
        }
    }
}

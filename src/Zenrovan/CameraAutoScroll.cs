/*
 * On Awake, moves the object along x by increment for each step of unlocked progress.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenrovan
{
    public class CameraAutoScroll : MonoBehaviour
    {
        public float increment;

        void Awake()
        {
            int unlockedLevel = LevelUnlocker.GetUnlockedLevel();

            // Unlocked level 20 gives 14 steps, capped at the scene count minus 14, plus 20
            // divided by levelsPerChapter extra steps, capped at 8.
            int scrollDistance = Mathf.Clamp(unlockedLevel - 6, 0, SceneManager.sceneCountInBuildSettings - 14);
            int extraScroll = Mathf.Clamp(unlockedLevel / ButtonLoader.levelsPerChapter, 0, 8);

            transform.position = new Vector3(transform.position.x + increment * (scrollDistance + extraScroll), transform.position.y, transform.position.z);
        }
    }
}

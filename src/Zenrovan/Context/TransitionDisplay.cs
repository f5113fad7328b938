/*
 * Refreshes the chapter number, chapter name and icon whenever the context manager reports a
 * change. It reads the "Chapter" property of the current context's scene data. It sets each text
 * to a key built from that number and asks LocalizeText to replace the key with its localized
 * string. For example, chapter 3 gives "Chapter3" and "ChapterName3", and the icon at index 2.
 */
using Zenrovan.SceneUtility;
using UnityEngine;
using UnityEngine.UI;

namespace Zenrovan.Context
{
    public class TransitionDisplay : MonoBehaviour
    {
        [Tooltip("The context manager for this object")]
        [SerializeField]
        private ContextManager contextManager;
        [Tooltip("The scene controls to read from")]
        [SerializeField]
        private SceneControls sceneControls;
        [Tooltip("The chapter text to set")]
        [SerializeField]
        private Text chapterNumber;
        [Tooltip("The chapter text to set")]
        [SerializeField]
        private Text chapterName;
        [Tooltip("The icon to define the chapter")]
        [SerializeField]
        private Image chapterIcon;
        [Tooltip("All of the icons for each level")]
        [SerializeField]
        private Sprite[] icons;

        private void Awake()
        {
            contextManager.OnContextChanged += UpdateText;
        }

        private void OnDestroy()
        {
            contextManager.OnContextChanged -= UpdateText;
        }

        private void UpdateText()
        {
            // The cast throws if the current context is not SceneData.
            int chapter = sceneControls.GetSceneProperty<int>((SceneData)contextManager.Context, "Chapter");
            chapterNumber.text = "Chapter" + chapter;
            chapterName.text = "ChapterName" + chapter;

            //Update and relocalize both texts
            chapterNumber.gameObject.GetComponent<LocalizeText>().ReLocalize();
            chapterName.gameObject.GetComponent<LocalizeText>().ReLocalize();
            // Chapter 0 or below uses icon 0, and a chapter past the end uses the last icon. The
            // icons array must not be empty.
            chapterIcon.sprite = icons[Mathf.Clamp(chapter-1, 0, icons.Length - 1)];
        }
    }
}

/*
 * On Awake, it deactivates its game object when the current scene's "Chapter" property is one of
 * the listed chapters.
 */
using System.Collections.Generic;
using Zenrovan.SceneUtility;
using UnityEngine;

public class ChapterDependentObject : MonoBehaviour
{
    public SceneControls sceneControls;
    public List<int> disableChapters;

    private void Awake()
    {
        int chapter = sceneControls.GetSceneProperty<int>(sceneControls.CurrentScene, "Chapter");
        if(disableChapters.Contains(chapter))
        {
            gameObject.SetActive(false);
        }
    }
}

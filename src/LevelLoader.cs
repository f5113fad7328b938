/*
 * Loads a scene through sceneControls after openLevelDelay while firing three global events:
 * preEnterLevelEvent at once, enterLevelEvent after enterDelay and transitionEvent after
 * transitionDelay. As a ScriptableObject it runs its coroutine on the ApplicationManager
 * singleton.
 */
using Zenrovan;
using Zenrovan.Events;
using Zenrovan.SceneUtility;
using System.Collections;
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Object/Level Loader")]
public class LevelLoader : ScriptableObject
{
    public SceneControls sceneControls;
    public GlobalEvent preEnterLevelEvent;
    public GlobalEvent enterLevelEvent;
    public GlobalEvent transitionEvent;

    /// <summary>
    /// Each delay is measured from the LoadLevel call, not from the other delays.
    /// </summary>
    public float enterDelay;
    public float openLevelDelay;
    public float transitionDelay;

    public void LoadLevel(string name)
    {
        Singleton<ApplicationManager>.Instance.StartCoroutine(OpenLevel(name));
        preEnterLevelEvent.InvokeGlobal();
        enterLevelEvent.InvokeGlobalAfter(enterDelay);
        transitionEvent.InvokeGlobalAfter(transitionDelay);
    }

    private IEnumerator OpenLevel(string name)
    {
        yield return new WaitForSeconds(openLevelDelay);
        sceneControls.LoadScene(name);
    }
}

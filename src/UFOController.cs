/*
 * Drives the UFO's Spine skeleton during a level. In chapter 5, except level 48, Start shows
 * goodZee and the caw bone is shrunk to near zero each frame. After Interrupt, the bone's Y is
 * pinned to 0. LateUpdate repeats Update so these overrides also run after every component's
 * Update in the frame.
 */
using UnityEngine;

using Spine;
using Spine.Unity;
using Zenrovan.SceneUtility;

public class UFOController : MonoBehaviour
{
    const string boneName = "caw";

    public SkeletonRenderer skeletonRenderer;
    public GameObject tapTrigger;
    public AudioClip beamAudio;
    public GameObject particle;
    public SceneControls sceneControls;

    public Transform goodZee;

    private Spine.Bone bone;
    private bool interrupted;
    private bool abductZee;

    // Use this for initialization
    void Start ()
    {
        int levelNumber = sceneControls.GetSceneProperty<int>(sceneControls.CurrentScene, "LevelNumber");
        abductZee = sceneControls.GetSceneProperty<int>(sceneControls.CurrentScene, "Chapter") == 5 && levelNumber != 48;
        if(abductZee)
            goodZee.gameObject.SetActive(true);
        else
            goodZee.gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update ()
    {
        if(abductZee)
        {
            // Get bone reference.
            if (bone == null)
            {
                // If the skeleton lacks the bone, Update returns here and the goodZee height check
                // below is skipped for that frame.
                if (string.IsNullOrEmpty(boneName)) return;
                bone = this.skeletonRenderer.skeleton.FindBone(boneName);
                if (bone == null) return;
            }

            bone.ScaleX = 0.0001f;
            bone.ScaleY = 0.0001f;
        }

        if (interrupted)
        {
            // Get bone reference.
            if (bone == null)
            {
                if (string.IsNullOrEmpty(boneName)) return;
                bone = this.skeletonRenderer.skeleton.FindBone(boneName);
                if (bone == null) return;
            }

            // Keeps the bone's X, forces its local Y to 0, then refreshes its world transform.
            bone.SetPosition(new Vector2(bone.X, 0f));

            bone.Update();
        }

        if(goodZee.position.y > 38)
        {
            // Stop abducting good zee
            goodZee.gameObject.SetActive(false);
        }
    }
    void LateUpdate()
    {
        Update();
    }

    public void Interrupt()
    {
        // interrupted is never cleared in this class, so the pinning continues for the rest of the
        // object's life.
        interrupted = true;
        particle.SetActive(true);
    }

    public void EnableInterrupt()
    {
        tapTrigger.SetActive(true);
    }

    public void DisableInterrupt()
    {
        tapTrigger.SetActive(false);
        // Stops only the first child AudioSource whose clip is beamAudio.
        AudioSource[] audios = GetComponentsInChildren<AudioSource>();
        for(int i = 0; i < audios.Length; i++)
        {
            if(audios[i].clip == beamAudio)
            {
                audios[i].Stop();
                break;
            }
        }
        
    }
}

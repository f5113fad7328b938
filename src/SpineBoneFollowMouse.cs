/*
 * Points a Spine bone at a target each frame. The target is the first selected block, or, while
 * SetMoving(true) is in effect, the good or evil player depending on which side of y 0 this object
 * sits. The target is projected to this object's depth and converted to bone space. It is then
 * clamped to radius and rotated a quarter turn before being written to the bone.
 */
using UnityEngine;

using Spine;
using Spine.Unity;
using Zenrovan;

public class SpineBoneFollowMouse : MonoBehaviour
{
    public SkeletonRenderer skeletonRenderer;
    public string boneName;
    public float radius = 0.7f;
    Bone bone;
    Camera mainCamera;
    Transform cameraTransform;

    Transform characterGood, characterEvil;
    bool moving;

    // Use this for initialization
    void Start ()
    {
        mainCamera = Camera.main;
        cameraTransform = mainCamera.transform;

        GameObject goodPlayer = GameObject.FindGameObjectWithTag("Player Good");
        GameObject evilPlayer = GameObject.FindGameObjectWithTag("Player Evil");
        if (goodPlayer != null)
        {
            characterGood = goodPlayer.transform;            
        }
        if(evilPlayer != null)
        {
            characterEvil = evilPlayer.transform;
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        Transform target = null;
        for(int i = 0; i < Zenrovan.BlockController.AllBlockControllers.Count; i++)
        {
            if (Zenrovan.BlockController.AllBlockControllers[i].IsSelected)
            {
                target = Zenrovan.BlockController.AllBlockControllers[i].transform;
                break;
            }
        }
        if(target == null)
        {
            if(moving)
            {
                // Above y 0 it looks at the Player Good tagged object, otherwise at Player Evil;
                // either may be null if its tag was missing at Start.
                if(transform.localPosition.y > 0)
                    target = characterGood;
                else
                    target = characterEvil;
            }
            else
            {
                return;
            }
        }
        if (target == null)
        {
            return;
        }

        var screenPos = mainCamera.WorldToScreenPoint(target.position);
        // Going through screen space keeps the on-screen position but moves the point to this
        // object's distance from the camera.
        Vector3 point = mainCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, transform.position.z - cameraTransform.position.z));

        // Get bone reference.
        if (bone == null)
        {
            if (string.IsNullOrEmpty(boneName)) return;
            bone = this.skeletonRenderer.skeleton.FindBone(boneName);
            if (bone == null) return;
        }

        // Convert world position to bone position and clamp it to radius.
        Vector2 localPos = bone.WorldToLocal(transform.InverseTransformPoint(point));
        if(localPos.magnitude > radius)
        {
            // For example, (1.4, 0) with radius 0.7 becomes (0.7, 0).
            localPos = localPos.normalized * radius;
        }

        // Flip y and x values, and Set bone position.
        bone.SetPosition(new Vector2(-localPos.y, localPos.x));

        // Recomputes the bone's world transform from the new local position.
        bone.Update();
    }

    public void SetMoving(bool isMoving)
    {
        moving = isMoving;
    }
}

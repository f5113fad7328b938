/*
 * Reports the good-air achievement on the first frame the ball's local height reaches
 * heightRequired, then disables itself so Update stops running.
 */
using UnityEngine;
using Zenrovan.SceneUtility;
    
public class BeachBall : MonoBehaviour
{
    [SerializeField] float heightRequired = 20f;
    // Update is called once per frame
    void Update ()
    {
        if(transform.localPosition.y >= heightRequired)
        {
            Social.ReportProgress(SocialPlatformManager.AchievementID.ACH_GOOD_AIR.ToString(), 100f, null);
            this.enabled = false;
        }
    }
}

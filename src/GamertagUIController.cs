/*
 * Exposes a TextMeshPro text field for the inspector; Start does no work.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using TMPro;

public class GamertagUIController : MonoBehaviour
{
    public TextMeshProUGUI text;

    void Start()
    {
    }
}

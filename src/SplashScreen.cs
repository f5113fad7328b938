/*
 * Its Start method is empty, so the component adds no behavior.
 */
using UnityEngine;

using Zenrovan.SceneUtility;
using Zenrovan.UI;

public class SplashScreen : MonoBehaviour
{
    void Start ()
    {
    }
}

using System.Collections;
using UnityEngine;

namespace Zenrovan.Rendering
{
    /// <summary>
    /// Object can have a network loaded <see cref="Texture2D"/> applied to it. 
    /// </summary>
    [RequireComponent(typeof(Renderer))]
    public class NetworkTexture : MonoBehaviour
    {
        [Tooltip("The url for the given image")]
        [SerializeField]
        private string url;

        [Tooltip("The default image to use if we couldn't load one")]
        [SerializeField]
        private Texture defaultImage;

        private Material material;

        private void Awake()
        {
            material = GetComponent<Renderer>().material;

            StartCoroutine(LoadImage());
        }

        /// <summary>
        /// Loads the image from the Url provided. This function is modable.
        /// </summary>
        public IEnumerator LoadImage()
        {
            WWW www = new WWW(url);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                material.mainTexture = www.texture;
            }
            else
            {
                print("Image for " + gameObject.name + " could not be downloaded. " + www.error);
                material.mainTexture = defaultImage;
            }
        }
    }
}

using Zenrovan.Collections;
using System;
using UnityEngine;

namespace Zenrovan.Rendering
{
    /// <summary>
    /// A <see cref="object"/> collection of <see cref="Sprite"/>
    /// </summary>
    public class SpriteCollection : ScriptableObject, IAssetCollection
    {
        [Tooltip("The sprites to apply")]
        [SerializeField]
        private Sprite[] sprites;

        public int Count
        {
            get { return sprites.Length; }
        }

        /// <summary>
        /// Gets a random Sprite.
        /// </summary>
        public object GetRandom()
        {
            return sprites[UnityEngine.Random.Range(0, sprites.Length)];
        }
        /// <summary>
        /// Gets a random Sprite based on the input random.
        /// </summary>
        public object GetRandom(System.Random random)
        {
            return sprites[random.Next(0, sprites.Length)];
        }

        /// <summary>
        /// Applys a random sprite to the given object.
        /// </summary>
        public void Apply(GameObject obj)
        {
            SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
            if (!sr)
            {
                Debug.Log(obj.name + " does not contain a sprite renderer yet is trying to apply a sprite");
                return;
            }

            sr.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
        }
    }

}

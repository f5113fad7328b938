/*
 * Shows the inventory count for key as a stack of images, one per item. On each update the first
 * count entries are activated and the rest hidden. When the count exceeds the list, copies of the
 * first image are added, with each copy shifted by its index times offset.
 */
using Zenrovan.Collections.InventorySystem;
using UnityEngine;

namespace Zenrovan.Collections.InventorySystem
{
    public class InventoryStack : InventoryComponent
    {
        [Tooltip("The collection of images in the stack")]
        [SerializeField]
        private System.Collections.Generic.List<GameObject> images;
        [Tooltip("The offset between images in the stack")]
        [SerializeField]
        private Vector3 offset;

        public override void InventoryUpdated()
        {
            int count = inventory.GetCount(key);

            for (int i = 0; i < images.Count; ++i)
            {
                if (i < count)
                {
                    images[i].SetActive(true);
                }
                else
                {
                    images[i].SetActive(false);
                }
            }
            for (int i = 0; i < count; ++i)
            {
                if (images.Count <= i)
                {
                    // The offset is scaled by the world x scale, so the spacing grows with the
                    // object. With offset (0, 0.1, 0), scale 2 and i = 3, the copy sits 0.6 up
                    // from images[0].
                    images.Add(Instantiate(images[0], images[0].transform.position + offset * i * transform.lossyScale.x, images[0].transform.rotation, transform));
                }
            }
        }
    }
}

/*
 * Transform helpers meant for UnityEvent wiring: they move, parent, scale, rotate and deactivate
 * this object after a delay. AttachToObject raises the hierarchy-changed event on the new parent.
 * Start records the world position that ReturnToOriginalPosition later restores.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zenrovan
{
    public class TransformExtension : ComponentExtension
    {
        [Tooltip("Methods to invoke when this objects heirarchy changes")]
        [SerializeField]
        public UnityEvent onHeirarchyChanged;

        private Vector3 originalPosition;

        // Use this for initialization
        void Start()
        {
            originalPosition = transform.position;
        }

        public void DeactivateAfterSeconds(float seconds)
        {
            // Invoke looks up Deactivate by name, so renaming that method breaks this call without
            // any compile error.
            Invoke("Deactivate", seconds);
        }

        public void ApplyRandomRotation(Vector3 axis)
        {
            // The cross product is perpendicular to axis, so the rotation has no component along
            // it; for axis (0,1,0) the Y angle is always 0.
            transform.Rotate(Vector3.Cross(Random.rotation.eulerAngles, axis));
        }

        public void RotateXLocal(float rotation)
        {
            transform.Rotate(Vector3.right, rotation, Space.Self);
        }

        public void Grow(float amount)
        {
            transform.localScale = transform.localScale * amount;
        }

        public void MoveToRandomPointOnMeshCollider(MeshCollider meshCollider) 
        {
            // Picks a point up to 100 units away and clamps it to the collider's bounding box, not
            // its mesh surface; points already inside the box stay unchanged.
            transform.position = meshCollider.ClosestPointOnBounds(Random.insideUnitSphere * 100 + transform.position);
        }

        public void SetPosition(Transform position)
        {
            transform.position = position.position;
        }

        public void SetPositionAndParent(Transform position)
        {
            // SetParent keeps the world position, and the object is then moved onto the new
            // parent.
            transform.SetParent(position);
            transform.position = position.position;
        }

        public void ResetPosition()
        {
            transform.position = Vector3.zero;
        }

        public void ReturnToOriginalPosition()
        {
            transform.position = originalPosition;
        }

        public void SetChildrenScales(float scale)
        {
            Vector3 scaleVector = new Vector3(scale, scale, scale);
            // Includes this object's own transform and skips inactive children, so the root is
            // rescaled too.
            Transform[] childTransform = GetComponentsInChildren<Transform>();
            for (int i = 0; i < childTransform.Length; i++)
            {
                childTransform[i].localScale = scaleVector;
            }
        }

        public void AttachToObject(string tag)
        {
            GameObject obj = GameObject.FindGameObjectWithTag(tag);
            if (obj)
            {
                transform.parent = obj.transform;

                TransformExtension extension = obj.GetComponent<TransformExtension>();
                if (extension)
                {
                    extension.onHeirarchyChanged.Invoke();
                }
            }
        }

        public void RemoveParent()
        {
            transform.SetParent(null);
        }

        private void Deactivate()
        {
            gameObject.SetActive(false);
        }
    }
}

// Stand-in for UnityEngine.Transform and RectTransform (Unity's engine is not available here): a real
// parent/child hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        private Transform parentValue;
        internal readonly List<Transform> Children = new List<Transform>();
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        public bool hasChanged { get; set; }

        #region Hierarchy
        public Transform parent { get { return parentValue; } set { SetParent(value); } }
        public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
        public int childCount { get { return Children.Count; } }
        public Transform GetChild(int index) { return Children[index]; }
        public IEnumerator GetEnumerator() { return Children.ToList().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue) return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentValue != null) parentValue.Children.Remove(this);
            else if (p != null) gameObject.MoveToScene(p.gameObject.scene);
            parentValue = p;
            if (p != null) p.Children.Add(this);
            else gameObject.MoveToScene(gameObject.sceneValue.IsValid() ? gameObject.sceneValue : SceneManagement.SceneManager.SceneForNewObjects);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = p != null ? p.lossyScale : Vector3.one;
                localScaleValue = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            hasChanged = true;
            if (wasActive != gameObject.activeInHierarchy)
                StandIn.ActiveChanged(gameObject, gameObject.activeInHierarchy);
        }
        private static float Divide(float a, float b) { return b == 0f ? a : a / b; }

        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentValue) if (t == p) return true; return false; }
        /// <summary>
        /// A root transform always gives 0 here; Unity gives its index among the scene's root
        /// objects.
        /// </summary>
        public int GetSiblingIndex() { return parentValue != null ? parentValue.Children.IndexOf(this) : 0; }
        public void SetSiblingIndex(int index)
        {
            // A root transform is left in place here, while Unity reorders it among the scene's
            // roots.
            if (parentValue == null) return;
            parentValue.Children.Remove(this);
            parentValue.Children.Insert(Mathf.Clamp(index, 0, parentValue.Children.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void DetachChildren() { foreach (Transform child in Children.ToArray()) child.SetParent(null); }

        /// <summary>Finds a child by name, or a descendant by a path such as "a/b".</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.Children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        /// <summary>Swaps this Transform for another Transform type (a RectTransform), keeping its place and values.</summary>
        internal Transform ReplaceWith(Type type)
        {
            var replacement = (Transform)Activator.CreateInstance(type, true);
            replacement.gameObjectValue = gameObject;
            replacement.parentValue = parentValue;
            replacement.localPositionValue = localPositionValue;
            replacement.localRotationValue = localRotationValue;
            replacement.localScaleValue = localScaleValue;
            replacement.Children.AddRange(Children);
            foreach (Transform child in Children) child.parentValue = replacement;
            if (parentValue != null) parentValue.Children[parentValue.Children.IndexOf(this)] = replacement;
            gameObject.ComponentList[gameObject.ComponentList.IndexOf(this)] = replacement;
            gameObject.transform = replacement;
            destroyed = true;
            return replacement;
        }
        #endregion

        #region Local values
        public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; hasChanged = true; } }
        public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value.normalized; hasChanged = true; } }
        public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
                return parentValue != null ? parentValue.localToWorldMatrix * local : local;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
        #endregion

        #region World values
        public Vector3 position
        {
            get { return parentValue != null ? parentValue.localToWorldMatrix.MultiplyPoint3x4(localPositionValue) : localPositionValue; }
            set { localPosition = parentValue != null ? parentValue.worldToLocalMatrix.MultiplyPoint3x4(value) : value; }
        }
        public Quaternion rotation
        {
            get { return parentValue != null ? parentValue.rotation * localRotationValue : localRotationValue; }
            set { localRotation = parentValue != null ? Quaternion.Inverse(parentValue.rotation) * value : value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentValue != null ? Vector3.Scale(parentValue.lossyScale, localScaleValue) : localScaleValue; } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        #endregion

        #region Moves
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.World ? translation : TransformDirection(translation); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
        public void Translate(Vector3 translation, Transform relativeTo) { position += relativeTo != null ? relativeTo.TransformDirection(translation) : translation; }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotationValue * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
        public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Vector3 worldAxis = relativeTo == Space.Self ? TransformDirection(axis) : axis;
            rotation = Quaternion.AngleAxis(angle, worldAxis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction, worldUp);
        }
        #endregion

        #region Conversions
        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Vector3 InverseTransformDirection(float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }
        public Vector3 TransformVector(Vector3 v) { return localToWorldMatrix.MultiplyVector(v); }
        public Vector3 TransformVector(float x, float y, float z) { return TransformVector(new Vector3(x, y, z)); }
        public Vector3 InverseTransformVector(Vector3 v) { return worldToLocalMatrix.MultiplyVector(v); }
        public Vector3 InverseTransformVector(float x, float y, float z) { return InverseTransformVector(new Vector3(x, y, z)); }
        #endregion
    }

    /// <summary>A Transform with a rectangle: anchors, pivot and size, as UI objects have.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// The stub reads and writes localPosition directly, whatever the anchors are; in Unity,
        /// anchoredPosition is measured from the anchor reference point, so the two differ whenever
        /// the anchors are not at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }

        /// <summary>The rectangle in local space: the size the anchors span in the parent plus sizeDelta, placed around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = parent is RectTransform p ? p.rect.size : Vector2.zero;
                Vector2 size = Vector2.Scale(anchorMax - anchorMin, parentSize) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { Vector2 offset = value - offsetMin; sizeDelta -= offset; anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { Vector2 offset = value - offsetMax; sizeDelta += offset; anchoredPosition += Vector2.Scale(offset, pivot); }
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }
}

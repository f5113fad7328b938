// Stand-in for Unity's Instantiate (Unity's engine is not available here): clones a whole hierarchy
// and copies its components' serialized fields as Unity serializes them, pointing references inside
// the original at their clones; Awake and OnEnable follow.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = CloneAsset(original, map);
                return copy;
            }
            StandIn.Build(() =>
            {
                GameObject root = CloneHierarchy(source, map);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                    root.transform.rotation = rotation.Value;
                }
                else if (worldSpace && parent != null)
                {
                    root.transform.position = source.transform.position;
                    root.transform.rotation = source.transform.rotation;
                }
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, pair.Value, map);
            });
            return map[original];
        }

        private static Object CloneAsset(Object original, Dictionary<Object, Object> map)
        {
            Object copy = original is ScriptableObject
                ? ScriptableObject.Construct(original.GetType())
                : (Object)Activator.CreateInstance(original.GetType(), true);
            copy.name = original.name + "(Clone)";
            map[original] = copy;
            CopyFields(original, copy, map);
            if (copy is ScriptableObject asset) ScriptableObject.Awaken(asset);
            return copy;
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { tag = source.tag, layer = source.layer, isStatic = source.isStatic };
            map[source] = clone;
            foreach (Component component in source.ComponentList)
            {
                if (component is Transform transform)
                {
                    var cloned = (Transform)clone.AddComponentInternal(transform.GetType(), false, false);
                    cloned.localPosition = transform.localPosition;
                    cloned.localRotation = transform.localRotation;
                    cloned.localScale = transform.localScale;
                    if (transform is RectTransform rect && cloned is RectTransform clonedRect)
                    {
                        clonedRect.anchorMin = rect.anchorMin;
                        clonedRect.anchorMax = rect.anchorMax;
                        clonedRect.pivot = rect.pivot;
                        clonedRect.sizeDelta = rect.sizeDelta;
                    }
                    map[transform] = cloned;
                    continue;
                }
                Component copy = clone.AddComponentInternal(component.GetType(), true, false);
                if (component is Behaviour behaviour) ((Behaviour)copy).enabled = behaviour.enabled;
                map[component] = copy;
            }
            foreach (Transform child in source.transform.Children)
                CloneHierarchy(child.gameObject, map).transform.SetParent(clone.transform, false);
            if (!source.activeSelf) clone.SetActive(false);
            return clone;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo field in SerializationRules.SerializedFields(from.GetType()))
                field.SetValue(to, CopyValue(field.GetValue(from), map, depth));
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null: return null;
                case Object reference: return map.TryGetValue(reference, out Object clone) ? clone : reference;
                case string _: return value;
            }
            Type type = value.GetType();
            // Past MaxDepth levels of nesting, a value is returned as it is, so the clone shares
            // that object with the original. Unity instead stops serializing at its depth limit
            // and does not carry such objects over.
            if (type.IsPrimitive || type.IsEnum || depth >= MaxDepth) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            object result = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                result = Activator.CreateInstance(type, true);
            CopyFields(value, result, map, depth + 1);
            return result;
        }
    }
}

// Stand-in for Unity's serializer rules (Unity's engine is not available here): which fields Unity
// serializes, shared by Instantiate, JsonUtility and Resources.Load.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializationRules
    {
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> cache = new ConcurrentDictionary<Type, FieldInfo[]>();

        /// <summary>The instance fields Unity serializes on this type and its bases: public or [SerializeField], not static, const, readonly or [NonSerialized], of a serializable type.</summary>
        public static FieldInfo[] SerializedFields(Type type)
        {
            return cache.GetOrAdd(type, t =>
            {
                var fields = new List<FieldInfo>();
                for (Type current = t; current != null && current != typeof(object); current = current.BaseType)
                {
                    foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsInitOnly || field.IsNotSerialized || field.IsDefined(typeof(NonSerializedAttribute), true))
                            continue;
                        if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                            continue;
                        if (IsSerializableType(field.FieldType))
                            fields.Add(field);
                    }
                }
                return fields.ToArray();
            });
        }

        /// <summary>
        /// Gives every serialized field left null a value, as Unity's serializer does for a new component or asset:
        /// an empty string, array or list, or a new instance of a [Serializable] class (to a limited depth).
        /// </summary>
        public static void FillNulls(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                object value = field.GetValue(target);
                if (value == null)
                {
                    if (type == typeof(string)) value = "";
                    else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                    else if (typeof(Object).IsAssignableFrom(type)) continue;
                    else if (type.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(type);
                    else continue;
                    field.SetValue(target, value);
                }
                if (!type.IsValueType && !type.IsArray && !(value is string) && !(value is System.Collections.IList) && !typeof(Object).IsAssignableFrom(type))
                    FillNulls(value, depth + 1);
            }
        }

        /// <summary>Whether Unity serializes a field of this type.</summary>
        public static bool IsSerializableType(Type type)
        {
            if (type.IsArray)
                return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableElement(type.GetGenericArguments()[0]);
            return IsSerializableElement(type);
        }

        private static bool IsSerializableElement(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            if (type.IsArray || type.IsInterface || type.IsAbstract || type.IsPointer || typeof(Delegate).IsAssignableFrom(type))
                return false;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return false;
            return type.IsSerializable && (type.Namespace == null || !type.Namespace.StartsWith("System"));
        }
    }
}

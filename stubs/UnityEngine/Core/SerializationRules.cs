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

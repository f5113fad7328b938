/*
 * Resolves an object set in the inspector to the type the code needs, usually an interface. The
 * object itself is used if it is of that type, else the first matching component on it (or on its
 * GameObject). An object that resolves to nothing is reported with Debug.LogError, except by GetAs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Extensions for resolving inspector references to a type
    /// </summary>
    public static class ObjectValidation
    {
        /// <summary>
        /// The object as T, or its component of type T; logs an error when there is none. Null gives null.
        /// </summary>
        /// <param name="obj">The object to resolve</param>
        public static T Validate<T>(this Object obj) where T : class
        {
            T output = obj.GetAs<T>();

            if (obj != null && output == null)
            {
                Debug.LogError(obj.name + " is not and does not have a " + typeof(T).Name);
            }

            return output;
        }

        /// <summary>
        /// Validates the object and writes the resolved object, or null, back into the field
        /// </summary>
        /// <param name="obj">The object to resolve</param>
        /// <param name="field">The field the object came from</param>
        public static T Validate<T>(this Object obj, ref Object field) where T : class
        {
            T output = obj.Validate<T>();
            field = output as Object;
            return output;
        }

        /// <summary>
        /// Validates each object, leaving out those that do not resolve
        /// </summary>
        /// <param name="objects">The objects to resolve</param>
        public static T[] Validate<T>(this Object[] objects) where T : class
        {
            List<T> output = new List<T>();
            for (int i = 0; i < objects.Length; i++)
            {
                T item = objects[i].Validate<T>();
                if (item != null)
                {
                    output.Add(item);
                }
            }
            return output.ToArray();
        }

        /// <summary>
        /// The object as T, or its component of type T, or null; logs nothing
        /// </summary>
        /// <param name="obj">The object to resolve</param>
        public static T GetAs<T>(this Object obj) where T : class
        {
            if (obj == null)
            {
                return null;
            }

            T output = obj as T;
            if (output != null)
            {
                return output;
            }

            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                return gameObject.GetComponent<T>();
            }

            Component component = obj as Component;
            if (component != null)
            {
                return component.GetComponent<T>();
            }

            return null;
        }
    }
}

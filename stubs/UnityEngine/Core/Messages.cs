// Stand-in for Unity's message sending (Unity's engine is not available here): a message is a method
// found by name on the most-derived class that declares it, private or public, called by reflection.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly ConcurrentDictionary<(Type, string), MethodInfo[]> cache = new ConcurrentDictionary<(Type, string), MethodInfo[]>();

        /// <summary>The overloads of the message on the most-derived class that declares one; empty if none.</summary>
        internal static MethodInfo[] Find(Type type, string name)
        {
            return cache.GetOrAdd((type, name), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(object); t = t.BaseType)
                {
                    MethodInfo[] methods = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == key.Item2 && !m.IsGenericMethodDefinition).ToArray();
                    if (methods.Length > 0) return methods;
                }
                return new MethodInfo[0];
            });
        }

        internal static bool Has(object target, string name) { return Find(target.GetType(), name).Length > 0; }

        /// <summary>Sends a message with at most one argument; an IEnumerator result runs as a coroutine. Returns whether a receiver was found.</summary>
        internal static bool Send(object target, string name, object argument = null)
        {
            object[] args = argument == null ? new object[0] : new[] { argument };
            object result = Call(target, name, args, out bool found);
            if (result is IEnumerator routine && target is MonoBehaviour behaviour)
                behaviour.StartCoroutine(routine);
            return found;
        }

        /// <summary>Sends a message with the given arguments (or none, to a receiver that takes none).</summary>
        internal static bool SendArgs(object target, string name, params object[] args)
        {
            object result = Call(target, name, args, out bool found);
            if (result is IEnumerator routine && target is MonoBehaviour behaviour)
                behaviour.StartCoroutine(routine);
            return found;
        }

        /// <summary>Calls the receiver whose parameters fit the arguments, else one that takes none; exceptions are logged, as Unity does.</summary>
        internal static object Call(object target, string name, object[] args, out bool found)
        {
            MethodInfo[] methods = Find(target.GetType(), name);
            MethodInfo method = methods.FirstOrDefault(m => Fits(m.GetParameters(), args))
                ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            found = method != null;
            if (method == null) return null;
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length) return false;
            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i])) return false;
            }
            return true;
        }
    }
}

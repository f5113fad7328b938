/*
 * Marks a Singleton<T> subclass whose instance Singleton<T>.Instance may create on first use, on a
 * new GameObject kept across scene loads. Only for managers that need no inspector references.
 */
using System;

namespace Zenrovan
{
    /// <summary>
    /// Opts a <see cref="Singleton{T}"/> type into being created on demand and kept across scene loads
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class AutoCreatedSingletonAttribute : Attribute
    {
    }
}

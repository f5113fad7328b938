// Stand-in for Unity's UnityEngine.Serialization attributes (Unity's engine is not available here).
using System;

namespace UnityEngine.Serialization
{
    /// <summary>The field's former name: data saved under that name is still read into the field (JsonUtility and Resources honour it).</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
    }
}

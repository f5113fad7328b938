// Stand-in for Unity's UnityEngine.Internal documentation attributes (Unity's engine is not available here).
using System;

namespace UnityEngine.Internal
{
    /// <summary>The default value of an optional parameter, for the documentation.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter)]
    public class DefaultValueAttribute : Attribute
    {
        public DefaultValueAttribute(string value) { Value = value; }
        public object Value { get; }
    }

    /// <summary>Leaves a member out of the documentation.</summary>
    [Serializable]
    public class ExcludeFromDocsAttribute : Attribute { }
}

// Stand-in for UnityEngine.ScriptableObject (Unity's engine is not available here): assets created
// in code or loaded by Resources.Load; CreateInstance sends Awake and OnEnable (inside StandIn.Build, when it ends).
using System;

namespace UnityEngine
{
    [Serializable]
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(string className)
        {
            Type type = StandIn.FindType(className);
            return type != null ? CreateInstance(type) : null;
        }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject asset = Construct(type);
            StandIn.AssetCreated(asset);
            return asset;
        }

        /// <summary>Makes the object without sending any message (fields are filled before Awaken).</summary>
        internal static ScriptableObject Construct(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializationRules.FillNulls(asset);
            StandIn.Register(asset);
            return asset;
        }

        internal static void Awaken(ScriptableObject asset)
        {
            Messages.Send(asset, "Awake");
            Messages.Send(asset, "OnEnable");
        }
    }
}

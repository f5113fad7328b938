// Stand-in for Unity's AndroidJavaClass (there is no Java runtime here): calls do nothing and are recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        /// <summary>Stand-in-only: each CallStatic made (class name, method name, arguments), oldest first.</summary>
        public static readonly List<(string className, string methodName, object[] args)> Calls = new List<(string, string, object[])>();

        private readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }
        public void CallStatic(string methodName, params object[] args) => Calls.Add((className, methodName, args));
    }
}

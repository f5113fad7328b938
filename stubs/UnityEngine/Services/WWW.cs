// Stand-in for UnityEngine.WWW (Unity's engine is not available here): nothing is fetched; every request is done at once with an error.
namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url) { this.url = url; }

        public string url { get; }
        public bool isDone { get { return true; } }
        public string error { get { return "Cannot connect to destination host"; } }
        /// <summary>Nothing was downloaded.</summary>
        public Texture2D texture { get { return null; } }
        public override bool keepWaiting { get { return !isDone; } }
    }
}

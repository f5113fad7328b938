// Stand-in for Unity's TextAsset (Unity's engine is not available here): the text or bytes of a file, as Resources.Load gives them.
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>A text or binary file as an asset (Resources.Load gives one for .txt, .json, .bytes and the like).</summary>
    public class TextAsset : Object
    {
        private readonly byte[] data;
        private string decoded;

        public TextAsset() : this("") { }
        public TextAsset(string text)
        {
            decoded = text ?? "";
            data = Encoding.UTF8.GetBytes(decoded);
        }
        internal TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }

        /// <summary>The file's text (UTF-8, or the encoding its byte order mark names).</summary>
        public string text => decoded ??= new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();
        /// <summary>A copy of the file's bytes.</summary>
        public byte[] bytes => (byte[])data.Clone();
        public long dataSize => data.Length;

        public override string ToString() => text;
    }
}

// Stand-in for Unity's networking (UnityEngine.Networking): NetworkBehaviour with its roles as plain values and a binary writer/reader pair; nothing is sent.
using System.IO;

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>Stand-in: the roles are plain values a host or test sets; no game runs on a network here.</summary>
        public bool isServer { get; set; }
        public bool isClient { get; set; }
        public bool isLocalPlayer { get; set; }
        public bool hasAuthority { get; set; }

        /// <summary>Writes the state to sync; returns whether anything was written.</summary>
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
    }

    public class NetworkWriter
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly BinaryWriter writer;

        public NetworkWriter() { writer = new BinaryWriter(stream); }
        public byte[] ToArray() { writer.Flush(); return stream.ToArray(); }

        public void Write(bool value) { writer.Write(value); }
        public void Write(int value) { writer.Write(value); }
        public void Write(float value) { writer.Write(value); }
        public void Write(string value) { writer.Write(value ?? ""); }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
    }

    public class NetworkReader
    {
        private readonly BinaryReader reader;

        public NetworkReader(byte[] buffer) { reader = new BinaryReader(new MemoryStream(buffer)); }

        public bool ReadBoolean() { return reader.ReadBoolean(); }
        public int ReadInt32() { return reader.ReadInt32(); }
        public float ReadSingle() { return reader.ReadSingle(); }
        public string ReadString() { return reader.ReadString(); }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
    }
}

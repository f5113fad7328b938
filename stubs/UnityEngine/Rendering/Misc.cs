// Stand-in for Unity's Graphics, Gizmos, SystemInfo and LensFlare (Unity's engine is not available here): draw calls do nothing; the device's figures are stand-in values a host or test may set.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }

    /// <summary>Editor drawing: OnDrawGizmos is never sent here, and the calls do nothing.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    /// <summary>A desktop machine with 8 GB and no accelerometer, unless set through the stand-in-only setters.</summary>
    public static class SystemInfo
    {
        /// <summary>In megabytes.</summary>
        public static int systemMemorySize { get; private set; } = 8192;
        public static bool supportsAccelerometer { get; private set; }

        // ---- stand-in-only ----
        public static void SetSystemMemorySize(int megabytes) { systemMemorySize = megabytes; }
        public static void SetSupportsAccelerometer(bool supported) { supportsAccelerometer = supported; }
        internal static void Reset()
        {
            systemMemorySize = 8192;
            supportsAccelerometer = false;
        }
    }

    public sealed class LensFlare : Behaviour
    {
        [SerializeField] private float m_Brightness = 1f;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private float m_FadeSpeed = 3f;

        public float brightness { get { return m_Brightness; } set { m_Brightness = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float fadeSpeed { get { return m_FadeSpeed; } set { m_FadeSpeed = value; } }
    }
}

// Stand-in for UnityEngine.Mesh and CombineInstance (Unity's engine is not available here): a real holder of vertex data and sub-mesh triangles; bounds, normals and combining are computed. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Mesh() { }

        public Bounds bounds { get; set; }
        public int vertexCount { get { return m_Vertices.Length; } }
        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                while (m_SubMeshes.Count > value) m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
                while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]);
            }
        }

        /// <summary>Read gives a copy; writing a different count drops the channels that no longer fit. Fewer vertices than the triangles use is refused, as in Unity.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                value = value ?? new Vector3[0];
                if (m_SubMeshes.Any(s => s.Any(i => i >= value.Length)))
                {
                    Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                    return;
                }
                // No vertex limit is kept here. A Unity mesh with the default 16-bit index format
                // cannot take more than 65535 vertices unless indexFormat is set to 32 bits.
                m_Vertices = (Vector3[])value.Clone();
                if (m_Normals.Length != value.Length) m_Normals = new Vector3[0];
                if (m_UV.Length != value.Length) m_UV = new Vector2[0];
                if (m_Colors.Length != value.Length) m_Colors = new Color[0];
            }
        }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = Channel(value, m_Normals, "normals"); } }
        public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = Channel(value, m_UV, "uv"); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = Channel(value, m_Colors, "colors"); } }
        /// <summary>All sub-meshes' triangles in one array; setting makes it the only sub-mesh.</summary>
        public int[] triangles
        {
            get { return m_SubMeshes.SelectMany(s => s).ToArray(); }
            set
            {
                subMeshCount = 1;
                SetTriangles(value, 0);
            }
        }

        private T[] Channel<T>(T[] value, T[] current, string channel)
        {
            if (value == null || value.Length == 0) return new T[0];
            if (value.Length == m_Vertices.Length) return (T[])value.Clone();
            Debug.LogError("Mesh." + channel + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return current;
        }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }
        /// <summary>Channel 0 is uv; the stand-in keeps no other channel.</summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); }

        public int[] GetTriangles(int submesh) { return (int[])m_SubMeshes[submesh].Clone(); }
        public void SetTriangles(List<int> inTriangles, int submesh) { SetTriangles(inTriangles.ToArray(), submesh); }
        /// <summary>Refused (with Unity's error) if an index is past the vertices; the bounds are recalculated, as Unity does.</summary>
        public void SetTriangles(int[] inTriangles, int submesh)
        {
            inTriangles = inTriangles ?? new int[0];
            // Only the range of each index is checked here. Unity also refuses, with an error, an
            // index count that is not a multiple of three, which this accepts.
            if (inTriangles.Any(i => i < 0 || i >= m_Vertices.Length))
            {
                Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                return;
            }
            if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
            m_SubMeshes[submesh] = (int[])inTriangles.Clone();
            RecalculateBounds();
        }

        public void Clear(bool keepVertexLayout = true)
        {
            // keepVertexLayout is ignored, and every channel is dropped either way. In Unity, true
            // keeps the mesh's vertex attribute layout.
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_Colors = new Color[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            bounds = new Bounds();
        }

        /// <summary>
        /// This does nothing here. In Unity it marks the mesh's buffers for frequent updates.
        /// </summary>
        public void MarkDynamic() { }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>Each vertex gets the normalized sum of its triangles' area-weighted face normals.</summary>
        public void RecalculateNormals()
        {
            var sum = new Vector3[m_Vertices.Length];
            foreach (int[] tris in m_SubMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    Vector3 n = Vector3.Cross(m_Vertices[tris[i + 1]] - m_Vertices[tris[i]], m_Vertices[tris[i + 2]] - m_Vertices[tris[i]]);
                    for (int k = 0; k < 3; k++) sum[tris[i + k]] += n;
                }
            m_Normals = sum.Select(n => n.normalized).ToArray();
        }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }

        /// <summary>Replaces this mesh with the instances' sub-meshes, each moved by its matrix when useMatrices is set; one sub-mesh when merged, else one per instance.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            CombineInstance[] parts = combine.Where(c => c.mesh != null).ToArray();
            bool withNormals = parts.All(c => c.mesh.m_Normals.Length > 0), withUV = parts.All(c => c.mesh.m_UV.Length > 0), withColors = parts.All(c => c.mesh.m_Colors.Length > 0);
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var uvs = new List<Vector2>();
            var cols = new List<Color>();
            var subs = new List<int[]>();
            foreach (CombineInstance part in parts)
            {
                Mesh m = part.mesh;
                int offset = verts.Count;
                verts.AddRange(useMatrices ? m.m_Vertices.Select(v => part.transform.MultiplyPoint3x4(v)) : m.m_Vertices);
                if (withNormals) norms.AddRange(useMatrices ? m.m_Normals.Select(n => part.transform.MultiplyVector(n).normalized) : m.m_Normals);
                if (withUV) uvs.AddRange(m.m_UV);
                if (withColors) cols.AddRange(m.m_Colors);
                subs.Add(m.m_SubMeshes[Mathf.Clamp(part.subMeshIndex, 0, m.m_SubMeshes.Count - 1)].Select(i => i + offset).ToArray());
            }
            m_Vertices = verts.ToArray();
            m_Normals = norms.ToArray();
            m_UV = uvs.ToArray();
            m_Colors = cols.ToArray();
            m_SubMeshes = mergeSubMeshes || subs.Count == 0 ? new List<int[]> { subs.SelectMany(s => s).ToArray() } : subs;
            RecalculateBounds();
        }

        internal Mesh Copy(string copyName)
        {
            return new Mesh
            {
                name = copyName,
                m_Vertices = (Vector3[])m_Vertices.Clone(),
                m_Normals = (Vector3[])m_Normals.Clone(),
                m_UV = (Vector2[])m_UV.Clone(),
                m_Colors = (Color[])m_Colors.Clone(),
                m_SubMeshes = m_SubMeshes.Select(s => (int[])s.Clone()).ToList(),
                bounds = bounds,
            };
        }
    }
}

// Stand-in for Unity's Renderer, MeshRenderer, SpriteRenderer, ParticleSystemRenderer and MeshFilter (Unity's engine is not available here): materials, sorting and meshes held as set, world bounds from the transform. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        /// <summary>
        /// Any name set through sortingLayerName is added to this shared list, so no name is ever
        /// undefined here, whereas Unity takes its sorting layers from the project's tag and layer
        /// settings.
        /// </summary>
        private static readonly List<string> sortingLayers = new List<string> { "Default" };

        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_SortingOrder;
        private readonly HashSet<Material> m_Instances = new HashSet<Material>();
        private readonly MaterialPropertyBlock m_PropertyBlock = new MaterialPropertyBlock();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The first material, copied for this renderer on first read (as Unity does) so that edits touch this object only.</summary>
        public Material material { get { Material[] all = materials; return all.Length > 0 ? all[0] : null; } set { sharedMaterial = value; } }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                    if (m_Materials[i] != null && !m_Instances.Contains(m_Materials[i]))
                    {
                        m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                        m_Instances.Add(m_Materials[i]);
                    }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; } }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set
            {
                m_SortingLayerName = value ?? "Default";
                if (!sortingLayers.Contains(m_SortingLayerName)) sortingLayers.Add(m_SortingLayerName);
            }
        }
        /// <summary>The stand-in numbers sorting layers in the order their names are first used ("Default" is 0).</summary>
        public int sortingLayerID { get { return sortingLayers.IndexOf(m_SortingLayerName); } set { m_SortingLayerName = value >= 0 && value < sortingLayers.Count ? sortingLayers[value] : "Default"; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_PropertyBlock.Values.CopyFrom(properties != null ? properties.Values : null); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.Values.CopyFrom(m_PropertyBlock.Values); }
        public bool HasPropertyBlock() { return !m_PropertyBlock.isEmpty; }

        /// <summary>The axis-aligned world box around the local bounds, through the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Matrix4x4 m = transform.localToWorldMatrix;
                var world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    world.Encapsulate(m.MultiplyPoint3x4(local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return world;
            }
        }
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

        /// <summary>Whether an enabled camera that culls in this object's layer has the bounds in view.</summary>
        public bool isVisible
        {
            // This is worked out from the current cameras each time it is read, whereas Unity
            // reports the result of its last rendering pass.
            get { return m_Enabled && gameObject.activeInHierarchy && Camera.allCameras.Any(c => (c.cullingMask & (1 << gameObject.layer)) != 0 && c.Sees(bounds)); }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : base.LocalBounds();
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX, m_FlipY;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }

        internal override Bounds LocalBounds()
        {
            if (m_Sprite == null) return base.LocalBounds();
            Bounds b = m_Sprite.bounds;
            b.center = new Vector3(m_FlipX ? -b.center.x : b.center.x, m_FlipY ? -b.center.y : b.center.y, b.center.z);
            return b;
        }
    }

    /// <summary>
    /// There is no LocalBounds override, so bounds here is a zero-size box at the transform's
    /// position, unlike Unity, where the bounds enclose the particles.
    /// </summary>
    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private Mesh m_Instance;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        /// <summary>This filter's own mesh: the first read copies the shared mesh (or makes an empty one), as Unity does.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || !ReferenceEquals(m_Mesh, m_Instance)) m_Mesh = m_Instance = m_Mesh != null ? m_Mesh.Copy(m_Mesh.name + " Instance") : new Mesh();
                return m_Mesh;
            }
            set { m_Mesh = m_Instance = value; }
        }
    }
}

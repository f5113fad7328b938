// Stand-in for UnityEngine.Camera (Unity's engine is not available here): view settings held as values, real projection maths between world, viewport and screen, and the frame's OnWillRenderObject messages. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public sealed class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] private float m_Depth;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] private RenderTexture m_TargetTexture;
        private float? m_Aspect;
        private readonly Dictionary<CameraEvent, List<CommandBuffer>> m_CommandBuffers = new Dictionary<CameraEvent, List<CommandBuffer>>();

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main { get { return Enabled().FirstOrDefault(c => c.CompareTag("MainCamera")); } }
        public static Camera[] allCameras { get { return Enabled().ToArray(); } }
        private static IEnumerable<Camera> Enabled() { return Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled); }

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        /// <summary>The vertical field of view in degrees.</summary>
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = Mathf.Clamp(value, 1e-5f, 179f); } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        /// <summary>The viewport on the screen, in fractions of its size.</summary>
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        /// <summary>The viewport in pixels of the target (the screen, or targetTexture).</summary>
        public Rect pixelRect
        {
            get
            {
                float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width, h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
                float xMin = Mathf.Clamp01(m_Rect.xMin), yMin = Mathf.Clamp01(m_Rect.yMin);
                return new Rect(xMin * w, yMin * h, (Mathf.Clamp01(m_Rect.xMax) - xMin) * w, (Mathf.Clamp01(m_Rect.yMax) - yMin) * h);
            }
            set
            {
                float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width, h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
                m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
            }
        }
        /// <summary>Width over height of the pixel viewport, unless set (ResetAspect goes back to that).</summary>
        public float aspect
        {
            get { Rect p = pixelRect; return m_Aspect ?? (p.height > 0f ? p.width / p.height : 1f); }
            set { m_Aspect = value; }
        }
        public void ResetAspect() { m_Aspect = null; }

        #region Projection
        /// <summary>Half the view's height and width at distance z in front of the camera.</summary>
        private Vector2 HalfSize(float z)
        {
            float h = m_Orthographic ? m_OrthographicSize : z * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        /// <summary>x, y in 0..1 over the viewport; z the distance in front of the camera, in world units.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfSize(local.z);
            return new Vector3(0.5f + 0.5f * local.x / half.x, 0.5f + 0.5f * local.y / half.y, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfSize(position.z);
            var local = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        /// <summary>The screen point's z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        /// <summary>A ray from the near plane through the point (along the view for an orthographic camera).</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            return new Ray(origin, m_Orthographic ? transform.forward : origin - transform.position);
        }

        /// <summary>Whether world bounds lie at least partly inside the view (between the clip planes).</summary>
        internal bool Sees(Bounds bounds)
        {
            Vector3 min = bounds.min, max = bounds.max;
            float x0 = float.MaxValue, x1 = float.MinValue, y0 = float.MaxValue, y1 = float.MinValue, z0 = float.MaxValue, z1 = float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                Vector3 v = WorldToViewportPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z));
                z0 = Mathf.Min(z0, v.z); z1 = Mathf.Max(z1, v.z);
                if (v.z <= 0f && !m_Orthographic) continue;
                x0 = Mathf.Min(x0, v.x); x1 = Mathf.Max(x1, v.x); y0 = Mathf.Min(y0, v.y); y1 = Mathf.Max(y1, v.y);
            }
            if (z1 < m_NearClipPlane || z0 > m_FarClipPlane) return false;
            return (z0 <= 0f && !m_Orthographic) || (x1 >= 0f && x0 <= 1f && y1 >= 0f && y0 <= 1f);
        }
        #endregion

        #region Command buffers
        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            if (!m_CommandBuffers.TryGetValue(evt, out List<CommandBuffer> list)) m_CommandBuffers[evt] = list = new List<CommandBuffer>();
            list.Add(buffer);
        }
        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer) { if (m_CommandBuffers.TryGetValue(evt, out List<CommandBuffer> list)) list.Remove(buffer); }
        public CommandBuffer[] GetCommandBuffers(CameraEvent evt) { return m_CommandBuffers.TryGetValue(evt, out List<CommandBuffer> list) ? list.ToArray() : new CommandBuffer[0]; }
        #endregion

        /// <summary>The stand-in's render step, run by the frame loop after LateUpdate: for each enabled camera by depth, each enabled
        /// renderer of an active object on a layer it culls in and inside its view gets OnWillRenderObject sent to its object's enabled behaviours.</summary>
        internal static void RenderFrame()
        {
            Renderer[] receivers = Object.FindObjectsOfType<Renderer>()
                .Where(r => r.enabled && r.gameObject.GetComponents<Behaviour>().Any(b => Messages.Has(b, "OnWillRenderObject"))).ToArray();
            if (receivers.Length == 0) return;
            foreach (Camera camera in Enabled().OrderBy(c => c.m_Depth).ToArray())
                foreach (Renderer renderer in receivers)
                {
                    if (!renderer || !renderer.enabled || (camera.m_CullingMask & (1 << renderer.gameObject.layer)) == 0 || !camera.Sees(renderer.bounds)) continue;
                    foreach (Behaviour behaviour in renderer.gameObject.GetComponents<Behaviour>())
                        if (behaviour.isActiveAndEnabled && Messages.Has(behaviour, "OnWillRenderObject"))
                            Messages.Send(behaviour, "OnWillRenderObject");
                }
        }
    }
}

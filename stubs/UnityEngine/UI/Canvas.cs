// Stand-in for Unity's UI module in the UnityEngine namespace (Canvas, CanvasGroup, CanvasRenderer, RenderMode); Unity is not available here. Nothing is drawn: they hold state.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// <summary>The root of a UI hierarchy: render mode and sorting, held as plain values.</summary>
    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] private bool m_PixelPerfect;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private bool m_OverrideSorting;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_TargetDisplay;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; } }
        public float referencePixelsPerUnit { get { return m_ReferencePixelsPerUnit; } set { m_ReferencePixelsPerUnit = value; } }
        public bool pixelPerfect { get { return m_PixelPerfect; } set { m_PixelPerfect = value; } }
        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }
        public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value ?? "Default"; } }
        public int targetDisplay { get { return m_TargetDisplay; } set { m_TargetDisplay = value; } }

        /// <summary>Whether no enabled canvas is above this one.</summary>
        public bool isRootCanvas { get { return ParentCanvas() == null; } }

        /// <summary>The top-most enabled canvas of this one's hierarchy.</summary>
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Canvas parent = ParentCanvas(); parent != null; parent = parent.ParentCanvas()) root = parent;
                return root;
            }
        }

        private Canvas ParentCanvas()
        {
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && canvas.isActiveAndEnabled) return canvas;
            }
            return null;
        }

        public static void ForceUpdateCanvases() { }
    }

    /// <summary>Alpha, interactability and raycast blocking for a UI sub-hierarchy; Selectable.IsInteractable reads it.</summary>
    [DisallowMultipleComponent]
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    /// <summary>The colour a UI graphic is drawn with on top of its own colour (what CrossFadeColor/CrossFadeAlpha set).</summary>
    [DisallowMultipleComponent]
    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public bool cull { get; set; }
        public bool hasMoved { get { return false; } }

        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
        public float GetAlpha() { return m_Color.a; }
        public void Clear() { }
    }
}

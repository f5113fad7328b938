// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RawImage, Text); Unity is not available here. Nothing is drawn: they hold what the game writes.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        private CanvasRenderer m_CanvasRenderer;

        public static Material defaultGraphicMaterial { get { return s_DefaultUI ?? (s_DefaultUI = new Material { name = "Default UI Material" }); } }

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material { get { return m_Material != null ? m_Material : defaultMaterial; } set { m_Material = value; } }
        public virtual Material materialForRendering { get { return material; } }
        /// <summary>
        /// Unity's base Graphic returns a white texture here, not the material's main texture.
        /// </summary>
        public virtual Texture mainTexture { get { return material.mainTexture; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        /// <summary>
        /// Always -1 in this stub; Unity reports the canvas renderer's absolute depth.
        /// </summary>
        public int depth { get { return -1; } }

        /// <summary>The nearest active and enabled Canvas in the parents.</summary>
        public Canvas canvas
        {
            get
            {
                foreach (Canvas c in GetComponentsInParent<Canvas>())
                    if (c.isActiveAndEnabled) return c;
                return null;
            }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null)
                    m_CanvasRenderer = GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }

        /// <summary>
        /// These Set...Dirty methods are empty in this stub; Unity's register the graphic for a
        /// layout, vertex or material rebuild on the next canvas update.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }

        /// <summary>Stand-in: sets the canvas renderer's colour at once (the duration is not waited for).</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            Color current = canvasRenderer.GetColor();
            if (!useRGB) targetColor = new Color(current.r, current.g, current.b, targetColor.a);
            if (!useAlpha) targetColor.a = current.a;
            canvasRenderer.SetColor(targetColor);
        }

        /// <summary>Stand-in: sets the canvas renderer's alpha at once.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool maskable { get { return m_Maskable; } set { m_Maskable = value; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private bool m_FillCenter = true;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;
        private Sprite m_OverrideSprite;

        protected Image() { }

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        /// <summary>Shown instead of sprite while set.</summary>
        public Sprite overrideSprite { get { return activeSprite; } set { m_OverrideSprite = value; } }
        private Sprite activeSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
        public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; } }
        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; m_FillOrigin = 0; } }
        /// <summary>Clamped to 0..1.</summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get { return m_FillClockwise; } set { m_FillClockwise = value; } }
        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }

        public override Texture mainTexture
        {
            // With neither a sprite nor a material texture this gives null, where Unity's Image
            // falls back to a white texture.
            get { return activeSprite != null ? activeSprite.texture : m_Material != null ? m_Material.mainTexture : null; }
        }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            // Uses the sprite's raw pixel size; Unity's divides it by the sprite's pixels per unit
            // relative to the canvas's reference pixels per unit, then marks the graphic dirty.
            if (activeSprite == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(activeSprite.rect.width, activeSprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        protected RawImage() { }

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
        public override Texture mainTexture { get { return m_Texture != null ? m_Texture : m_Material != null ? m_Material.mainTexture : null; } }

        /// <summary>Sizes the rect to the texture's size scaled by uvRect.</summary>
        public override void SetNativeSize()
        {
            // Reads only m_Texture and keeps fractional sizes; Unity's uses mainTexture, so a
            // material's texture too, and rounds width and height to whole pixels.
            if (m_Texture == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_BestFit;

        protected Text() { }

        /// <summary>Never null: setting null or empty makes it "".</summary>
        public virtual string text { get { return m_Text; } set { m_Text = string.IsNullOrEmpty(value) ? string.Empty : value; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
    }
}

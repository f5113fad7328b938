// Stand-in for the Unity rendering types the UI stand-in needs (Sprite, Texture, Texture2D, Material, Font, TextAnchor); Unity is not available here.
// They are plain holders (nothing is drawn) and partial, so that the rendering stand-in can add members in its own file.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>A region of a texture, as Sprite.Create makes it.</summary>
    public sealed partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        /// <summary>In pixels from the rect's bottom-left corner, as Unity reports it.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        private Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        /// <summary>The pivot is given normalized (0..1) over the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }

    public partial class Material : Object
    {
        private Color m_Color = Color.white;

        internal Material() { }

        /// <summary>A copy of the source's values.</summary>
        public Material(Material source)
        {
            name = source.name;
            m_Color = source.m_Color;
            mainTexture = source.mainTexture;
            CopyProperties(source);
        }

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Texture mainTexture { get; set; }
    }

    public partial class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }
}

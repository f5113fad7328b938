// Stand-in for UnityEngine.Rect (Unity's engine is not available here): 2D rectangle with Unity's semantics.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's rectangle, stored as a corner plus a size that may be negative. Edge and
    /// min/max accessors sit on top of those four fields, and Contains, Overlaps and the
    /// normalized-point helpers read through them.
    /// </summary>
    [Serializable]
    public struct Rect : IEquatable<Rect>, IFormattable
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) { x = position.x; y = position.y; width = size.x; height = size.y; }
        public Rect(Rect source) { x = source.x; y = source.y; width = source.width; height = source.height; }

        public static Rect zero => new Rect(0f, 0f, 0f, 0f);

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

        public void Set(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public Vector2 position
        {
            get => new Vector2(x, y);
            set { x = value.x; y = value.y; }
        }

        public Vector2 size
        {
            get => new Vector2(width, height);
            set { width = value.x; height = value.y; }
        }

        public Vector2 center
        {
            get => new Vector2(x + width / 2f, y + height / 2f);
            set { x = value.x - width / 2f; y = value.y - height / 2f; }
        }

        public Vector2 min
        {
            get => new Vector2(xMin, yMin);
            set { xMin = value.x; yMin = value.y; }
        }

        public Vector2 max
        {
            get => new Vector2(xMax, yMax);
            set { xMax = value.x; yMax = value.y; }
        }

        public float xMin
        {
            // Unity's xMin is simply x and its xMax is x plus width, but these getters, like yMin
            // and yMax, order the two edges. So a rect with negative width or height already acts
            // as its flipped form in min, max, Contains and Overlaps, even when allowInverse is
            // false.
            get => Mathf.Min(x, x + width);
            set { float oldXMax = xMax; x = value; width = oldXMax - x; }
        }

        public float yMin
        {
            get => Mathf.Min(y, y + height);
            set { float oldYMax = yMax; y = value; height = oldYMax - y; }
        }

        public float xMax
        {
            get => Mathf.Max(x, x + width);
            set { width = value - x; }
        }

        public float yMax
        {
            get => Mathf.Max(y, y + height);
            set { height = value - y; }
        }

        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
        public bool Contains(Vector3 point) => Contains(new Vector2(point.x, point.y));

        public bool Contains(Vector3 point, bool allowInverse)
        {
            if (!allowInverse) return Contains(point);
            return Contains(new Vector2(point.x, point.y));
        }

        private static Rect OrderMinMax(Rect rect)
        {
            if (rect.width < 0f) { rect.x += rect.width; rect.width = -rect.width; }
            if (rect.height < 0f) { rect.y += rect.height; rect.height = -rect.height; }
            return rect;
        }

        public bool Overlaps(Rect other) =>
            other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax;

        public bool Overlaps(Rect other, bool allowInverse)
        {
            Rect self = this;
            if (allowInverse) { self = OrderMinMax(self); other = OrderMinMax(other); }
            return self.Overlaps(other);
        }

        public static Vector2 NormalizedToPoint(Rect rectangle, Vector2 normalizedRectCoordinates) => new Vector2(
            Mathf.Lerp(rectangle.x, rectangle.xMax, normalizedRectCoordinates.x),
            Mathf.Lerp(rectangle.y, rectangle.yMax, normalizedRectCoordinates.y));

        public static Vector2 PointToNormalized(Rect rectangle, Vector2 point) => new Vector2(
            Mathf.InverseLerp(rectangle.x, rectangle.xMax, point.x),
            Mathf.InverseLerp(rectangle.y, rectangle.yMax, point.y));

        public static bool operator ==(Rect lhs, Rect rhs) => lhs.x == rhs.x && lhs.y == rhs.y && lhs.width == rhs.width && lhs.height == rhs.height;
        public static bool operator !=(Rect lhs, Rect rhs) => !(lhs == rhs);

        public override bool Equals(object other) => other is Rect r && Equals(r);
        public bool Equals(Rect other) => x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height);
        public override int GetHashCode() => x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1);

        public override string ToString() => ToString(null, null);
        public string ToString(string format) => ToString(format, null);

        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (string.IsNullOrEmpty(format)) format = "F2";
            if (formatProvider == null) formatProvider = CultureInfo.InvariantCulture.NumberFormat;
            return "(x:" + x.ToString(format, formatProvider) + ", y:" + y.ToString(format, formatProvider) + ", width:" + width.ToString(format, formatProvider) + ", height:" + height.ToString(format, formatProvider) + ")";
        }
    }
}

using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Conversions between screen fractions and pixels
    /// </summary>
    public static class ScreenExtension
    {
        /// <summary>
        /// The rect in pixels of a rect given in fractions of the screen
        /// </summary>
        /// <param name="fractions">x and width as fractions of the screen width, y and height of its height</param>
        public static Rect PixelValues(this Rect fractions)
        {
            return new Rect(fractions.x * Screen.width, fractions.y * Screen.height, fractions.width * Screen.width, fractions.height * Screen.height);
        }

        /// <summary>
        /// The point as fractions of the screen width and height
        /// </summary>
        /// <param name="pixels">A point in pixels</param>
        public static Vector2 ScreenPercentageValues(this Vector2 pixels)
        {
            return new Vector2(pixels.x / Screen.width, pixels.y / Screen.height);
        }
    }
}

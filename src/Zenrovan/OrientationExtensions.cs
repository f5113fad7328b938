using UnityEngine;

namespace Zenrovan
{
    /// <summary>
    /// Conversions between the device's physical orientation and the screen orientation
    /// </summary>
    public static class OrientationExtensions
    {
        /// <summary>
        /// The screen orientation matching the device orientation; LandscapeLeft for face up, face down and unknown
        /// </summary>
        /// <param name="orientation">The device orientation</param>
        public static ScreenOrientation ToScreenOrientation(this DeviceOrientation orientation)
        {
            switch (orientation)
            {
                case DeviceOrientation.Portrait:
                    return ScreenOrientation.Portrait;
                case DeviceOrientation.PortraitUpsideDown:
                    return ScreenOrientation.PortraitUpsideDown;
                case DeviceOrientation.LandscapeRight:
                    return ScreenOrientation.LandscapeRight;
                default:
                    return ScreenOrientation.LandscapeLeft;
            }
        }
    }
}

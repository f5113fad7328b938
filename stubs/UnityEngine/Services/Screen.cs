// Stand-in for Unity's Screen class, ScreenOrientation and SleepTimeout (Unity's engine is not available here): a screen whose size the host or a test sets.
namespace UnityEngine
{
    /// <summary>The screen's orientation (Unity's values; Landscape is the old name of LandscapeLeft).</summary>
    public enum ScreenOrientation
    {
        Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5,
        [System.Obsolete("Use LandscapeLeft")] Landscape = 3
    }

    /// <summary>Values for Screen.sleepTimeout.</summary>
    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>Unity's Screen: a 1920x1080 landscape screen by default, resized through the stand-in-only SetSize. Nothing is drawn;
    /// orientation and the autorotation flags are stored and read back.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get; private set; } = 96f;
        private static ScreenOrientation screenOrientation = ScreenOrientation.LandscapeLeft;

        /// <summary>Setting it stores the value, read back at once (AutoRotation stays AutoRotation). As a device turns, a
        /// portrait value makes the screen taller than wide and a landscape value wider than tall (width and height swap).</summary>
        public static ScreenOrientation orientation
        {
            get => screenOrientation;
            set
            {
                screenOrientation = value;
                bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                bool landscape = value == ScreenOrientation.LandscapeLeft || value == ScreenOrientation.LandscapeRight;
                if ((portrait && width > height) || (landscape && height > width)) SetSize(height, width);
            }
        }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetSize(width, height);
            fullScreen = fullscreen;
        }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);

        // ---- stand-in-only ----
        /// <summary>Sets the screen's size in pixels.</summary>
        public static void SetSize(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }
        public static void SetDpi(float dpi) => Screen.dpi = dpi;
    }
}

// Stand-in for Unity's Application class and its enums (Unity's engine is not available here): player settings and platform facts the host or a test can set.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>The platform the game runs on (Unity's values).</summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, Stadia = 34, GameCoreXboxSeries = 36, GameCoreXboxOne = 37, PS5 = 38
    }

    /// <summary>The language of the user's operating system (Unity's values).</summary>
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }

    /// <summary>How the device can reach the internet (Unity's values).</summary>
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    /// <summary>Unity's Application. Facts Unity takes from the device or the player settings are set here through
    /// stand-in-only Set* methods; Quit and OpenURL are recorded rather than acted on; CaptureScreenshot writes a PNG of the (blank) screen.</summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for every message logged through Debug.</summary>
        public static event LogCallback logMessageReceived;
        /// <summary>Raised by Quit (once).</summary>
        public static event Action quitting;

        private static string persistentPath;

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform { get; private set; } =
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; private set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; private set; } = NetworkReachability.NotReachable;
        public static string productName { get; private set; } = "Game";
        public static string companyName { get; private set; } = "DefaultCompany";
        public static string version { get; private set; } = "1.0";
        public static string identifier { get; private set; } = "com.DefaultCompany.Game";
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data").Replace('\\', '/');
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>A writable folder kept between runs; by default a folder under the system's temp folder (created on first use).</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = persistentPath ?? Path.Combine(Path.GetTempPath(), "unity-standin", companyName, productName);
                Directory.CreateDirectory(path);
                return path.Replace('\\', '/');
            }
        }

        // ---- stand-in-only ----
        public static void SetPlatform(RuntimePlatform value) => platform = value;
        public static void SetSystemLanguage(SystemLanguage value) => systemLanguage = value;
        public static void SetInternetReachability(NetworkReachability value) => internetReachability = value;
        /// <summary>Points persistentDataPath at a folder (null restores the default). PlayerPrefs.Reload() then reads the prefs there.</summary>
        public static void SetPersistentDataPath(string path) => persistentPath = path;
        /// <summary>Sets the player-settings values; null leaves a value as it is.</summary>
        public static void SetPlayerSettings(string productName = null, string companyName = null, string version = null, string identifier = null)
        {
            Application.productName = productName ?? Application.productName;
            Application.companyName = companyName ?? Application.companyName;
            Application.version = version ?? Application.version;
            Application.identifier = identifier ?? Application.identifier;
        }
        /// <summary>The last URL passed to OpenURL.</summary>
        public static string LastOpenedURL { get; set; }
        /// <summary>The last path CaptureScreenshot wrote.</summary>
        public static string LastScreenshotPath { get; set; }
        /// <summary>Set by Quit; the host's frame loop stops on it. A test may reset it.</summary>
        public static bool QuitRequested { get; set; }
        public static int QuitExitCode { get; private set; }

        internal static bool HasLogListeners => logMessageReceived != null;
        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null) return;
            foreach (LogCallback handler in handlers.GetInvocationList())
            {
                try { handler(condition, stackTrace, type); }
                catch (Exception e) { Console.Error.WriteLine("Exception in a logMessageReceived handler: " + e); }
            }
        }

        // ---- Unity API ----
        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>Requests the end of the game: sets QuitRequested, raises quitting and saves PlayerPrefs, as Unity does when quitting.</summary>
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (QuitRequested) return;
            QuitRequested = true;
            QuitExitCode = exitCode;
            quitting?.Invoke();
            PlayerPrefs.SaveIfLoaded();
        }

        public static void CaptureScreenshot(string filename) => CaptureScreenshot(filename, 1);

        /// <summary>Writes a PNG of the screen as ReadPixels reads it, superSize times its size, to filename (relative to the working folder).</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int size = Math.Max(superSize, 1);
            var screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screen.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
            Texture2D shot = screen;
            if (size > 1)
            {
                shot = new Texture2D(Screen.width * size, Screen.height * size, TextureFormat.RGB24, false);
                for (int y = 0; y < shot.height; y++)
                    for (int x = 0; x < shot.width; x++) shot.SetPixel(x, y, screen.GetPixel(x / size, y / size));
            }
            File.WriteAllBytes(filename, shot.EncodeToPNG());
            LastScreenshotPath = filename;
        }
    }
}

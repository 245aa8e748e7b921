// Stand-in for UnityEngine.Screen, Resolution, FullScreenMode, Cursor, CursorMode and QualitySettings (Unity engine): plain static values, 1920x1080 by default.
namespace UnityEngine
{
    /// <summary>
    /// A screen size and refresh rate.
    /// </summary>
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return $"{width} x {height} @ {refreshRate}Hz";
        }
    }

    /// <summary>
    /// Full-screen modes, numbered 0..3 as in Unity.
    /// </summary>
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    /// <summary>
    /// The window: size, the resolutions offered and the full-screen mode. Set back to 1920x1080
    /// full-screen window on engine reset.
    /// </summary>
    public static class Screen
    {
        static Screen()
        {
            EngineLoop.Resetting += Restore;
            Restore();
        }

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullscreen;
        }

        private static void Restore()
        {
            width = 1920;
            height = 1080;
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }
    }

    /// <summary>
    /// How a cursor image is drawn.
    /// </summary>
    public enum CursorMode
    {
        Auto = 0
    }

    /// <summary>
    /// The mouse cursor; <see cref="texture"/> and <see cref="hotspot"/> (stand-in only) show the last one set.
    /// </summary>
    public static class Cursor
    {
        static Cursor()
        {
            EngineLoop.Resetting += () => SetCursor(null, Vector2.zero, CursorMode.Auto);
        }

        public static Texture2D texture { get; private set; }
        public static Vector2 hotspot { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
            Cursor.hotspot = hotspot;
        }
    }

    /// <summary>
    /// The graphics quality level: held, nothing renders. Set back to 0 on engine reset.
    /// </summary>
    public static class QualitySettings
    {
        private static int _level;

        static QualitySettings()
        {
            EngineLoop.Resetting += () => _level = 0;
        }

        public static int GetQualityLevel() => _level;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            _level = index;
        }
    }
}

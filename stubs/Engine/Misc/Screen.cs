// Stand-in for Unity's UnityEngine.Screen, Resolution, Cursor, CursorLockMode, QualitySettings and RenderSettings (plain state
// that the game's scripts set and read back; the desktop is 1920x1080 at 60 Hz, the monitor also
// offers 144 Hz at 1920x1080, the screen size is kept in PlayerPrefs).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        private static readonly Resolution[] modes =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1366, height = 768, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 144 }
        };

        private static int refreshRate = 60;

        // The engine keeps the screen size between runs in its player prefs; so does this stand-in.
        private const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height";

        public static int width => PlayerPrefs.GetInt(WidthKey, 1920);
        public static int height => PlayerPrefs.GetInt(HeightKey, 1080);
        public static bool fullScreen { get; set; } = true;

        /// <summary>The display modes, lowest first.</summary>
        public static Resolution[] resolutions => (Resolution[])modes.Clone();

        /// <summary>
        /// Built from the stored window size here, whereas in Unity, in windowed mode, this gives
        /// the desktop's resolution.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = refreshRate };

        public static bool lockCursor
        {
            get => Cursor.lockState == CursorLockMode.Locked;
            set => Cursor.lockState = value ? CursorLockMode.Locked : CursorLockMode.None;
        }

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // The new size can be read back at once in this stub, whereas Unity applies a
            // resolution change only when the current frame ends.
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            fullScreen = fullscreen;
            if (preferredRefreshRate > 0) refreshRate = preferredRefreshRate;
        }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        public static bool visible { get; set; } = true;
    }

    public static class QualitySettings
    {
        private static int level = 3;

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);

        /// <summary>
        /// Only the stored index changes here, and applyExpensiveChanges is ignored; in Unity,
        /// switching level also applies that level's settings, such as vSyncCount.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
    }

    public static class RenderSettings
    {
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
        public static Material skybox { get; set; }
    }
}

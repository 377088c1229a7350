// Unity engine stand-in: Screen, Resolution and ScreenOrientation, data only: sizes and flags are stored, no window exists.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A screen size with its refresh rate.</summary>
    public struct Resolution
    {
        private int w;
        private int h;
        private int hz;

        public int width { get { return w; } set { w = value; } }

        public int height { get { return h; } set { h = value; } }

        public int refreshRate { get { return hz; } set { hz = value; } }

        internal Resolution(int width, int height, int refreshRate) {
            w = width;
            h = height;
            hz = refreshRate;
        }

        public override string ToString() { return string.Format("{0} x {1} @ {2}Hz", w, h, hz); }
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        Landscape = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    /// <summary>
    /// The player window: 1024x768 windowed at start, on a 1920x1080 desktop. SetResolution and
    /// fullScreen take effect at once.
    /// </summary>
    public static class Screen
    {
        private static readonly Resolution desktop = new Resolution(1920, 1080, 60);
        private static readonly int[,] sizes = {
            { 640, 480 }, { 800, 600 }, { 1024, 768 }, { 1152, 864 }, { 1280, 720 }, { 1280, 800 },
            { 1280, 1024 }, { 1366, 768 }, { 1440, 900 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }
        };

        private static int screenWidth = 1024;
        private static int screenHeight = 768;
        private static int refresh = 60;

        public static int width { get { return screenWidth; } }

        public static int height { get { return screenHeight; } }

        private static bool isFullScreen;

        /// <summary>Kept in the player preferences, as the player keeps it between starts.</summary>
        public static bool fullScreen {
            get { return isFullScreen; }
            set { SetResolution(screenWidth, screenHeight, value, refresh); }
        }

        public static bool lockCursor = false;

        public static bool showCursor = true;

        public static float dpi = 96f;

        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;

        public static bool autorotateToPortrait = true;
        public static bool autorotateToPortraitUpsideDown = true;
        public static bool autorotateToLandscapeLeft = true;
        public static bool autorotateToLandscapeRight = true;

        /// <summary>The sizes the desktop offers, smallest first.</summary>
        public static Resolution[] resolutions {
            get {
                var list = new List<Resolution>();
                for (int i = 0; i < sizes.GetLength(0); i++) list.Add(new Resolution(sizes[i, 0], sizes[i, 1], desktop.refreshRate));
                return list.ToArray();
            }
        }

        /// <summary>Full screen: the current size; windowed: the desktop's, as in Unity.</summary>
        public static Resolution currentResolution {
            get { return isFullScreen ? new Resolution(screenWidth, screenHeight, refresh) : desktop; }
        }

        public static void SetResolution(int width, int height, bool fullscreen) {
            SetResolution(width, height, fullscreen, 0);
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) {
            screenWidth = width;
            screenHeight = height;
            refresh = preferredRefreshRate > 0 ? preferredRefreshRate : desktop.refreshRate;
            isFullScreen = fullscreen;
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            PlayerPrefs.SetInt(FullScreenKey, fullscreen ? 1 : 0);
        }

        private const string WidthKey = "Screenmanager Resolution Width";
        private const string HeightKey = "Screenmanager Resolution Height";
        private const string FullScreenKey = "Screenmanager Is Fullscreen mode";

        /// <summary>The player window as a new player's start has it.</summary>
        internal static void Reset() {
            screenWidth = 1024;
            screenHeight = 768;
            isFullScreen = false;
            dpi = 96f;
        }

        /// <summary>Takes the size the player kept in its preferences, if any: the player's start.</summary>
        public static void LoadSaved() {
            if (!PlayerPrefs.HasKey(WidthKey)) return;
            screenWidth = PlayerPrefs.GetInt(WidthKey, screenWidth);
            screenHeight = PlayerPrefs.GetInt(HeightKey, screenHeight);
            isFullScreen = PlayerPrefs.GetInt(FullScreenKey, 0) == 1;
        }
    }
}

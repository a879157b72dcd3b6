// Stand-in for the Unity engine (UnityEngine): application, screen, cursor, time and log.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Platforms the app tells apart.</summary>
    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, LinuxPlayer, LinuxEditor,
        PS4, PS5, XboxOne, GameCoreXboxOne, GameCoreXboxSeries, Switch,
    }

    /// <summary>The running application.</summary>
    public class Application
    {
        /// <summary>The platform the host booted as.</summary>
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.WindowsPlayer;

        /// <summary>The output directory (no trailing separator).</summary>
        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
        }

        public static string persistentDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DXApp"); }
        }

        /// <summary>Asks the host to end the frame loop.</summary>
        public static void Quit() { EngineHost.IsQuitRequested = true; }
    }

    /// <summary>Window modes.</summary>
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    /// <summary>A screen size.</summary>
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() { return width + " x " + height; }
    }

    /// <summary>The display (1920x1080) and the window; changes apply at the start of the next frame.</summary>
    public sealed class Screen
    {
        private static (int width, int height, FullScreenMode mode)? pending;
        private static FullScreenMode mode;
        public static Resolution currentResolution { get; private set; }
        public static int width { get; private set; }
        public static int height { get; private set; }

        public static FullScreenMode fullScreenMode
        {
            get { return mode; }
            set { SetResolution(pending?.width ?? width, pending?.height ?? height, value); }
        }

        public static bool fullScreen
        {
            get { return mode != FullScreenMode.Windowed; }
            set { fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode) { pending = (width, height, fullscreenMode); }

        internal static void ApplyPending()
        {
            if (pending == null) return;
            (width, height, mode) = pending.Value;
            pending = null;
        }

        internal static void Reset()
        {
            currentResolution = new Resolution { width = 1920, height = 1080 };
            (width, height, mode) = (1920, 1080, FullScreenMode.Windowed);
            pending = null;
        }
    }

    /// <summary>The mouse cursor.</summary>
    public class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    /// <summary>Frame time in seconds (real time; a frame counts at most 0.333 s).</summary>
    public class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>Seconds since boot, as the sum of frame times.</summary>
        public static float time { get; internal set; }
    }

    /// <summary>Log lines to EngineHost.Log ("[Warning] " / "[Error] " prefixes).</summary>
    public class Debug
    {
        private static readonly object gate = new object();
        public static void Log(object message) { Write(string.Empty, message); }
        public static void LogFormat(string format, params object[] args) { Write(string.Empty, string.Format(format, args)); }
        public static void LogWarning(object message) { Write("[Warning] ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("[Warning] ", string.Format(format, args)); }
        public static void LogError(object message) { Write("[Error] ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("[Error] ", string.Format(format, args)); }
        private static void Write(string prefix, object message) { lock (gate) EngineHost.Log.WriteLine(prefix + message); }
    }
}

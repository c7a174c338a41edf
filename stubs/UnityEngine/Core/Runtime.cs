// Stand-in for the Unity engine (UnityEngine): Time, Debug, Application, Screen, SystemInfo and their enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        private static float timeValue;
        private static float unscaledTimeValue;
        private static float deltaTimeValue;
        private static float unscaledDeltaTimeValue;
        private static float smoothDelta = EngineLoop.DefaultDeltaTime;
        private static int frames;
        private static float levelLoadTime;
        private static float fixedTimeValue;

        public static float time { get { return timeValue; } }
        public static float deltaTime { get { return deltaTimeValue; } }
        public static float unscaledDeltaTime { get { return unscaledDeltaTimeValue; } }
        public static float smoothDeltaTime { get { return smoothDelta; } }
        public static float realtimeSinceStartup { get { return unscaledTimeValue; } }
        public static float timeSinceLevelLoad { get { return timeValue - levelLoadTime; } }
        public static float fixedTime { get { return fixedTimeValue; } }
        public static int frameCount { get { return frames; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        internal static void Advance(float dt)
        {
            frames++;
            unscaledDeltaTimeValue = dt;
            unscaledTimeValue += dt;
            deltaTimeValue = Math.Min(dt, maximumDeltaTime) * timeScale;
            timeValue += deltaTimeValue;
            // fixedTime follows time every frame in this stub, whereas in Unity it is the time of
            // the last fixed-step update and advances in steps of fixedDeltaTime.
            fixedTimeValue = timeValue;
            smoothDelta = smoothDelta * 0.8f + deltaTimeValue * 0.2f;
        }

        internal static void MarkLevelLoad() { levelLoadTime = timeValue; }

        internal static void ResetClock()
        {
            timeValue = unscaledTimeValue = deltaTimeValue = unscaledDeltaTimeValue = fixedTimeValue = levelLoadTime = 0f;
            frames = 0;
            timeScale = 1f;
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum StackTraceLogType
    {
        None = 0,
        ScriptOnly = 1,
        Full = 2
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
        void Log(object message);
        void Log(string tag, object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
        void LogException(Exception exception);
    }

    // Writes the log to the console and hands it to Application.logMessageReceived(Threaded).
    public class Logger : ILogger
    {
        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
            logEnabled = true;
            filterLogType = LogType.Log;
        }

        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; }
        public LogType filterLogType { get; set; }

        public bool IsLogTypeAllowed(LogType logType)
        {
            if (!logEnabled) return false;
            if (logType == LogType.Exception) return true;
            return filterLogType == LogType.Exception || logType <= filterLogType;
        }

        public void Log(LogType logType, object message) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, "{0}", Debug.Text(message)); }
        public void Log(LogType logType, object message, Object context) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, "{0}", Debug.Text(message)); }
        public void Log(object message) { Log(LogType.Log, message); }
        public void Log(string tag, object message) { Log(LogType.Log, tag + ": " + Debug.Text(message)); }
        public void LogWarning(string tag, object message) { Log(LogType.Warning, tag + ": " + Debug.Text(message)); }
        public void LogError(string tag, object message) { Log(LogType.Error, tag + ": " + Debug.Text(message)); }
        public void LogException(Exception exception) { LogException(exception, null); }
        public void LogException(Exception exception, Object context) { if (logEnabled) logHandler.LogException(exception, context); }
        public void LogFormat(LogType logType, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, null, format, args); }
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler.LogFormat(logType, context, format, args); }
    }

    internal sealed class ConsoleLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string text = args == null || args.Length == 0 ? format : string.Format(format, args);
            Debug.Write(logType, text, Environment.StackTrace);
        }

        public void LogException(Exception exception, Object context)
        {
            Debug.Write(LogType.Exception, exception == null ? "null" : exception.GetType().Name + ": " + exception.Message, exception == null ? "" : exception.ToString());
        }
    }

    public static class Debug
    {
        private static readonly object consoleLock = new object();

        public static ILogger unityLogger { get; } = new Logger(new ConsoleLogHandler());

        [Obsolete("Debug.logger is obsolete. Please use Debug.unityLogger instead")]
        public static ILogger logger { get { return unityLogger; } }

        /// <summary>
        /// Always false in this stub, whereas Unity returns true in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static bool developerConsoleVisible { get; set; }

        internal static string Text(object message)
        {
            if (message == null) return "Null";
            return message.ToString();
        }

        internal static void Write(LogType type, string text, string stackTrace)
        {
            lock (consoleLock)
            {
                string prefix = type == LogType.Log ? "" : "[" + type + "] ";
                TextWriter w = type == LogType.Log || type == LogType.Warning ? Console.Out : Console.Error;
                w.WriteLine(prefix + text);
                if (type == LogType.Exception) w.WriteLine(stackTrace);
            }
            Application.RaiseLog(text, stackTrace, type);
        }

        public static void Log(object message) { unityLogger.Log(LogType.Log, message); }
        /// <summary>
        /// The context argument is ignored here and in the other Debug overloads that take a plain
        /// message with a context, unlike Unity, which passes it on to the logger.
        /// </summary>
        public static void Log(object message, Object context) { unityLogger.Log(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { unityLogger.LogFormat(LogType.Log, null, format, args); }
        public static void LogFormat(Object context, string format, params object[] args) { unityLogger.LogFormat(LogType.Log, context, format, args); }
        public static void LogWarning(object message) { unityLogger.Log(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { unityLogger.Log(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { unityLogger.LogFormat(LogType.Warning, null, format, args); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { unityLogger.LogFormat(LogType.Warning, context, format, args); }
        public static void LogError(object message) { unityLogger.Log(LogType.Error, message); }
        public static void LogError(object message, Object context) { unityLogger.Log(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { unityLogger.LogFormat(LogType.Error, null, format, args); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { unityLogger.LogFormat(LogType.Error, context, format, args); }
        public static void LogException(Exception exception) { unityLogger.LogException(exception, null); }
        public static void LogException(Exception exception, Object context) { unityLogger.LogException(exception, context); }

        public static void Assert(bool condition) { if (!condition) unityLogger.Log(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) unityLogger.Log(LogType.Assert, message); }
        public static void Assert(bool condition, string message) { if (!condition) unityLogger.Log(LogType.Assert, message); }
        public static void Assert(bool condition, object message, Object context) { if (!condition) unityLogger.Log(LogType.Assert, message); }

        /// <summary>
        /// DrawLine, DrawRay and Break have empty bodies in this stub. In Unity, DrawLine and
        /// DrawRay draw lines in the Scene view, and Break pauses the Editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
        public static void Break() { }
    }

    public class UnityException : Exception
    {
        public UnityException() : base("A Unity Runtime error occurred!") { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        XBOX360 = 10,
        PS3 = 9,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20,
        PS4 = 25,
        XboxOne = 27,
        tvOS = 31,
        Switch = 32
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        private static string persistentPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        public static event Action quitting;

        public static event Func<bool> wantsToQuit;

        // The platform the build config names.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>
        /// isEditor and isPlaying return fixed values here, whereas Unity reports whether the code
        /// runs in the Editor and whether play mode is on.
        /// </summary>
        public static bool isEditor { get { return false; } }

        public static bool isPlaying { get { return true; } }

        public static bool isFocused { get { return true; } }

        public static int targetFrameRate { get; set; } = -1;

        public static string version { get; set; } = "1.0";

        public static string productName { get; set; } = "Game";

        public static string identifier { get; set; } = "com.company.game";

        [Obsolete("bundleIdentifier is deprecated. Use identifier")]
        public static string bundleIdentifier { get { return identifier; } }

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        // Set by the host to a folder under the temp dir.
        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                return persistentPath;
            }
            set
            {
                persistentPath = value;
                if (value != null) Directory.CreateDirectory(value);
                PlayerPrefs.Reload();
            }
        }

        public static string dataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin", "data");

        public static string streamingAssetsPath { get; set; } = "jar:file:///data/app/base.apk!/assets";

        public static void Quit() { EngineLoop.RequestQuit(); }

        /// <summary>
        /// exitCode is ignored in this stub, unlike Unity, which uses it as the process exit code
        /// on platforms that support one.
        /// </summary>
        public static void Quit(int exitCode) { EngineLoop.RequestQuit(); }

        // Opened URLs are recorded, not shown.
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL " + url);
        }

        /// <summary>
        /// Empty in this stub, so calling it changes nothing. Unity uses this setting to choose how
        /// much stack trace each log type carries.
        /// </summary>
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            return false;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            // Both events run synchronously on the thread that logged. Unity raises
            // logMessageReceived only on the main thread, while the threaded event may fire on any
            // thread.
            LogCallback a = logMessageReceived, b = logMessageReceivedThreaded;
            if (a == null && b == null) return;
            try
            {
                if (a != null) a(condition, stackTrace, type);
                if (b != null) b(condition, stackTrace, type);
            }
            catch (Exception)
            {
                // A failing log handler must not recurse into the log.
            }
        }

        internal static bool RaiseWantsToQuit()
        {
            Func<bool> w = wantsToQuit;
            if (w == null) return true;
            foreach (Func<bool> f in w.GetInvocationList())
                if (!f()) return false;
            return true;
        }

        internal static void RaiseQuitting()
        {
            Action q = quitting;
            if (q != null) q();
        }

    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        private static int widthValue = 1920;
        private static int heightValue = 1080;

        public static int width { get { return widthValue; } }
        public static int height { get { return heightValue; } }
        public static float dpi { get; set; } = 320f;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Rect safeArea { get { return new Rect(0f, 0f, widthValue, heightValue); } }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = widthValue, height = heightValue, refreshRate = 60 }; }
        }

        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }

        /// <summary>
        /// preferredRefreshRate is ignored in this stub, unlike Unity, which tries to apply it;
        /// currentResolution here always reports 60 Hz.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            widthValue = width;
            heightValue = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {

        /// <summary>
        /// Settable in this stub, whereas Unity's property is read-only and comes from the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = "0123456789abcdef0123456789abcdef";
        public static string deviceName { get { return "Android Device"; } }
        public static string deviceModel { get { return "Stand-in Phone"; } }
        public static string operatingSystem { get { return "Android OS 8.0.0 / API-26"; } }
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        public static string graphicsDeviceVersion { get { return "OpenGL ES 3.0"; } }
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.OpenGLES3; } }
        public static bool supportsImageEffects { get { return true; } }

        /// <summary>
        /// Both Supports methods return true for any format in this stub, whereas Unity answers
        /// according to what the graphics device supports.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }

        public static bool SupportsTextureFormat(TextureFormat format) { return true; }
    }
}

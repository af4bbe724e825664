// Stand-in for UnityEngine.Application, Screen, SystemInfo and Cursor: the app's paths (under the user's local
// application data), the platform it runs on, the screen the host sets, and the machine's facts.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
        WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, VisionOS = 47
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, German = 15, French = 14, Spanish = 34, Danish = 6, Dutch = 8, Unknown = 43 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static string companyName { get; set; } = "DefaultCompany";
        public static string productName { get; set; } = Assembly.GetEntryAssembly()?.GetName().Name ?? "Unity";
        public static string identifier => $"com.{companyName}.{productName}";
        public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0";
        public static string unityVersion => "6000.0.0f1";
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath => Dir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), companyName, productName));
        public static string temporaryCachePath => Dir(Path.Combine(Path.GetTempPath(), companyName, productName));
        public static string consoleLogPath => Path.Combine(persistentDataPath, "Player.log");
        public static string absoluteURL { get; set; } = "";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isFocused { get; internal set; } = true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static NetworkReachability internetReachability =>
            System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
#pragma warning disable CS0067 // raised by a platform this stand-in has not
        public static event Action<bool> focusChanged;
        public static event Action<string> deepLinkActivated;
        public static event Action onBeforeRender;
        public static event Action lowMemory;
#pragma warning restore CS0067

        private static string Dir(string path) { Directory.CreateDirectory(path); return path; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static void RaiseQuitting() => quitting?.Invoke();
        internal static void RaiseBeforeRender() => onBeforeRender?.Invoke();

        /// <summary>For the host: a deep link the app was opened with (Unity raises it from the OS).</summary>
        public static void OpenDeepLink(string url) { absoluteURL = url; deepLinkActivated?.Invoke(url); }

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
            PlayerLoop.Quit();
        }

        public static void OpenURL(string url)
        {
            try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); }
            catch (Exception e) { Debug.LogWarning($"OpenURL {url}: {e.Message}"); }
        }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => $"{width} x {height}";
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
    }

    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        public static string deviceModel => RuntimeInformation.OSDescription;
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier { get; } = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int graphicsMemorySize => 0;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static string graphicsDeviceName => "None";
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        public static Texture2D texture { get; private set; }
        public static void SetCursor(Texture2D cursor, Vector2 hotspot, CursorMode mode) => texture = cursor;
    }
}

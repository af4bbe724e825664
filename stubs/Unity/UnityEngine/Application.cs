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

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static string companyName { get; set; } = "DefaultCompany";
        public static string productName { get; set; } = Assembly.GetEntryAssembly()?.GetName().Name ?? "Unity";
        public static string identifier => $"com.{companyName}.{productName}";
        public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "1.0";
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>
        /// Unity uses LocalLow on Windows for this path; the stub uses the local application data
        /// folder.
        /// </summary>
        public static string persistentDataPath => Dir(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), companyName, productName));
        public static string temporaryCachePath => Dir(Path.Combine(Path.GetTempPath(), companyName, productName));
        public static string absoluteURL { get; set; } = "";
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused { get; internal set; } = true;
        public static NetworkReachability internetReachability =>
            System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        public static event Action<bool> focusChanged;
        public static event Action<string> deepLinkActivated;
        public static event Action onBeforeRender;

        private static string Dir(string path) { Directory.CreateDirectory(path); return path; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void RaiseQuitting() => quitting?.Invoke();
        internal static void RaiseFocusChanged(bool focus) { isFocused = focus; focusChanged?.Invoke(focus); }
        internal static void RaiseBeforeRender() => onBeforeRender?.Invoke();

        /// <summary>For the host: a deep link the app was opened with (Unity raises it from the OS).</summary>
        public static void OpenDeepLink(string url) { absoluteURL = url; deepLinkActivated?.Invoke(url); }

        public static void Quit() => Quit(0);
        /// <summary>
        /// The exit code is ignored here; Unity's Quit(int) passes it to the process as its exit
        /// code.
        /// </summary>
        public static void Quit(int exitCode)
        {
            PlayerLoop.Quit();
        }

        public static void OpenURL(string url)
        {
            try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); }
            catch (Exception e) { Debug.LogWarning($"OpenURL {url}: {e.Message}"); }
        }
    }


    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get; set; } = 96f;
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        /// <summary>
        /// The fullscreen argument is ignored; Unity switches the window to or from fullscreen.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }

    public static class SystemInfo
    {
        public static string deviceModel => RuntimeInformation.OSDescription;
        public static string deviceName => Environment.MachineName;
        public static string deviceUniqueIdentifier { get; } = Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        /// <summary>
        /// Fixed at 0 here, where Unity reports the graphics card's memory in megabytes.
        /// </summary>
        public static int graphicsMemorySize => 0;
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

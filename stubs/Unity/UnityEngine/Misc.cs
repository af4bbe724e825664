// Stand-in for the smaller corners of UnityEngine the scripts touch: Resources and assets (TextAsset,
// ScriptableObject), the clipboard (GUIUtility), lighting, quality and screenshot settings, Awaitable, and the
// render pipeline's camera event. Nothing is loaded from a build: Resources answers from the objects that exist.
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum TextAlignment { Left, Center, Right }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);
        public byte[] bytes => (byte[])m_Bytes.Clone();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.RegisterAsset();
            return so;
        }
    }

    public static class Resources
    {
        // A build's Resources folder is not there: only objects that exist are found, by name.
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance) => FindObjectsOfTypeAll(systemTypeInstance).FirstOrDefault(o => o.name == Path.GetFileName(path));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object[] FindObjectsOfTypeAll(Type type) => Object.AllObjects(true).Where(o => type.IsInstanceOfType(o)).ToArray();
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.AllObjects(true).OfType<T>().ToArray();
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public sealed class LightProbes : Object
    {
        public Rendering.SphericalHarmonicsL2[] bakedProbes { get; set; } = Array.Empty<Rendering.SphericalHarmonicsL2>();
        public int count => bakedProbes.Length;
        public static void Tetrahedralize() { }
    }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes { get; set; }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }

    public static class ScreenCapture
    {
        // What the screen shows: the main camera's background, at the screen's size.
        public static void CaptureScreenshot(string filename)
        {
            var tex = new Texture2D(Screen.width, Screen.height);
            var fill = Camera.main != null ? Camera.main.backgroundColor : Color.black;
            tex.SetPixels(Enumerable.Repeat(fill, Screen.width * Screen.height).ToArray());
            File.WriteAllBytes(Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename), tex.EncodeToPNG());
        }
    }

    // Unity 6's awaitable: resumes on a later frame of the player loop.
    public class Awaitable
    {
        private readonly AsyncOperation m_Operation = new AsyncOperation();
        public static Awaitable NextFrameAsync()
        {
            var a = new Awaitable();
            PlayerLoop.OnNextFrame(a.m_Operation.Complete);
            return a;
        }
        public AsyncOperation.Awaiter GetAwaiter() => m_Operation.GetAwaiter();
    }
}

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext { }

    public static class RenderPipelineManager
    {
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;
        internal static void BeginCamera(Camera camera) => beginCameraRendering?.Invoke(default, camera);
    }
}

// Namespaces the scripts import without using a type from them; each holds the one type named here.
namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
}

namespace UnityEngine.XR
{
    public enum XRNode { LeftEye, RightEye, CenterEye, Head, LeftHand, RightHand, GameController, TrackingReference, HardwareTracker }
}

namespace UnityEngine.XR.ARSubsystems
{
    [Flags] public enum PlaneDetectionMode { None = 0, Horizontal = 1, Vertical = 2 }
}

namespace UnityEngine.WSA
{
    public enum WindowActivationState { CodeActivated, Deactivated, PointerActivated }
}

namespace Unity.Profiling
{
    // A named marker around code the profiler times; there is no profiler, so it only keeps its name.
    public readonly struct ProfilerMarker
    {
        public ProfilerMarker(string name) { Name = name; }
        public string Name { get; }
        public void Begin() { }
        public void End() { }
    }
}

namespace Unity.Profiling.LowLevel
{
    [Flags] public enum MarkerFlags : ushort { Default = 0, Script = 2, Warning = 16 }
}

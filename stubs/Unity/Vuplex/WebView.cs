// Stand-in for Vuplex 3D WebView (namespace Vuplex.WebView): the canvas web view prefab, its IWebView, options and event
// arguments. Nothing is rendered and no page is fetched: the web view keeps the URL it is sent to, how far it is scrolled and what is typed into it (the keys typed
// once the page is clicked), and raises its load
// events for it (load started, URL changed, load finished), so the scripts' handlers run as after a successful load.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Vuplex.WebView
{
    public enum WebPluginType
    {
        Android,
        iOS,
    }

    public struct WebViewOptions
    {
        public WebPluginType[] preferredPlugins;
    }

    public enum DragMode
    {
        DragToScroll,
        DragWithinPage,
        Disabled,
    }

    public enum ProgressChangeType
    {
        Started,
        Updated,
        Finished,
        Failed,
    }

    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(ProgressChangeType type, float progress)
        {
            Type = type;
            Progress = progress;
        }

        public ProgressChangeType Type { get; }
        public float Progress { get; }

        public override string ToString() => $"{Type} ({Progress:0.##})";
    }

    public class UrlChangedEventArgs : EventArgs
    {
        public UrlChangedEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }

    public class LoadFailedEventArgs : EventArgs
    {
        public LoadFailedEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }

        public override string ToString() => "Load failed: " + Url;
    }

    public interface IWebView
    {
        string Url { get; }
        event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;
        event EventHandler<UrlChangedEventArgs> UrlChanged;
        event EventHandler<LoadFailedEventArgs> LoadFailed;
        void LoadUrl(string url);
        void Reload();
        void Scroll(Vector2 scrollDelta);
        void SendKey(string key);
    }

    /// <summary>
    /// A web view without a browser engine: it goes to each URL at once and reports the load as done, keeps how far
    /// the page is scrolled, and keeps what is typed into it (Backspace takes the last character off).
    /// </summary>
    public class HeadlessWebView : IWebView
    {
        public string Url { get; private set; }

        /// <summary>How far the page is scrolled, in pixels from its top left.</summary>
        public Vector2 ScrollOffset { get; private set; }

        /// <summary>The text typed into the page since it was loaded.</summary>
        public string TypedText { get; private set; } = "";

        public event EventHandler<ProgressChangedEventArgs> LoadProgressChanged;
        public event EventHandler<UrlChangedEventArgs> UrlChanged;
        public event EventHandler<LoadFailedEventArgs> LoadFailed;

        public void LoadUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                LoadFailed?.Invoke(this, new LoadFailedEventArgs(url));
                return;
            }
            LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Started, 0f));
            if (Url != url)
            {
                Url = url;
                ScrollOffset = Vector2.zero;
                TypedText = "";
                UrlChanged?.Invoke(this, new UrlChangedEventArgs(url));
            }
            LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Finished, 1f));
        }

        public void Reload()
        {
            if (Url == null)
                return;
            LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Started, 0f));
            LoadProgressChanged?.Invoke(this, new ProgressChangedEventArgs(ProgressChangeType.Finished, 1f));
        }

        /// <summary>Scrolls the page, which cannot go above or left of its start.</summary>
        public void Scroll(Vector2 scrollDelta)
        {
            if (Url == null)
                return;
            ScrollOffset = Vector2.Max(Vector2.zero, ScrollOffset + scrollDelta);
        }

        /// <summary>Types a character (or a named key) into the page.</summary>
        public void SendKey(string key)
        {
            if (Url == null || string.IsNullOrEmpty(key))
                return;
            if (key == "Backspace")
                TypedText = TypedText.Length > 0 ? TypedText.Substring(0, TypedText.Length - 1) : "";
            else if (key.Length == 1)
                TypedText += key;
        }
    }

    /// <summary>
    /// Base of the web view prefabs: the web view, once initialized, and its input settings. As on the desktop, a click
    /// on the page gives it the focus, and the keys then typed go to the page.
    /// </summary>
    public abstract class BaseWebViewPrefab : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {
        private bool m_Focused;

        private readonly TaskCompletionSource<bool> m_Initialized = new TaskCompletionSource<bool>();

        public IWebView WebView { get; private set; }

        public float Resolution { get; set; } = 1300f;
        public DragMode DragMode { get; set; } = DragMode.DragToScroll;
        public float DragThreshold { get; set; } = 20f;
        public bool NativeOnScreenKeyboardEnabled { get; set; }
        public bool KeyboardEnabled { get; set; } = true;
        public bool ClickingEnabled { get; set; } = true;

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            m_Focused = ClickingEnabled || m_Focused;
        }

        protected virtual void Update()
        {
            if (!KeyboardEnabled || !m_Focused || WebView == null)
                return;
            foreach (char typed in Input.inputString)
            {
                WebView.SendKey(typed == '\b' ? "Backspace" : typed == '\n' || typed == '\r' ? "Enter" : typed.ToString());
            }
        }

        protected virtual void Start()
        {
            WebView = new HeadlessWebView();
            m_Initialized.TrySetResult(true);
        }

        public Task WaitUntilInitialized() => m_Initialized.Task;

        public void Destroy() => Destroy(gameObject);
    }

    public class CanvasWebViewPrefab : BaseWebViewPrefab
    {
        /// <summary>Creates a new prefab instance on its own object.</summary>
        public static CanvasWebViewPrefab Instantiate(WebViewOptions options)
        {
            var go = new GameObject("CanvasWebViewPrefab", typeof(RectTransform));
            return go.AddComponent<CanvasWebViewPrefab>();
        }
    }

    public static class Web
    {
        /// <summary>No cookies or storage are kept by the stand-in, so there is nothing to clear.</summary>
        public static void ClearAllData()
        {
        }
    }
}

namespace com.vuplex.webview
{
    // The prefab assets' namespace; the scripts import it but use none of its types.
    internal static class NamespacePlaceholder
    {
    }
}

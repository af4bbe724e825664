// Stand-in for the Xamarin.Mac bindings (AppKit, Foundation, WebKit, CoreGraphics, ObjCRuntime),
// which are not served on NuGet. Only the members the macOS login dialogs (002) call. There is no
// native window server or WebKit here: the window, sheet and web view objects hold the state the
// callers set, a loaded request becomes the view's Url and raises the navigation delegate's start
// and finish calls, and closing a window raises WillClose.
using System;

namespace ObjCRuntime
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool Conditional { get; set; }
    }
}

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegisterAttribute : Attribute
    {
    }

    public class NSObject : IDisposable
    {
        public IntPtr Handle { get; protected set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            Handle = IntPtr.Zero;
        }
    }

    public class NSUrl : NSObject
    {
        private readonly string _url;

        public NSUrl(string url) => _url = url;

        public override string ToString() => _url;
    }

    public class NSUrlRequest : NSObject
    {
        public NSUrlRequest(NSUrl url) => Url = url;

        public NSUrl Url { get; }
    }

    public class NSError : NSObject
    {
    }
}

namespace CoreGraphics
{
    public struct CGSize
    {
        public CGSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct CGRect
    {
        public static readonly CGRect Empty = default;

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}

namespace AppKit
{
    using CoreGraphics;
    using Foundation;

    [Flags]
    public enum NSWindowStyle : ulong
    {
        Borderless = 0,
        Titled = 1 << 0,
        Closable = 1 << 1,
        Miniaturizable = 1 << 2,
        Resizable = 1 << 3
    }

    public class NSView : NSObject
    {
        public CGRect Frame { get; set; }
    }

    public class NSWindow : NSObject
    {
        public event EventHandler WillClose;

        public string Title { get; set; }

        public bool IgnoresMouseEvents { get; set; }

        public NSWindowStyle StyleMask { get; set; }

        public NSView ContentView { get; set; }

        public CGSize ContentSize { get; private set; }

        public bool IsVisible { get; internal set; }

        public void SetContentSize(CGSize size) => ContentSize = size;

        public void Close()
        {
            if (!IsVisible)
            {
                return;
            }

            WillClose?.Invoke(this, EventArgs.Empty);
            IsVisible = false;
        }
    }

    public class NSApplication : NSObject
    {
        public static NSApplication SharedApplication { get; } = new NSApplication();

        public NSWindow MainWindow { get; set; }

        /// <summary>The sheet shows attached to the given window until EndSheet.</summary>
        public void BeginSheet(NSWindow sheet, NSWindow docWindow) => sheet.IsVisible = true;

        public void EndSheet(NSWindow sheet) => sheet.Close();
    }
}

namespace WebKit
{
    using CoreGraphics;
    using Foundation;

    public class WKWebViewConfiguration : NSObject
    {
    }

    public class WKNavigation : NSObject
    {
    }

    public class WKNavigationDelegate : NSObject
    {
        public virtual void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation)
        {
        }

        public virtual void DidReceiveServerRedirectForProvisionalNavigation(WKWebView webView, WKNavigation navigation)
        {
        }

        public virtual void DidCommitNavigation(WKWebView webView, WKNavigation navigation)
        {
        }

        public virtual void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
        {
        }

        public virtual void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
        {
        }
    }

    public class WKWebView : AppKit.NSView
    {
        public WKWebView(CGRect frame, WKWebViewConfiguration configuration)
        {
            Frame = frame;
            Configuration = configuration;
        }

        public WKWebViewConfiguration Configuration { get; }

        public NSObject WeakNavigationDelegate { get; set; }

        public NSUrl Url { get; private set; }

        /// <summary>
        /// The request's address becomes the view's Url; the delegate hears the navigation start,
        /// commit and finish in that order.
        /// </summary>
        public WKNavigation LoadRequest(NSUrlRequest request)
        {
            var navigation = new WKNavigation();
            var navigationDelegate = WeakNavigationDelegate as WKNavigationDelegate;
            Url = request.Url;
            navigationDelegate?.DidStartProvisionalNavigation(this, navigation);
            navigationDelegate?.DidCommitNavigation(this, navigation);
            navigationDelegate?.DidFinishNavigation(this, navigation);
            return navigation;
        }
    }
}

/*
 * Embeds a WKWebView in Avalonia as a native control and reports its navigation as Uri events.
 * Navigation starts and redirects raise NavigatingTo at once. Those two events and finished loads
 * are merged and throttled into one NavigatedTo call, posted on the Avalonia UI thread.
 * NSViewHandle hands the web view to Avalonia and detaches it when Avalonia destroys the native
 * control.
 */
using System;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Platform;
using Avalonia.Threading;
using Pelberia.Security.IdentityServer.Mac.Simple;
using WebKit;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Pelberia.Security.IdentityServer.Mac
{
    class WebViewControlHost : NativeControlHost
    {
        private WKWebView _webBrowser;
        private WKWebViewNavigationEvents _webEvents;

        public event Action<Uri> NavigatedTo;
        public event Action<Uri> NavigatingTo;

        public WebViewControlHost()
        {
            _webBrowser = new WKWebView(CGRect.Empty, new WKWebViewConfiguration());
            _webEvents = new WKWebViewNavigationEvents();
            // The delegate reference is weak, so the _webEvents field keeps the delegate alive.
            _webBrowser.WeakNavigationDelegate = _webEvents;
            // The URL is read when each event fires. Throttle then emits only the last URL after
            // 500 ms without events. For example, a start at 0 ms, a redirect at 200 ms and a
            // finish at 400 ms give one NavigatedTo at about 900 ms, with the URL read at the
            // finish. Throttle emits on a timer thread, so the call is posted to the UI thread.
            var nav = Observable
                      .Merge(
                          Observable.FromEventPattern(h => _webEvents.DidFinishNavigationEvent += h,
                              h => _webEvents.DidFinishNavigationEvent -= h),
                          Observable.FromEventPattern(
                              h => _webEvents.DidReceiveServerRedirectForProvisionalNavigationEvent += h,
                              h => _webEvents.DidReceiveServerRedirectForProvisionalNavigationEvent -= h),
                          Observable.FromEventPattern(h => _webEvents.DidStartProvisionalNavigationEvent += h,
                              h => _webEvents.DidStartProvisionalNavigationEvent -= h)
                      ).Select(_ => new Uri(_webBrowser.Url.ToString()))
                      .Throttle(TimeSpan.FromMilliseconds(500))
                      .Subscribe(uri => Dispatcher.UIThread.Post(() => NavigatedTo?.Invoke(uri)));
            // Starts and redirects are reported as they happen, before the throttled NavigatedTo.
            _webEvents.DidStartProvisionalNavigationEvent += (s, e) => NavigatingTo?.Invoke(new Uri(_webBrowser.Url.ToString()));
            _webEvents.DidReceiveServerRedirectForProvisionalNavigationEvent += (s, e) => NavigatingTo?.Invoke(new Uri(_webBrowser.Url.ToString()));
        }

        public void Navigate(string url)
        {
            _webBrowser.LoadRequest(new Foundation.NSUrlRequest(new Foundation.NSUrl(url)));
        }

        /// <summary>
        /// An empty or null path becomes "/", and the cookie domain is the host of url. No
        /// completion handler is given, so the call does not wait for the store.
        /// </summary>
        public void SetCookie(string url, string path, string key, string data)
        {
            _webBrowser.Configuration.WebsiteDataStore.HttpCookieStore.SetCookie(
                new NSHttpCookie(key, data, string.IsNullOrEmpty(path) ? "/" : path, new Uri(url).Host), null);
        }

        /// <summary>
        /// Ignores the parent handle and wraps the single web view created in the constructor.
        /// </summary>
        protected override IPlatformHandle CreateNativeControlCore(IPlatformHandle parent)
        {
            return new NSViewHandle(_webBrowser);
        }
    }

    /// <summary>
    /// Passes an NSView to Avalonia and detaches it when Avalonia destroys the native control.
    /// </summary>
    class NSViewHandle : INativeControlHostDestroyableControlHandle
    {
        private NSView _view;

        public NSViewHandle(NSView view)
        {
            _view = view;
        }

        /// <summary>
        /// Returns zero once Destroy has cleared the view.
        /// </summary>
        public IntPtr Handle => _view?.Handle ?? IntPtr.Zero;

        public string HandleDescriptor => "NSView";

        /// <summary>
        /// Detaches the view from its superview and drops the reference, so Handle then reports
        /// zero.
        /// </summary>
        public void Destroy()
        {
            _view.RemoveFromSuperview();
            _view = null;
        }
    }
}

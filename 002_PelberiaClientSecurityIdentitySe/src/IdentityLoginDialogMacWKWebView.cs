/*
 * Hosts a WKWebView as the sheet window's content and turns its navigation delegate callbacks into
 * NavigatedTo and NavigatingTo calls. Each call carries the web view's current URL. Navigate loads
 * a request for the given URL.
 */
using System;
using Pelberia.Client.Security;
using AppKit;
using CoreGraphics;
using Pelberia.Security.IdentityServer.Mac.Simple;
using WebKit;

namespace Pelberia.Security.IdentityServer.Mac;

public class IdentityLoginDialogMacWKWebView : IdentityLoginDialogMacBase, ILoginDialog
{
    private WKWebView _webBrowser;
    private WKWebViewNavigationEvents _webEvents;

    public IdentityLoginDialogMacWKWebView()
    {
        // Starts with an empty frame; as the window's content view, it takes the window's size.
        _webBrowser = new WKWebView(CGRect.Empty, new WKWebViewConfiguration());
        _nsWnd.ContentView = _webBrowser;
        _webEvents = new WKWebViewNavigationEvents();
        // Because the delegate reference is weak, the _webEvents field is what keeps the delegate
        // alive.
        _webBrowser.WeakNavigationDelegate = _webEvents;
        // NavigatedTo and NavigatingTo are invoked without null checks, so both must be assigned
        // before the first navigation. The URL is read from the web view, not from the callback
        // arguments.
        _webEvents.DidFinishNavigationEvent += (s, e)
                                               =>
                                               {
                                                   this.NavigatedTo.Invoke(new Uri(_webBrowser.Url.ToString()));
                                               };
        // Both a server redirect and the start of a provisional navigation report NavigatingTo.
        // The URL is the one the web view shows at that moment.
        _webEvents.DidReceiveServerRedirectForProvisionalNavigationEvent += (s, e)
                                                                            =>
                                                                            {
                                                                                this.NavigatingTo.Invoke(
                                                                                    new Uri(_webBrowser.Url.ToString()));
                                                                            };
        _webEvents.DidStartProvisionalNavigationEvent += (s, e)
                                                         =>
                                                         {
                                                             this.NavigatingTo.Invoke(
                                                                 new Uri(_webBrowser.Url.ToString()));
                                                         };
    }

    public override void Navigate(string url)
    {
        _webBrowser.LoadRequest(new Foundation.NSUrlRequest(new Foundation.NSUrl(url)));
    }

    void ILoginDialog.Close()
    {
        Close();
    }
}

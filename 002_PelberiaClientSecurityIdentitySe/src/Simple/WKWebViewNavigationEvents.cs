/*
 * Turns the WKWebView navigation delegate callbacks into .NET events. The [Register] attribute
 * exposes the class to the Objective-C runtime so that it can act as the delegate.
 * Preserve(Conditional = true) keeps each override from being removed by the linker while the type
 * itself is kept. Each callback raises its matching event with the web view as the sender and
 * empty arguments. The WKNavigation object, and the NSError from DidFailNavigation, are not passed
 * on, so subscribers must read any state they need from the web view.
 */
using System;

using Foundation;
using ObjCRuntime;
using WebKit;
using AppKit;
using CoreGraphics;

namespace Pelberia.Security.IdentityServer.Mac.Simple
{
    [Register]
    public sealed class WKWebViewNavigationEvents : WKNavigationDelegate
    {
        public event EventHandler DidFinishNavigationEvent;
        public event EventHandler DidCommitNavigationEvent;
        public event EventHandler DidFailNavigationEvent;
        public event EventHandler DidStartProvisionalNavigationEvent;
        public event EventHandler DidReceiveServerRedirectForProvisionalNavigationEvent;


        [Preserve(Conditional = true)]
        public override void DidFinishNavigation(WKWebView webView, WKNavigation navigation)
        {
            DidFinishNavigationEvent?.Invoke(webView, EventArgs.Empty);
        }

        [Preserve(Conditional = true)]
        public override void DidCommitNavigation(WKWebView webView, WKNavigation navigation)
        {
            DidCommitNavigationEvent?.Invoke(webView, EventArgs.Empty);
        }

        [Preserve(Conditional = true)]
        public override void DidFailNavigation(WKWebView webView, WKNavigation navigation, NSError error)
        {
            DidFailNavigationEvent?.Invoke(webView, EventArgs.Empty);
        }
        
        [Preserve(Conditional = true)]
        public override void DidStartProvisionalNavigation(WKWebView webView, WKNavigation navigation)
        {
            DidStartProvisionalNavigationEvent?.Invoke(webView, EventArgs.Empty);
        }
        
        [Preserve(Conditional = true)]
        public override void DidReceiveServerRedirectForProvisionalNavigation(WKWebView webView, WKNavigation navigation)
        {
            DidReceiveServerRedirectForProvisionalNavigationEvent?.Invoke(webView, EventArgs.Empty);
        }
    }
}

using BelvoTo.Common.Multiplayer;
using BelvoTo.ContentSystem;
using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// Starts browsing in a web browser viewer of the space: the viewer takes the role asked for
    /// (the user browses, the others watch) and opens the address, when one is given.
    /// </summary>
    public class InternetBrowserManager : MonoBehaviour
    {
        [SerializeField] private string _homeAddress = "https://www.google.com";

        /// <summary>The viewer the user browses in now, or null.</summary>
        public WebBrowserViewer ActiveBrowser { get; private set; }

        public void RequestActiveBrowser(string viewerId, WebBrowserViewer.WebBrowserRole role, string url = null)
        {
            var viewer = ContentSpaceManager.SafeInstance?.GetViewer(viewerId);
            var browser = viewer != null ? viewer.GetComponentInChildren<WebBrowserViewer>(true) : null;
            if (browser == null)
            {
                Debug.LogWarning("[InternetBrowserManager] No web browser viewer " + viewerId);
                return;
            }
            if (ActiveBrowser != null && ActiveBrowser != browser && ActiveBrowser.GetBrowserRole() == WebBrowserViewer.WebBrowserRole.Host)
            {
                ActiveBrowser.ChangeWebBrowserState(WebBrowserViewer.WebBrowserRole.Visitor);
            }
            ActiveBrowser = browser;
            browser.ChangeWebBrowserState(role);
            var address = string.IsNullOrWhiteSpace(url) ? _homeAddress : url.Trim();
            var webView = browser.GetWebView()?.WebView;
            if (webView != null && !WebBrowserViewer.WebAddressCompare(webView.Url, address))
            {
                webView.LoadUrl(address);
            }
        }
    }
}

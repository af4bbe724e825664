using BelvoTo.Common.Multiplayer;
using BelvoTo.ContentSystem;
using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>The web browsers of the open space: a browser viewer made the active one in a role, opening an address when one is given.</summary>
    public class InternetBrowserManager : MonoBehaviour
    {
        public WebBrowserViewer ActiveBrowser { get; private set; }

        public void RequestActiveBrowser(string viewerId, WebBrowserViewer.WebBrowserRole role, string url = null)
        {
            var viewer = ContentSpaceManager.SafeInstance?.GetViewer(viewerId);
            var browser = viewer != null ? viewer.GetComponentInChildren<WebBrowserViewer>(true) : null;
            if (browser == null)
            {
                Debug.LogWarning("[InternetBrowserManager] No web browser in viewer " + viewerId);
                return;
            }
            if (ActiveBrowser != null && ActiveBrowser != browser)
                ActiveBrowser.ChangeWebBrowserState(WebBrowserViewer.WebBrowserRole.Visitor);
            ActiveBrowser = browser;
            browser.ChangeWebBrowserState(role);
            if (!string.IsNullOrEmpty(url))
                browser.GetWebView()?.WebView?.LoadUrl(url);
        }
    }
}

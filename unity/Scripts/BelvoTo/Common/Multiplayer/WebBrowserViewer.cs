using System;
using System.Threading.Tasks;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.InternalBackend;
using Photon.Pun;
using UnityEngine;
using Vuplex.WebView;

namespace BelvoTo.Common.Multiplayer
{
    /// <summary>
    /// A shared web browser in the space. One user browses (the host) while the others watch what
    /// the host's page shows; the role says which of these the local user is.
    /// </summary>
    public class WebBrowserViewer : ContentViewerBase
    {
        public enum WebBrowserRole
        {
            /// <summary>Not yet browsing: the viewer shows the page without taking input.</summary>
            Visitor,
            /// <summary>The local user browses and the others watch.</summary>
            Host,
            /// <summary>Another user is the host; the local user watches their page.</summary>
            HostIsWebviewer,
            /// <summary>The local user browses a page only they see.</summary>
            Browser,
            /// <summary>Asked for by the wrist menu: a browser the user interacts with at once.</summary>
            INTERACTIVE,
            /// <summary>Asked for by an info panel's link: a browser that opens an address.</summary>
            Navigator,
        }

        [SerializeField] private GameObject _browserPrefab;

        private WebBrowserRole _role = WebBrowserRole.Visitor;
        private CanvasWebViewPrefab _webView;
        private PhotonView _photonView;

        /// <summary>The old and the new role.</summary>
        public event Action<WebBrowserRole, WebBrowserRole> WebBrowserRoleChanged;

        public WebBrowserRole GetBrowserRole() => _role;

        /// <summary>The web view the page is shown in; null until the browser is there.</summary>
        public CanvasWebViewPrefab GetWebView()
        {
            if (_webView == null)
            {
                _webView = GetComponentInChildren<CanvasWebViewPrefab>(true);
            }
            return _webView;
        }

        public override Task<(bool, SynergyHttpError)> LoadContentAsync()
        {
            if (GetWebView() == null && _browserPrefab != null)
            {
                Instantiate(_browserPrefab, transform, false);
            }
            _photonView = GetComponentInParent<PhotonView>();
            return Task.FromResult<(bool, SynergyHttpError)>((true, null));
        }

        /// <summary>
        /// Takes a role. Becoming the host makes the others' browsers watch this one (over the
        /// network, when in a session).
        /// </summary>
        public void ChangeWebBrowserState(WebBrowserRole role)
        {
            SetRole(role);
            if (_photonView != null && PhotonNetwork.InRoom)
            {
                var othersRole = role == WebBrowserRole.Host || role == WebBrowserRole.INTERACTIVE || role == WebBrowserRole.Navigator
                    ? WebBrowserRole.HostIsWebviewer
                    : WebBrowserRole.Visitor;
                _photonView.RPC(nameof(RpcSetBrowserRole), RpcTarget.Others, (int)othersRole);
            }
        }

        [PunRPC]
        private void RpcSetBrowserRole(int role)
        {
            SetRole((WebBrowserRole)role);
        }

        private void SetRole(WebBrowserRole role)
        {
            if (role == _role)
            {
                return;
            }
            var old = _role;
            _role = role;
            WebBrowserRoleChanged?.Invoke(old, role);
        }

        /// <summary>
        /// Whether two addresses name the same page: the scheme, a "www." and a closing slash or
        /// fragment make no difference, nor does the case of the host.
        /// </summary>
        public static bool WebAddressCompare(string first, string second)
        {
            if (string.IsNullOrWhiteSpace(first) || string.IsNullOrWhiteSpace(second))
            {
                return string.IsNullOrWhiteSpace(first) && string.IsNullOrWhiteSpace(second);
            }
            return Normalize(first) == Normalize(second);
        }

        private static string Normalize(string address)
        {
            address = address.Trim();
            int fragment = address.IndexOf('#');
            if (fragment >= 0)
            {
                address = address.Substring(0, fragment);
            }
            int scheme = address.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                address = address.Substring(scheme + 3);
            }
            int pathStart = address.IndexOf('/');
            string host = pathStart >= 0 ? address.Substring(0, pathStart) : address;
            string path = pathStart >= 0 ? address.Substring(pathStart) : "";
            host = host.ToLowerInvariant();
            if (host.StartsWith("www.", StringComparison.Ordinal))
            {
                host = host.Substring(4);
            }
            return host + path.TrimEnd('/');
        }
    }
}

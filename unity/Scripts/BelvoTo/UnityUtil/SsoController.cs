/*
 * Runs one authorisation-code sign-in with PKCE at a time. ShowBrowser drops any earlier page,
 * makes a fresh verifier, challenge and state, builds the authorise address, and loads it once the
 * web view is ready. The web view's UrlChanged events go to OnUrlChanged, which waits for the
 * redirect address followed by '?' and then checks the code and the state. Every outcome, the
 * close button included, goes through Finish, which uses _pending as a guard so OnResult fires at
 * most once per sign-in and only after the page is closed.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Vuplex.WebView;

namespace BelvoTo.UnityUtil
{
    /// <summary>
    /// The single sign-on page: opens the provider's sign-in page (with the user's name as a hint
    /// and a PKCE challenge) in a web view, and reports the code the provider sends the browser back
    /// with, an error, or that the user closed the page.
    /// </summary>
    public class SsoController : MonoSingleton<SsoController>
    {
        public enum SsoProviderType
        {
            Entra,
        }

        public enum SsoLoginResultType
        {
            Success,
            Cancelled,
            Error,
        }

        /// <summary>What a sign-in gave: the code and the PKCE pair (challenge, verifier) it was asked with.</summary>
        public class SsoLoginRecord
        {
            public SsoProviderType Provider;
            public string Code;
            /// <summary>
            /// Item1 is the challenge sent to the provider; Item2 is the verifier that exchanging
            /// the code needs.
            /// </summary>
            public (string, string) OathChallenge;
        }

        /// <summary>The app's client id at the Entra ID sign-in.</summary>
        private const string EntraIdClientId = "00000000-0000-0000-0000-000000000000";

        [SerializeField] private RectTransform _browserParent;
        [SerializeField] private Button _closeButton;

        /// <summary>
        /// Null while no page is open; only ShowBrowser and CloseBrowser write it.
        /// </summary>
        private CanvasWebViewPrefab _webView;
        /// <summary>
        /// Set while a sign-in awaits its result; Finish checks it and clears it.
        /// </summary>
        private SsoLoginRecord _pending;
        private string _state;
        private string _redirectUri;

        public event Action<(SsoLoginResultType Event, SsoLoginRecord Record)> OnResult;

        /// <summary>The sign-in page as the web view shows it now, null while none is open.</summary>
        public IWebView WebView => _webView != null ? _webView.WebView : null;

        private void Awake()
        {
            if (_closeButton != null)
            {
                // A press with no sign-in pending does nothing, because Finish returns early.
                _closeButton.onClick.AddListener(() => Finish(SsoLoginResultType.Cancelled, null));
            }
        }

        public async void ShowBrowser(SsoProviderType provider, string username)
        {
            // Drops any previous page along with its UrlChanged handler.
            CloseBrowser();
            // 32 random bytes give a 43-character verifier in base64url without padding; the
            // challenge is the base64url SHA-256 of the verifier's ASCII bytes, as the S256 method
            // defines.
            var verifier = Base64Url(RandomNumberGenerator.GetBytes(32));
            var challenge = Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
            _pending = new SsoLoginRecord { Provider = provider, OathChallenge = (challenge, verifier) };
            // A new random state for each sign-in; OnUrlChanged compares it with the state the
            // redirect brings back.
            _state = Base64Url(RandomNumberGenerator.GetBytes(16));
            _redirectUri = BackendEnvironmentSetup.GetEntraIdTokenUrl();
            // The challenge and state need no escaping, since base64url uses only letters, digits,
            // '-' and '_'; the other values are escaped.
            var url = BackendEnvironmentSetup.GetEntraIdAuthorizeUrl() +
                      "?client_id=" + Uri.EscapeDataString(EntraIdClientId) +
                      "&response_type=code" +
                      "&redirect_uri=" + Uri.EscapeDataString(_redirectUri) +
                      "&code_challenge=" + challenge +
                      "&code_challenge_method=S256" +
                      "&state=" + _state +
                      "&login_hint=" + Uri.EscapeDataString(username ?? "");

            _webView = CanvasWebViewPrefab.Instantiate(new WebViewOptions());
            if (_browserParent != null)
            {
                _webView.transform.SetParent(_browserParent, false);
            }
            if (_closeButton != null)
            {
                _closeButton.gameObject.SetActive(true);
            }
            // After the await, comparing against this local shows whether a later ShowBrowser or a
            // Finish replaced or closed the page in the meantime; if so, it is left alone.
            var webView = _webView;
            await webView.WaitUntilInitialized();
            if (webView != _webView)
            {
                return;
            }
            webView.WebView.UrlChanged += OnUrlChanged;
            webView.WebView.LoadUrl(url);
        }

        /// <summary>The provider sends the browser to the redirect address with the code (or an error) and the state.</summary>
        private void OnUrlChanged(object sender, UrlChangedEventArgs args)
        {
            // Other address changes, such as the provider's own pages, are ignored, and so are
            // events after Finish has cleared _pending.
            if (_pending == null || _redirectUri == null || !args.Url.StartsWith(_redirectUri + "?", StringComparison.Ordinal))
            {
                return;
            }
            // Splits on '&' and each part on its first '=' only, so values may contain '='; e.g.
            // "code=a%2Bb&state=x" gives code "a+b" and state "x".
            var query = args.Url.Substring(_redirectUri.Length + 1).Split('&')
                .Select(part => part.Split(new[] { '=' }, 2))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : "");
            query.TryGetValue("code", out var code);
            query.TryGetValue("state", out var state);
            // A missing code, or a state other than the one sent, counts as an error; the
            // provider's error parameter, if present, is only logged.
            if (string.IsNullOrEmpty(code) || state != _state)
            {
                Debug.LogWarning("[SsoController] The sign-in failed: " + (query.TryGetValue("error", out var error) ? error : "no code"));
                Finish(SsoLoginResultType.Error, null);
                return;
            }
            _pending.Code = code;
            Finish(SsoLoginResultType.Success, _pending);
        }

        private void Finish(SsoLoginResultType result, SsoLoginRecord record)
        {
            if (_pending == null)
            {
                return;
            }
            // Cleared before the page closes and listeners run, so any second Finish, e.g. from
            // the close button, returns early.
            _pending = null;
            CloseBrowser();
            OnResult?.Invoke((result, record));
        }

        private void CloseBrowser()
        {
            if (_webView != null)
            {
                if (_webView.WebView != null)
                {
                    _webView.WebView.UrlChanged -= OnUrlChanged;
                }
                _webView.Destroy();
                _webView = null;
            }
            if (_closeButton != null)
            {
                _closeButton.gameObject.SetActive(false);
            }
        }

        private static string Base64Url(byte[] bytes)
        {
            // Turns standard base64 into URL form: padding is trimmed, '+' becomes '-' and '/'
            // becomes '_'; 16 bytes give 24 characters, or 22 after the "==" is trimmed.
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}

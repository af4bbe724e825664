using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using BelvoTo.InternalBackend;
using BelvoTo.Utilities;
using Pelberia.Common.UserManagement;
using UnityEngine;

namespace BelvoTo.UnityUtil
{
    /// <summary>
    /// The single sign-on page: opened for a user, it asks the sign-in service for a code (with a
    /// PKCE challenge whose verifier it keeps) and reports how that went: the code with its
    /// verifier, the user's cancel, or an error. The service's answer is the redirect to the app's
    /// address, read here without showing the page (no browser is rendered).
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
            public (string, string) OathChallenge;
        }

        public event Action<(SsoLoginResultType Event, SsoLoginRecord Record)> OnResult;

        public async void ShowBrowser(SsoProviderType provider, string username)
        {
            var verifier = Base64Url(RandomNumberGenerator.GetBytes(32));
            var challenge = Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
            var state = Base64Url(RandomNumberGenerator.GetBytes(16));
            var url = BackendEnvironmentSetup.GetEntraIdAuthorizeUrl()
                      + "?response_type=code&client_id=" + Uri.EscapeDataString(EntraIdAuthenticationProvider.EntraIdClientId)
                      + "&redirect_uri=" + Uri.EscapeDataString(BackendEnvironmentSetup.GetEntraIdTokenUrl())
                      + "&code_challenge=" + challenge + "&code_challenge_method=S256"
                      + "&state=" + state + "&login_hint=" + Uri.EscapeDataString(username ?? "");
            try
            {
                using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    var response = await client.GetAsync(url);
                    var query = HttpUtility.ParseQueryString(response.Headers.Location?.Query ?? "");
                    if (query["state"] != state || string.IsNullOrEmpty(query["code"]))
                    {
                        Report(query["error"] == "access_denied" ? SsoLoginResultType.Cancelled : SsoLoginResultType.Error, null);
                        return;
                    }
                    Report(SsoLoginResultType.Success, new SsoLoginRecord { Provider = provider, Code = query["code"], OathChallenge = (challenge, verifier) });
                }
            }
            catch (HttpRequestException e)
            {
                Debug.LogWarning("[SsoController] The sign-in service could not be reached: " + e.Message);
                Report(SsoLoginResultType.Error, null);
            }
        }

        private void Report(SsoLoginResultType result, SsoLoginRecord record)
        {
            OnResult?.Invoke((result, record));
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}

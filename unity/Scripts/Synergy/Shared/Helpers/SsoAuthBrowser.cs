using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using UnityEngine;

namespace Synergy.Shared.Helpers
{
    /// <summary>
    /// The single sign-on service's side of the Entra ID sign-in: requests to the service's
    /// endpoints (those beside its authorize address, e.g. "token"), sent as forms.
    /// </summary>
    public class SsoAuthBrowser : MonoBehaviour
    {
        public class SsoResult
        {
            public bool Success;
            public int StatusCode;
            public string Result;
        }

        public async Task<SsoResult> PostAsync(string endpoint, Dictionary<string, string> body, CancellationToken cancellationToken)
        {
            var authorizeUrl = new Uri(BackendEnvironmentSetup.GetEntraIdAuthorizeUrl());
            using (var client = SXRHTTP.NewHttpClient())
            using (var content = new FormUrlEncodedContent(body))
            {
                var response = await client.PostAsync(new Uri(authorizeUrl, endpoint), content, cancellationToken);
                return new SsoResult
                {
                    Success = response.IsSuccessStatusCode,
                    StatusCode = (int)response.StatusCode,
                    Result = await USBackendTools.UnpackResponseString(response),
                };
            }
        }
    }
}

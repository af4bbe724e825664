/*
 * Calls the encode service's RTMP endpoint records, extending the generic read/write commands with
 * a lookup by key and asset id and a stage update. Both methods build their URI under UrlPath, the
 * encode base address plus "/rtmpendpoints", with the fields copied in the constructor. Each
 * throws ArgumentNullException before any request when an identifier is null or empty.
 */
using Pelberia.Api.Commands.Encode;
using Pelberia.Client.Web.Transport;
using Pelberia.Client.Web.Encode;
using LanvaLix;
using LanvaLix.Encode;
using LanvaLix.Operations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Encode
{
    public class RtmpEndpointCommands : ReadWriteCommands<RtmpEndpoint>, IRtmpEndpointCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public RtmpEndpointCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder ) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath
        {
            get { return settings.EncodeBaseAddress + "/rtmpendpoints"; }
        }

        public Task<RtmpEndpoint> GetByKeyAndAssetId(string key, string assetId)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (string.IsNullOrEmpty(assetId))
            {
                throw new ArgumentNullException(nameof(assetId));
            }
            // Both values are trimmed only after the checks, so " k1 " is sent as "k1", and a
            // whitespace-only key passes the check and reaches Create as an empty string.
            Uri url = uriBuilder.Create(UrlPath, key.Trim(), assetId.Trim());
            // Returns the endpoint itself rather than a Response wrapper, unlike UpdateStage.
            return webApiClient.Get<RtmpEndpoint>(url);
        }

        public Task<Response> UpdateStage(string rtmpEndpointId, RtmpStage stage)
        {
            if (string.IsNullOrEmpty(rtmpEndpointId))
            {
                throw new ArgumentNullException(nameof(rtmpEndpointId));
            }

            // The stage is sent as its numeric enum value in the query string, with the endpoint
            // id as its own path segment after "update-stage".
            var queryParams = new Dictionary<string, string>()
            {
                ["stage"] = ((int)stage).ToString()
            };
            Uri url = uriBuilder.Create(UrlPath, "update-stage", rtmpEndpointId);
            url = uriBuilder.AppendQueryParameters(url, queryParams.ToArray());
            return webApiClient.Put<string, Response>(url, string.Empty);
        }
    }
}

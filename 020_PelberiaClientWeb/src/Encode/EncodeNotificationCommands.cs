/*
 * Sends encode-to-delivery notifications through the encode service. The class has no base class,
 * so each method passes the encode base address from settings as the first argument to the URI
 * builder and lists the route segments itself. The output-location request is a GET whose path
 * carries the data center and asset id. The start and end signals POST a small parameter object
 * holding the asset id, data center and path. No method validates its arguments, so null values
 * reach the URI builder or the request body unchanged.
 */
using Pelberia.Api.Commands.Encode;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Encode;
using System;
using System.Threading.Tasks;

namespace Pelberia.Client.Web.Encode
{
    public class EncodeNotificationCommands : IEncodeNotificationCommands
    {
        private readonly IWebClientSettings _settings;
        private readonly IUriBuilder _uriBuilder;
        private readonly IWebApiClient _webApiClient;

        public EncodeNotificationCommands(
            IWebApiClient webApiClient,
            IWebClientSettings settings,
            IUriBuilder uriBuilder)
        {
            _webApiClient = webApiClient;
            _settings = settings;
            _uriBuilder = uriBuilder;
        }

        public Task<Response<AssetStorageLocation>> RequestOutputLocationFromDelivery(string assetId, string datacenter)
        {
            // Note the order: datacenter precedes assetId in the path, the reverse of the
            // parameter order.
            Uri url = _uriBuilder.Create(_settings.EncodeBaseAddress,
                "notifications",
                "storage",
                "request-output-location",
                datacenter,
                assetId);
            return _webApiClient.Get<Response<AssetStorageLocation>>(url);
        }

        public Task<Response> SignalEncodeEndToDelivery(
            string assetId,
            string datacenter,
            string path)
        {
            Uri url = _uriBuilder.Create(_settings.EncodeBaseAddress,
                "notifications",
                "signal",
                "encode-end",
                "to-delivery");
            // The three values travel in the POST body, not the URI, so this route is the same for
            // every call.
            var model = new EncodeEndParametersDelivery
            {
                AssetId = assetId,
                Datacenter = datacenter,
                Path = path
            };
            return _webApiClient.Post<EncodeEndParametersDelivery, Response>(url, model);
        }

        public Task<Response> SignalEncodeStartToDelivery(
            string assetId,
            string datacenter,
            string path)
        {
            Uri url = _uriBuilder.Create(_settings.EncodeBaseAddress,
                "notifications",
                "signal",
                "encode-start",
                "to-delivery");

            // Same route shape as the end signal but under "encode-start", with its own parameter
            // type for the body.
            var model = new EncodeStartParametersDelivery
            {
                AssetId = assetId,
                Datacenter = datacenter,
                Path = path
            };
            return _webApiClient.Post<EncodeStartParametersDelivery, Response>(url, model);
        }
    }
}

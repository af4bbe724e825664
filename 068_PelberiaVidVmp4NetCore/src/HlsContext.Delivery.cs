/*
 * Builds HLS contexts for a delivery service from a clip URL, reducing the URL to an asset address
 * and passing it, with shared HTTP clients and a token source, to the internal delivery context.
 * The host, share and location overload always throws NotSupportedException.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Pelberia.Vid.Vmp4Net.Core.Abstractions;

namespace Pelberia.Vid.Vmp4Net.Core
{
    public class HlsContextFactoryDelivery : IHlsContextFactory
    {
        private readonly HttpClient _deliveryHttpClient;
        private readonly Func<Task<string>> _getDeliveryToken;
        private readonly HttpClient _akamaiHttpClient;

        public HlsContextFactoryDelivery(HlsContextFactoryDeliveryOptions options)
        {
            // Without a supplied client, a default one is created that does not follow redirects.
            _deliveryHttpClient = options.DeliveryHttpClient ?? new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            // A missing token source becomes one that yields a null token.
            _getDeliveryToken = options.GetDeliveryToken ?? GetNullToken;
            _akamaiHttpClient = options.AkamaiHttpClient ?? new HttpClient();
        }

        public IHlsContext CreateContext(string host, string share, string location)
        {
            throw new NotSupportedException();
        }

        public IHlsContext CreateContext(string deliveryClipUrl)
        {
            var uriBuilder = new UriBuilder(deliveryClipUrl);
            // The first path segment that parses as a GUID becomes the asset id; for
            // "/x/<guid>/clip" that is the middle segment.
            var assetId = uriBuilder.Path.Split('/').FirstOrDefault(id => Guid.TryParse(id, out _));

            if (assetId == null)
            {
                throw new Exceptions.HlsContextException("AssetId could not be parsed from clip URL");
            }

            uriBuilder.Path = "assets/" + assetId;
            uriBuilder.Query = "";
            return new Internal.HlsContextDelivery(uriBuilder.ToString(), _deliveryHttpClient, _getDeliveryToken, _akamaiHttpClient);
        }

        private static Task<string> GetNullToken()
        {
            return Task.FromResult<string>(null);
        }
    }

    public class HlsContextFactoryDeliveryOptions
    {
        public HttpClient DeliveryHttpClient { get; set; }
        public Func<Task<string>> GetDeliveryToken { get; set; }
        public HttpClient AkamaiHttpClient { get; set; }
    }
}

/*
 * Sets the default HTTP client factories of two asset downloader types so every client they build
 * comes from a builder resolved from the container, with the access token refreshed and
 * authentication applied. The factories are lambdas, so the container is queried each time a
 * client is created, not when Setup runs.
 */
using Pelberia.Data.Web;
using Pelberia.Editor.Infrastructure.Composition;

namespace Pelberia.Editor.Services.Security
{
    public class AssetDownloadAuthenticationService : ServiceBase, IAssetDownloadAuthenticationService
    {
        readonly IDependencyInjectionContainer _container;

        public AssetDownloadAuthenticationService(IDependencyInjectionContainer container)
        {
            _container = container;
        }

        public void Setup()
        {
            Asset.DownloadClient.AssetDownloader.DefaultHttpClientFactory = () => _container.GetService<IHttpClientBuilder>().RefreshAccessToken().Authenticate().Build();
            // Same chain, but with a handler whose automatic redirects are off, so this downloader
            // receives redirect responses itself.
            Asset.DownloadClient.AssetDownloader2.DefaultHttpClientFactory = () => _container.GetService<IHttpClientBuilder>().RefreshAccessToken().Authenticate().UseHandler(() => new System.Net.Http.HttpClientHandler() { AllowAutoRedirect = false }).Build();
        }
    }
}

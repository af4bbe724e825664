using System;
using System.Threading.Tasks;
using Pelberia.Asset.ExternalAssetService.Client;
using Pelberia.Data.Web;

namespace Pelberia.Editor.Infrastructure.Data
{
    /// <summary>
    /// Creates external asset API clients on the configured endpoint; each request asks the token
    /// provider for the access token.
    /// </summary>
    public class EditorExternalAssetClientFactory : IEditorExternalAssetClientFactory
    {
        private readonly ExternalAssetClientFactory _factory;

        public EditorExternalAssetClientFactory(Func<Task<string>> accessTokenProvider, string endpoint)
        {
            _factory = new ExternalAssetClientFactory(new ExternalAssetApiOptions
            {
                Url = endpoint,
                AuthTokenGetter = (_, _) => accessTokenProvider()
            });
        }

        public IExternalAssetApi Create() => _factory.Create();
    }
}

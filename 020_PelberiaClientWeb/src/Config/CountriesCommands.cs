/*
 * Read-only client for country records. All query methods come from the base class; this class
 * only sets the resource path, which is the config base address from settings followed by
 * "/countries".
 */
using Pelberia.Api.Commands.Config;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Config;

namespace Pelberia.Client.Web.Config
{
    public class CountriesCommands : ReadOnlyCommands<Country>, ICountriesCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public CountriesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => $"{settings.ConfigBaseAddress}/countries";
    }
}

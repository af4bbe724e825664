/*
 * Read-only client for time zone records. The alias binds TimeZone to the config type. The class
 * only sets its resource path, which is the config base address plus "/timezones".
 */
using Pelberia.Api.Commands.Config;
using Pelberia.Client.Web.Transport;
using LanvaLix.Config;

namespace Pelberia.Client.Web.Config
{
    using TimeZone = LanvaLix.Config.TimeZone;
    public class TimeZonesCommands : ReadOnlyCommands<TimeZone>, ITimeZonesCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public TimeZonesCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => $"{settings.ConfigBaseAddress}/timezones";
    }
}

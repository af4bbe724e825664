/*
 * Supplies read/write web commands for event video groups by aiming the inherited request logic at
 * "/eventvideogroups" under the configured assets base address.
 */
using Pelberia.Api.Commands.Assets;
using Pelberia.Client.Web.Transport;
using LanvaLix.Assets;

namespace Pelberia.Client.Web.Assets
{
    public class EventVideoGroupsCommands : ReadWriteCommands<EventVideoGroup>, IEventVideoGroupsCommands
    {
        private readonly IWebClientSettings settings;

        public EventVideoGroupsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Rebuilt from the settings on every access, not cached at construction.
        /// </summary>
        protected override string UrlPath => settings.AssetsBaseAddress + "/eventvideogroups";
    }
}

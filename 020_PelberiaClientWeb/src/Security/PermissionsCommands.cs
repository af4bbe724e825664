/*
 * Permission requests come from the inherited ReadWriteCommands operations; this class only
 * supplies their endpoint, the security base address plus "/permissions".
 */
using Pelberia.Api.Commands.Security;
using Pelberia.Client.Web.Transport;
using LanvaLix.Security;

namespace Pelberia.Client.Web.Security
{
    public class PermissionsCommands : ReadWriteCommands<Permission>, IPermissionsCommands
    {
        /// <summary>
        /// UrlPath reads SecurityBaseAddress from these settings on every access instead of storing
        /// a fixed path.
        /// </summary>
        private readonly IWebClientSettings settings;

        /// <inheritdoc />
        protected override string UrlPath => settings.SecurityBaseAddress + "/permissions";

        public PermissionsCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) 
            : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }
    }
}

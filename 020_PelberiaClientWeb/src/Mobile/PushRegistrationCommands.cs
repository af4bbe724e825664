/*
 * Exposes the mobile service's push registrations. List reads come from ReadOnlyCommands, and this
 * class adds update (PUT), create (POST) and a lookup by app and user. URLs hang off the mobile
 * base address plus "/pushregistrations". Requests go through the WebApiClient and UriBuilder held
 * by the base class, and each method passes the caller's cancellation token along.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Mobile;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Mobile;
using System.Collections.Generic;

namespace Pelberia.Client.Web.Mobile
{
    public class PushRegistrationCommands : ReadOnlyCommands<PushRegistration>, IPushRegistrationCommands
    {
        private readonly IWebClientSettings settings;
        
        public PushRegistrationCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        protected override string UrlPath
        {
            get { return settings.MobileBaseAddress + "/pushregistrations"; }
        }

        /// <summary>
        /// Update and Create both target the collection URL itself with the registration as the
        /// body. Only the verb and the response type differ, and Create returns a
        /// Response&lt;string&gt;.
        /// </summary>
        public async Task<LanvaLix.Response> Update(PushRegistration item, CancellationToken cancellationToken = new CancellationToken())
        {
            var response = await WebApiClient.Put<PushRegistration, LanvaLix.Response>(UriBuilder.Create(UrlPath), item, cancellationToken);
            return response;
        }

        public async Task<LanvaLix.Response<string>> Create(PushRegistration item, CancellationToken cancellationToken = new CancellationToken())
        {
            var response = await WebApiClient.Post<PushRegistration, LanvaLix.Response<string>>(UriBuilder.Create(UrlPath), item, cancellationToken);
            return response;
        }

        /// <summary>
        /// appId and userId become two path segments in that order, for example
        /// ".../pushregistrations/app1/u1", and the reply is read as a list.
        /// </summary>
        public async Task<List<PushRegistration>> Get(string appId, string userId, CancellationToken cancellationToken = new CancellationToken())
        {
            var url = UriBuilder.Create(UrlPath, appId, userId);
            return await WebApiClient.Get<List<PushRegistration>>(url, cancellationToken);
        }
    }
}

/*
 * Client for application storage records. Plain read and write calls come from the base class and
 * use the config base address plus "/applicationstorages". The three extra queries build their own
 * URIs from the config base address, with the application id and the directory name as path
 * segments. The user and team queries pass skip and take to the URI builder and expect paged
 * results, while the metadata query expects a single record.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands.Config;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Config;

namespace Pelberia.Client.Web.Config
{
    using ApplicationId = LanvaLix.Config.ApplicationId;
    public class ApplicationStorageCommands : ReadWriteCommands<AppStorage>, IApplicationStorageCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        public ApplicationStorageCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder)
            : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        protected override string UrlPath => $"{settings.ConfigBaseAddress}/applicationstorages";

        public Task<PagedResponse<AppStorage>> GetUserData(ApplicationId appid, string userid, string directoryname, int? skip, int? take, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Segments go in the order user id, application id, directory name, then the resource
            // name. For user "u1", app "a" and directory "d", the builder receives u1, a, d,
            // applicationstorages.
            var uri = this.uriBuilder.Create(settings.ConfigBaseAddress, new[] { userid, appid.ToString(), directoryname, "applicationstorages" }, skip, take);
            return this.webApiClient.Get<PagedResponse<AppStorage>>(uri, cancellationToken);
        }

        public Task<PagedResponse<AppStorage>> GetTeamData(ApplicationId appid, string teamid, string directoryname, int? skip, int? take, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Works like the user query, but a literal "teams" segment comes before the team id.
            var uri = this.uriBuilder.Create(settings.ConfigBaseAddress, new[] { "teams", teamid, appid.ToString(), directoryname, "applicationstorages" }, skip, take);
            return this.webApiClient.Get<PagedResponse<AppStorage>>(uri, cancellationToken);
        }

        public Task<Response<AppStorage>> GetMetaData(ApplicationId appid, string directoryname, CancellationToken cancellationToken)
        {
            var uri = this.uriBuilder.Create(settings.ConfigBaseAddress, appid.ToString(), directoryname, "applicationstorages");
            return this.webApiClient.Get<Response<AppStorage>>(uri, cancellationToken);
        }
    }
}

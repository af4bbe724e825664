/*
 * Client for the baseball service's training workout group endpoints under the baseball base plus
 * "/training-workout-groups". Besides the inherited ReadWriteCommands<TrainingWorkoutGroup> calls,
 * it fetches groups for one practice session by GET and for several sessions by POSTing their ids.
 * It also restores groups in bulk by PUT.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Client.Web.Baseball
{
    public class TrainingWorkoutGroupCommands : ReadWriteCommands<TrainingWorkoutGroup>, ITrainingWorkoutGroupCommands
    {
        private readonly IWebApiClient webApiClient;
        private readonly IWebClientSettings settings;
        private readonly IUriBuilder uriBuilder;

        protected override string UrlPath => $"{settings.BaseballBaseAddress}/training-workout-groups";

        public TrainingWorkoutGroupCommands(IWebApiClient webApiClient, IWebClientSettings settings, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.webApiClient = webApiClient;
            this.settings = settings;
            this.uriBuilder = uriBuilder;
        }

        public async Task<PagedResponse<TrainingWorkoutGroup>> GetByPracticeSession(string practiceSessionId, int? skip = null, int? take = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Path is {UrlPath}/session/{practiceSessionId}, with skip and take handed to the
            // four-argument Create overload.
            return await webApiClient.Get<PagedResponse<TrainingWorkoutGroup>>(uriBuilder.Create(UrlPath, new[] { "session", practiceSessionId }, skip, take), cancellationToken);
        }

        public async Task<PagedResponse<TrainingWorkoutGroup>> GetByPracticeSessions(IEnumerable<string> practiceSessionIds, int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            // Paging stays in the address while the session ids travel in the POST body to
            // {UrlPath}/by-sessions.
            var uri = uriBuilder.Create(UrlPath, new[] { "by-sessions" }, skip, take);
            return await WebApiClient.Post<IEnumerable<string>, PagedResponse<TrainingWorkoutGroup>>(uri, practiceSessionIds, cancellationToken);
        }

        public async Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default)
        {
            // Uses the base class's UriBuilder and WebApiClient members rather than this class's
            // fields; the ids are the PUT body.
            var uri = UriBuilder.Create(UrlPath, "restore", "bulk");
            await WebApiClient.Put(uri, ids, cancellationToken);
        }
    }
}

/*
 * Client for the baseball service's training workout label endpoints. It adds a paged lookup at
 * {UrlPath}/currentuserteam to the inherited read and write calls.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelberia.Api.Commands;
using Pelberia.Api.Commands.Baseball;
using Pelberia.Client.Web.Transport;
using LanvaLix;
using LanvaLix.Baseball.Practice;

namespace Pelberia.Client.Web.Baseball
{
    public class TrainingWorkoutLabelCommands : ReadWriteCommands<TrainingWorkoutLabel>, ITrainingWorkoutLabelCommands
    {
        private readonly IWebClientSettings settings;

        protected override string UrlPath => $"{settings.BaseballBaseAddress}/training-workout-labels";

        /// <summary>
        /// Settings come first in this constructor, unlike the sibling command classes, so
        /// positional callers must follow this order.
        /// </summary>
        public TrainingWorkoutLabelCommands(IWebClientSettings settings, IWebApiClient webApiClient, IUriBuilder uriBuilder) : base(webApiClient, uriBuilder)
        {
            this.settings = settings;
        }

        public Task<PagedResponse<TrainingWorkoutLabel>> GetByCurrentUserTeam(int? skip = null, int? take = null, CancellationToken cancellationToken = default)
        {
            var uri = UriBuilder.AppendPagingParameters(UriBuilder.Create(UrlPath, "currentuserteam"), skip, take);
            return WebApiClient.Get<PagedResponse<TrainingWorkoutLabel>>(uri, cancellationToken);
        }
    }
}

/*
 * Refreshes the possession ids behind customer-tag filters in tag report expressions. Customer
 * tags for the current user's team are loaded from the cache and narrowed by the season and team
 * in the tag reports state. They are then grouped by text. Each customer-tag filter in every given
 * report is updated with the possession ids of the tags sharing its text.
 */
using Pelberia;
using JetBrains.Annotations;
using TelvaRia.Core.Extensions;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using System.Threading;
using System.Threading.Tasks;

namespace TelvaRia.Core.Services.Reporting
{
    public class ReportExpressionsUpdater : IReportExpressionsUpdater
    {
        private readonly ITagsCache _tagsCache;
        private readonly IAuthenticationService _authenticationService;
        private readonly ITagReportsStateProvider _tagReportsStateProvider;

        public ReportExpressionsUpdater(
            ITagsCache tagsCache,
            IAuthenticationService authenticationService,
            ITagReportsStateProvider tagReportsStateProvider)
        {
            _tagsCache = tagsCache;
            _authenticationService = authenticationService;
            _tagReportsStateProvider = tagReportsStateProvider;
        }


        [UsedImplicitly]
        public async Task RefreshTagReports(IReadOnlyCollection<TagPlaceholder> tagReports, CancellationToken cancellationToken = default)
        {
            var customerTags = await GetCustomerTagsForCurrentContext(cancellationToken);
            // Grouping by text lets several tags with the same text add all their possession ids,
            // and a text with no tag yields an empty sequence instead of throwing.
            var customerTagsLookup = customerTags.ToLookup(ct => ct.Text);

            tagReports.DoNow(tagReport =>
            {
                RefreshTagReport(tagReport, customerTagsLookup);
            });
        }

        private void RefreshTagReport(TagPlaceholder tagReport, ILookup<string, CustomerTag> customerTagsLookup)
        {
            foreach (var tagFilter in tagReport.ReportExpression.GetTagFilters<TelvaRia.Model.DataFilters.CustomerTag.CustomerTag>())
            {
                // A filter whose text matches no loaded tag receives an empty array.
                var possessionIds = customerTagsLookup[tagFilter.Text].Select(tag => tag.PossessionId).ToArray();

                tagFilter.UpdatePossessions(possessionIds);
            }
        }

        private async Task<IReadOnlyCollection<CustomerTag>> GetCustomerTagsForCurrentContext(CancellationToken cancellationToken)
        {
            // Tags are fetched for the signed-in user's TeamId, not for the team selected in the
            // filter; that narrowing happens below.
            var customerTags = await _tagsCache.GetCustomerTags(GetType(), _authenticationService.CurrentUser.TeamId, cancellationToken);

            var tagReportsState = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();
            var teamFilter = tagReportsState.GetChildFilter<TeamFilter>();

            IEnumerable<CustomerTag> filteredTags = customerTags;

            // An empty season id means no season restriction; otherwise only tags with that
            // SeasonId are kept.
            if (!teamFilter.SeasonId.IsEmpty)
            {
                filteredTags = filteredTags.Where(p => p.SeasonId == teamFilter.SeasonId.Id);
            }

            if (!teamFilter.TeamId.IsEmpty)
            {
                // Keeps tags from games where the selected team played at home or away.
                filteredTags = filteredTags.Where(p => p.AwayTeamId == teamFilter.TeamId || p.HomeTeamId == teamFilter.TeamId);
            }

            // ToArray runs the deferred Where clauses once, here, against the filter values read
            // above.
            return filteredTags.ToArray();
        }
    }
}

/*
 * Narrows the sibling tags of one customer tag (those in AllSameLevelTags that share its Text) to
 * the events, authors or season currently in scope. The filters come from the composite filter
 * held by the tag-reports state provider and are read fresh on every call, so results follow
 * whatever filter is current at that moment. The event-based overload turns events into their Iid
 * set and defers to the set-based overload.
 */
using TelvaRia.Core.StateProviders;
using TelvaRia.Model.DataFilters.TagAuthors;
using TelvaRia.Model.Games;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Core.Services.Tags
{
    public class CustomerTagFilteringService : ICustomerTagFilteringService
    {
        private readonly ITagReportsStateProvider _tagReportsStateProvider;

        public CustomerTagFilteringService(ITagReportsStateProvider tagReportsStateProvider)
        {
            _tagReportsStateProvider = tagReportsStateProvider;
        }

        public IReadOnlyCollection<PossessionEvent> GetEventsForTag(ICustomerTagViewModel tagViewModel, IReadOnlyCollection<PossessionEvent> allEvents)
        {
            // Same-text tags at this level name the possessions they mark. Their PossessionId
            // values become the lookup set, and duplicates collapse.
            var eventIdsSet = tagViewModel.Model.AllSameLevelTags
                .Where(tag => tag.Text == tagViewModel.Model.Text)
                .Select(tag => tag.PossessionId).ToHashSet();

            // Events are matched by Id.Iid, so an event that no matching tag points to is dropped.
            // With no matching tags the result is empty.
            var filteredEvents = allEvents.Where(e => eventIdsSet.Contains(e.Id.Iid));

            return filteredEvents.ToArray();
        }

        public IReadOnlyCollection<CustomerTag> GetTagsPerFilter(ICustomerTagViewModel tagViewModel, IReadOnlyCollection<PossessionEvent> filteringEvents)
        {
            var filteringEventIds = filteringEvents.Select(ev => ev.Id.Iid).ToHashSet();
            return GetTagsPerFilter(tagViewModel, filteringEventIds);
        }

        public IReadOnlyCollection<CustomerTag> GetTagsPerFilter(ICustomerTagViewModel tagViewModel, HashSet<uint> filteringEventsIds)
        {
            var authorsFilter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault().GetChildFilter<TagAuthorsFilter>();

            var filteredTags = tagViewModel.Model.AllSameLevelTags
                .Where(tag => tag.Text == tagViewModel.Model.Text && filteringEventsIds.Contains(tag.PossessionId));

            // When no authors are selected, tags from any user are kept, including tags with no
            // User. Otherwise a tag needs a User whose Username is among the selected ones.
            if (!authorsFilter.IsEmpty)
            {
                var usernamesSet = authorsFilter.Selected.Select(f => f.Username).ToHashSet();
                filteredTags = filteredTags.Where(tag => tag.User != null && usernamesSet.Contains(tag.User.Username));
            }

            var filteredTagsArray = filteredTags.ToArray();

            return filteredTagsArray;
        }

        public IReadOnlyCollection<CustomerTag> GetTagsPerSeason(ICustomerTagViewModel tagViewModel)
        {
            var teamFilter = _tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault().GetChildFilter<Model.DataFilters.Team.TeamFilter>();

            var currentSeasonId = teamFilter.SeasonId;

            var filteredTags = tagViewModel.Model.AllSameLevelTags
                .Where(tag => tag.Text == tagViewModel.Model.Text && tag.SeasonId == (string)currentSeasonId)
                .ToArray();

            return filteredTags;
        }
    }
}

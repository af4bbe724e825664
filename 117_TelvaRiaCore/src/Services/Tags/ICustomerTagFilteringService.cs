/*
 * Selects customer tags for a tag view model. They can be filtered by possession events, given
 * either as objects or as a set of event ids, or filtered per season. It also picks, from a full
 * list of events, the events that belong to a tag.
 */
using System.Collections.Generic;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.Services.Tags;

public interface ICustomerTagFilteringService
{
    IReadOnlyCollection<CustomerTag> GetTagsPerFilter(ICustomerTagViewModel tagViewModel,
        IReadOnlyCollection<PossessionEvent> filteringEvents);
    
    IReadOnlyCollection<CustomerTag> GetTagsPerFilter(ICustomerTagViewModel tagViewModel, HashSet<uint> filteringEventsIds);
    IReadOnlyCollection<CustomerTag> GetTagsPerSeason(ICustomerTagViewModel tagViewModel);
    IReadOnlyCollection<PossessionEvent> GetEventsForTag(ICustomerTagViewModel tagViewModel, IReadOnlyCollection<PossessionEvent> allEvents);

}

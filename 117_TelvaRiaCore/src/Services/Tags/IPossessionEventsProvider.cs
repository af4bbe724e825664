/*
 * Supplies possession events. The factory hands out a provider, which tells whether it is
 * initialized and fetches events by id, for one customer tag, or for several tags at once.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.Services.Tags;

public interface IPossessionEventsProviderFactory
{
    IPossessionEventsProvider GetPossessionEventsProvider();
}

public interface IPossessionEventsProvider
{
    bool IsInitialized { get; }
    Task<IReadOnlyCollection<PossessionEvent>> FetchEvents(IReadOnlyCollection<uint> eventIds, CancellationToken cancellationToken = default);
    Task<IReadOnlyCollection<PossessionEvent>> GetFilteredEvents(ICustomerTagViewModel customerTag, CancellationToken cancellationToken = default);
    /// <summary>
    /// Returns both lists in one named tuple, with UnfilteredEvents first and FilteredEvents
    /// second.
    /// </summary>
    Task<(IReadOnlyCollection<PossessionEvent> UnfilteredEvents, IReadOnlyCollection<PossessionEvent> FilteredEvents)>
        GetEvents(IReadOnlyCollection<ICustomerTagViewModel> customerTags, CancellationToken cancellationToken = default);
}

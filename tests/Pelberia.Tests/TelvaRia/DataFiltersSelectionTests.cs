using ReactiveUI;
using TelvaRia.Core.Services;
using TelvaRia.Core.Services.StateProvider.Filters;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Tags;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;

namespace Pelberia.Tests.TelvaRia;

// The filter selection is built after sign-in, before any team filter is applied (the message bus
// first replays an empty one); each team filter applied afterwards republishes the composite
// filter for the reports.
public class DataFiltersSelectionTests
{
    private sealed class NoFilters : IFilteringItemsFactory, IFiltersAvailabilityService
    {
        public IReadOnlyCollection<IFilterViewModel<IDataFilter>> CreateFilterViewModels() => Array.Empty<IFilterViewModel<IDataFilter>>();
        public IReadOnlyCollection<ITagsViewModel<IDataFilter>> CreateTagViewModels() => Array.Empty<ITagsViewModel<IDataFilter>>();
        public void UpdateFilterAvailability(IDataFilter dataFilter) { }
        public void UpdateFiltersAvailability(IReadOnlyCollection<IDataFilter> dataFilters) { }
    }

    [Fact]
    public void BuiltBeforeAnyTeamFilterAndRepublishesTheCompositeOnEachTeamFilter()
    {
        var bus = new MessageBus();
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        var reports = new MessageBusTagReportsStateProvider(bus);
        var none = new NoFilters();

        var selection = new DataFiltersSelectionViewModel(none, new MessageBusFiltersRoutingStateProvider(bus), applied, reports,
            new DataFiltersFactory(null!), null!, new ApplicationStateProvider(bus), none);

        var published = new List<ICompositeFilter>();
        reports.CompositeFilter.AsObservable(this, false).Subscribe(published.Add);
        applied.ApplyTeamFilter.Send(new TeamFilterArgs(new TeamFilter(), null!, null!, null!, null!, null!, false));

        Assert.Same(selection.Model, Assert.Single(published));
    }
}

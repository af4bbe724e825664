/*
 * Builds DataFiltersSelectionViewModel on a private MessageBus with stub filter factories and
 * sends it messages through the bus-backed state providers. The first test checks that one applied
 * team filter makes it publish its own composite model exactly once. The second checks that a
 * reset still clears a filter that only became empty because an earlier filter was cleared.
 */
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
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
    /// <summary>
    /// Serves as both the filter factory and the availability service: it supplies no filter or tag
    /// view models and ignores availability updates.
    /// </summary>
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
        // A new bus for this test, so no messages from other tests reach it.
        var bus = new MessageBus();
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        var reports = new MessageBusTagReportsStateProvider(bus);
        var none = new NoFilters();

        // Null is passed for arguments this scenario leaves untouched.
        var selection = new DataFiltersSelectionViewModel(none, new MessageBusFiltersRoutingStateProvider(bus), applied, reports,
            new DataFiltersFactory(null!), null!, new ApplicationStateProvider(bus), none);

        var published = new List<ICompositeFilter>();
        // Collects every composite filter published from here on; the assertion below allows
        // exactly one.
        reports.CompositeFilter.AsObservable(this, false).Subscribe(published.Add);
        applied.ApplyTeamFilter.Send(new TeamFilterArgs(new TeamFilter(), null!, null!, null!, null!, null!, false));

        // What is published is the selection's own Model instance.
        Assert.Same(selection.Model, Assert.Single(published));
    }

    /// <summary>
    /// Like NoFilters, but its filter list is set before the selection is built, because
    /// CreateFilterViewModels returns the array the field holds at that time.
    /// </summary>
    private sealed class TwoFilters : IFilteringItemsFactory, IFiltersAvailabilityService
    {
        public IFilterViewModel<IDataFilter>[] Filters = Array.Empty<IFilterViewModel<IDataFilter>>();
        public IReadOnlyCollection<IFilterViewModel<IDataFilter>> CreateFilterViewModels() => Filters;
        public IReadOnlyCollection<ITagsViewModel<IDataFilter>> CreateTagViewModels() => Array.Empty<ITagsViewModel<IDataFilter>>();
        public void UpdateFilterAvailability(IDataFilter dataFilter) { }
        public void UpdateFiltersAvailability(IReadOnlyCollection<IDataFilter> dataFilters) { }
    }

    // Reset clears each filter that holds a choice, also the games filter that the team filter's
    // clear leaves without its team (it counts as empty then, and kept its games).
    [AvaloniaFact]
    public void Reset_clears_a_filter_that_the_team_filters_clear_left_without_its_team()
    {
        // Shared state that the two filter stubs read and change through their closures.
        bool teamSet = true, gamesChosen = true;
        // Builds a filter view model whose Model reports IsEmpty from isEmpty, whose ClearFilter
        // runs clear, and whose other members return null.
        IFilterViewModel<IDataFilter> Filter(Func<bool> isEmpty, Action clear)
        {
            var model = SavedStatesTests.Make<IDataFilter>((m, _) => m.Name == "get_IsEmpty" ? isEmpty() : null);
            return SavedStatesTests.Make<IFilterViewModel<IDataFilter>>((m, _) =>
            {
                if (m.Name == "ClearFilter") clear();
                return m.Name == "get_Model" ? model : null;
            });
        }
        var filters = new TwoFilters();
        // The first stands for the team filter and the second for the games filter. Clearing the
        // team sets teamSet to false, so the games filter then reports empty though gamesChosen is
        // still true. Reset must still clear it.
        filters.Filters = new[] { Filter(() => !teamSet, () => teamSet = false), Filter(() => !teamSet || !gamesChosen, () => gamesChosen = false) };
        var bus = new MessageBus();
        var applied = new MessageBusAppliedFiltersStateProvider(bus);
        _ = new DataFiltersSelectionViewModel(filters, new MessageBusFiltersRoutingStateProvider(bus), applied,
            new MessageBusTagReportsStateProvider(bus), new DataFiltersFactory(null!), null!, new ApplicationStateProvider(bus), filters);

        // The reset's work is queued on the dispatcher; running the jobs carries it out before the
        // assertion.
        applied.ResetAllFilters.Send();
        Dispatcher.UIThread.RunJobs();

        // Only the games filter's ClearFilter sets gamesChosen to false, so false here shows reset
        // cleared it after it had turned empty.
        Assert.False(gamesChosen);
    }
}

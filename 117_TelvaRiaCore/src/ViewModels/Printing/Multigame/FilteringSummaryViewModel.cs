/*
 * Builds the filter summary shown on multigame printouts from the tag reports' current composite
 * filter. The constructor reads that filter once, pulls fourteen specific child filters out of it
 * and turns each into an item snapshot, split into two fixed display columns of seven. Because
 * each item copies its values up front, later filter changes do not reach an existing instance; a
 * new one must be built. The team selection is separate and is assigned after construction.
 */
using System.Collections.Generic;
using ReactiveUI;
using TelvaRia.Core.StateProviders;
using TelvaRia.Core.ViewModels.Filters;
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.DataFilters.PlayTypesDriveDirections;
using TelvaRia.Model.DataFilters.DerivedFromAfterPass;
using TelvaRia.Model.DataFilters.ShotResults;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.DataFilters.ShotTypes;
using TelvaRia.Model.DataFilters.Games;
using TelvaRia.Model.DataFilters.Opponents;
using TelvaRia.Model.DataFilters.PrimaryDefenders;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.DataFilters.OutOfBounds;
using TelvaRia.Model.DataFilters.AssistedBy;
using TelvaRia.Model.DataFilters.PeriodTime;
using TelvaRia.Model.DataFilters.Spread;

namespace TelvaRia.Core.ViewModels.Printing.Multigame;

public class FilteringSummaryViewModel : ReactiveObject
{
    private TeamFilterSelection _teamFilteringSummary;

    public FilteringSummaryViewModel(ITagReportsStateProvider tagReportsStateProvider)
    {
        // The composite filter is read only here, so the summary reflects the filter state at the
        // moment this view model is created.
        var compositeFilter = tagReportsStateProvider.CompositeFilter.GetCurrentOrDefault();

        // Column membership and order come from these literal arrays; moving a filter between them
        // moves it on the page.
        var colmn1 = new List<FilteringSummaryItemViewModel>();
        colmn1.AddRange(new[]
        {
            CreateFilterSummary<PlayersFilter>(compositeFilter),
            CreateFilterSummary<PlayTypesDriveDirectionsFilter>(compositeFilter),
            CreateFilterSummary<DerivedFromAfterPassFilter>(compositeFilter),
            CreateFilterSummary<ShotResultsFilter>(compositeFilter),
            CreateFilterSummary<ShotDistancesFilter>(compositeFilter),
            CreateFilterSummary<ShotTypesFilter>(compositeFilter),
            CreateFilterSummary<GamesFilter>(compositeFilter),
        });

        var colmn2 = new List<FilteringSummaryItemViewModel>();
        colmn2.AddRange(new[]
        {
            CreateFilterSummary<OpponentsFilter>(compositeFilter),
            CreateFilterSummary<PrimaryDefendersFilter>(compositeFilter),
            CreateFilterSummary<DefenseHalfCourtFilter>(compositeFilter),
            CreateFilterSummary<OutOfBoundsTypesFilter>(compositeFilter),
            CreateFilterSummary<AssistedByFilter>(compositeFilter),
            CreateFilterSummary<PeriodTimeFilter>(compositeFilter),
            CreateFilterSummary<SpreadFilter>(compositeFilter),
        });

        ItemsColumn1 = colmn1;
        ItemsColumn2 = colmn2;
    }

    /// <summary>
    /// Set by the caller rather than the constructor; RaiseAndSetIfChanged notifies bound views
    /// only when the value actually changes.
    /// </summary>
    public TeamFilterSelection TeamFilteringSummary
    {
        get => _teamFilteringSummary;
        set => this.RaiseAndSetIfChanged(ref _teamFilteringSummary, value);
    }

    public IReadOnlyCollection<FilteringSummaryItemViewModel> ItemsColumn1 { get; }
    public IReadOnlyCollection<FilteringSummaryItemViewModel> ItemsColumn2 { get; }

    /// <summary>
    /// Looks up the child filter of the requested type in the composite and wraps it in an item
    /// snapshot.
    /// </summary>
    private FilteringSummaryItemViewModel CreateFilterSummary<TFilter>(ICompositeFilter compositeFilter)
        where TFilter : IDataFilter
    {
        var childFilter = compositeFilter.GetChildFilter<TFilter>();
        return new FilteringSummaryItemViewModel(childFilter);
    }
}

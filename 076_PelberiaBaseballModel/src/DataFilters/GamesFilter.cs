/*
 * Facet group that lists the games or practice sessions reached by at-bat events and lets the user
 * select some of them. Facets are built only from events that the main player filter does not
 * exclude, and each facet holds the game reached from its event. A loaded token records the data
 * source type and the main player's team, player and type at the time the facets were built.
 * Selection is persisted as game ids and restored by matching those ids against the loaded facets.
 * Snapshots carry GameFilterOptions alongside the base facet state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive;
using System.Runtime.CompilerServices;
using Humanizer;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters.Persistance;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Common;
using Pelberia.Common.FilteringModel;
using Pelberia.Filtering;
using DataFilterResources = Pelberia.Baseball.Resources.Model.MultiGame.DataFilter;

namespace Pelberia.Baseball.Model.DataFilters;

public sealed class GamesFilter : DataFilterValueFacetGroup<IMultiGameGame>, ILoadableFacet<IMultiGameGame>
{
    private GameFilterOptions _gameFilterOptions;
    private bool _isServerFilter;

    internal GamesFilter(DataFilter dataFilter)
    {
        DataFilter = dataFilter;

        // Only facets with a nonzero count are visible.
        VisibleFacetsFilter = f => f.Count > 0;
        // Each facet's value is the game reached from an event through its at-bat, inning half and
        // inning.
        Init(static p => p.AtBat.InningHalf.Inning.Game);

        // ShortSummary is derived from the selection, so every selection change raises its
        // property-changed notification.
        Selected.Changed
            .Subscribe(_ => this.RaisePropertyChanged(nameof(ShortSummary)));
    }

    public bool AreAllFacetsLoaded { get; set; }

    public DataFilter DataFilter { get; }

    public GameFilterOptions GameFilterOptions
    {
        get => _gameFilterOptions;
        set => this.RaiseAndSetIfChanged(ref _gameFilterOptions, value);
    }

    public override bool IsServerFilter => _isServerFilter;

    public override string Summary
    {
        get
        {
            // Lists every selected game through GetNames, starting on a new line and labelled
            // Practices in multi-practice mode or Games otherwise.
            string names = string.Join(", ", Selected.Select(GetNames));
            string label = DataFilter.Mode == DataFilterMode.MultiPractice
                ? DataFilterResources.Practices
                : DataFilterResources.Games;

            return Environment.NewLine + label + ": " + names;
        }
    }

    internal static string GetNames(IMultiGameGame game)
    {
        // Games and sim-game practice sessions show the date, away team, the "vs" text and the
        // home team; other practice sessions show the date, home team and humanized session type
        // in parentheses.
        if (game.AggregateRootType == AggregateRootType.Game || game.SessionType == PracticeSessionType.SimGame)
        {
            return
                $"{game.Date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern)} {game.AwayTeam.Team.FullName} {DataFilterResources.vsLow} {game.HomeTeam.Team.FullName}";
        }

        return
            $"{game.Date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern)} {game.HomeTeam.Team.FullName} ({game.SessionType.Humanize()})";
    }

    public bool LazyUpdateState => true;

    public override string ShortSummary
    {
        get
        {
            if (Selected.Count == 0)
            {
                return string.Empty;
            }

            (int StartYear, int EndYear, int Count)[] ranges = Selected
                .GroupBy(static g => g.Season.Year)
                .Select(static g => new { Year = g.Key, Count = g.Count() })
                .OrderBy(static g => g.Year)
                .GroupWhile(static (y1, y2) => y1.Year == y2.Year - 1)
                .Select(static g => (
                    StartYear: g.First().Year,
                    EndYear: g.Last().Year,
                    Count: g.Sum(static y => y.Count)))
                .ToArray();

            // Selected games are counted per season year, the years are sorted, and runs of
            // consecutive years are merged with their counts summed; for example, 3 games in 2021,
            // 2 in 2022 and 1 in 2024 give "2021-2022 (5), 2024 (1)".
            return string.Join(", ",
                ranges.Select(static y => y.StartYear == y.EndYear
                    ? $"{y.StartYear} ({y.Count})"
                    : $"{y.StartYear}-{y.EndYear} ({y.Count})"));
        }
    }

    public string PdfSummary
    {
        get
        {
            // Unlike Summary, this gives the compact per-season counts and is empty when the
            // filter is empty.
            if (IsEmpty)
            {
                return string.Empty;
            }

            string summary = DataFilter.Mode == DataFilterMode.MultiPractice
                ? DataFilterResources.Practices
                : DataFilterResources.Games;
            return Environment.NewLine + summary + ": " + ShortSummary;
        }
    }

    public object? LoadedToken { get; set; }

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent>? items, bool preserveSelection = false)
    {
        base.CreateFacets(items, preserveSelection);
        // The token is taken only when items were supplied, so a call with null keeps the previous
        // token.
        if (items != null)
        {
            LoadedToken = CreateLoadedToken(DataFilter);
        }
    }

    public override void Reset()
    {
        base.Reset();
        GameFilterOptions = GameFilterOptions.None;
    }

    public override IFilterFacetGroupState<IMultiGameAtBatEvent> GetState()
    {
        return new GamesFilterFilterState(this);
    }

    public object CreateLoadedToken(IDataFilter parent)
    {
        // Falls back to this group's own DataFilter when the parent is not a DataFilter.
        DataFilter dataFilter = parent as DataFilter ?? DataFilter;
        PlayerFilter? mainPlayerFilter = dataFilter.MainPlayerFilter;

        DataSourceType type = dataFilter.DataSourceType;
        EntityId? teamId = mainPlayerFilter?.TeamId;
        EntityId? playerId = mainPlayerFilter?.PlayerId;
        PlayerFilterType? playerType = mainPlayerFilter?.PlayerType;

        // Each part except the source type is null when there is no main player filter; Tuple
        // compares by value, so tokens taken in the same context are equal.
        return Tuple.Create(type, teamId, playerId, playerType);
    }

    public void ClearLoadedData()
    {
        LoadedToken = null;
    }

    public void MakeServerFilter()
    {
        // No member of this class sets the flag back to false.
        _isServerFilter = true;
    }

    public void Clear()
    {
        // Drops both the facets and the loaded token.
        _allFacets.Clear();
        ClearLoadedData();
    }

    protected override IComparer<IMultiGameGame>? CreateModelComparer()
    {
        return new SelectorComparer<IMultiGameGame, DateTime>(static game => game.Date, true);
    }

    protected override void TrueSaveSelectionState(DataFilterSelectionState selectionState)
    {
        ModelContract.RequiresArgumentNotNull(selectionState, nameof(selectionState));

        // Only ids are saved; LoadSelection maps them back to the game facets.
        selectionState.Games = Selected
            .Select(static game => game.Id)
            .ToArray();
    }

    protected override void LoadSelection(IDataFilterSelectionSource source)
    {
        ModelContract.RequiresArgumentNotNull(source, nameof(source));

        if (source.Games != null)
        {
            // Facets are rebuilt from the source's events first, so the saved ids have facets to
            // match.
            CreateFacets(source.Games);
        }

        if (source.State.Games != null)
        {
            foreach (EntityId gameId in source.State.Games)
            {
                // Scans all facets for each saved id; ids with no matching facet are skipped.
                IMultiGameGame? game = AllFacets
                    .Cast<ISelectableModel<IMultiGameGame>>()
                    .Where(game => game.Model.Id == gameId)
                    .Select(static game => game.Model)
                    .FirstOrDefault();

                if (game != null)
                {
                    this[game] = true;
                }
            }
        }
    }

    protected override IEnumerable<IMultiGameGame> BuildDistinctValues(IEnumerable<IMultiGameAtBatEvent>? items)
    {
        // With no main player filter there are no games to offer, whatever the items.
        if (DataFilter.MainPlayerFilter == null)
        {
            return Array.Empty<IMultiGameGame>();
        }

        // Maps each non-excluded event to its game and removes duplicates; null items give null.
        return items?
            .Where(game => !DataFilter.MainPlayerFilter.IsFiltered(game))
            .Select(ValueGetter)
            .Distinct();
    }

    /// <summary>
    /// Adds GameFilterOptions to the base facet state so that it is also restored and compared.
    /// </summary>
    private sealed class GamesFilterFilterState : FilterFacetGroupState<IMultiGameAtBatEvent>
    {
        private readonly GameFilterOptions _gameFilterOptions;

        public GamesFilterFilterState(GamesFilter group) : base(group)
        {
            _gameFilterOptions = group.GameFilterOptions;
        }

        public override void RestoreState(IFilterFacetGroup<IMultiGameAtBatEvent> @group)
        {
            base.RestoreState(@group);

            // The cast assumes the state is restored onto a GamesFilter; any other group throws
            // InvalidCastException.
            GamesFilter f = (GamesFilter)group;
            f.GameFilterOptions = _gameFilterOptions;
        }

        public override bool IsChanged(IFilterFacetGroup<IMultiGameAtBatEvent> group)
        {
            // Changed when either the base state differs or the options differ from the captured
            // value.
            return base.IsChanged(group)
                   || ((GamesFilter)group).GameFilterOptions != _gameFilterOptions;
        }
    }
}

using System;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.DataPanel;

/// <summary>
/// Represents a customizable and interactive report containing a collection of results 
/// and counts
/// </summary>
public abstract class DataPanelReport<TResult> : ReactiveObject, IReportData 
    where TResult : DataPanelReportResult
{
    public abstract DataPanelReports ReportType { get; }
    
    public ReactiveList<TResult> Results { get; } = [];
    
    public ReactiveList<TResult> SavedResults { get; } = [];

    protected DataPanelReport(DataFilter filter)
    {
        DataFilter = filter;
        // Watch for changes to the result list, notify UI
        Results.IsEmptyChanged
            .Subscribe(_ => this.RaisePropertyChanged(nameof(IsEmpty)));

        // Watch for filter update and update facets
        this.DataFilter.WhenAnyValue(df => df.IsLoadingReportWithDataFilter)
            .Where(l => l == false)
            .Take(1)
            .Subscribe(_ => RefreshCounts());
    }
        
    public DataFilter DataFilter { get; }
    public bool IsEmpty => Results.IsEmpty;
    /// <summary>
    /// Each read refreshes the games filter state first, so a read is not free and a UI binding
    /// repeats the work.
    /// </summary>
    public int GamesCount
    {
        get
        {
            // Make sure to fetch latest state (db loaded or not)
            DataFilter.GamesFilter
                .UpdateState(DataFilter.Pitches);
            
            // An empty selection counts all visible games, a non-empty one only the selected
            // games.
            return DataFilter.GamesFilter.IsEmpty
                ? DataFilter.GamesFilter.VisibleFacets.Count
                : DataFilter.GamesFilter.Selected.Count;
        }
    }

    public int PlayersCount
    {
        get
        {
            switch (DataFilter.MainPlayerFilter.PlayerType)
            {
                case PlayerFilterType.Batter:
                case PlayerFilterType.HittersOpponent:
                case PlayerFilterType.Statistics:
                    // Hitter-side reports count the opposing pitchers. First throws if no pitchers
                    // filter exists in MultiplePlayersFilters.
                    var pitcherFgf = DataFilter
                        .MultiplePlayersFilters
                        .First(f => f.PlayerType == PlayerFilterType.Pitcher);
                    // Make sure to fetch latest state (db loaded or not)
                    pitcherFgf
                        .UpdateState(DataFilter.Pitches);

                    // An empty selection means no narrowing, so every visible facet counts;
                    // otherwise only the chosen players count. E.g. 12 visible pitchers with 3
                    // selected gives 3.
                    return pitcherFgf.IsEmpty
                        ? pitcherFgf.VisibleFacets.Count
                        : pitcherFgf.Selected.Count;
                case PlayerFilterType.Pitcher:
                case PlayerFilterType.PitchersOpponent:
                    // Pitcher-side reports count the opposing hitters; First throws if no hitters
                    // filter exists.
                    var hitterFgf = DataFilter
                        .MultiplePlayersFilters
                        .First(f => f.PlayerType == PlayerFilterType.Batter);
                    // Make sure to fetch latest state (db loaded or not)
                    hitterFgf
                        .UpdateState(DataFilter.Pitches);

                    return hitterFgf.IsEmpty
                        ? hitterFgf.VisibleFacets.Count
                        : hitterFgf.Selected.Count;
                // Other player types have no opposing side to count.
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Raising the change notices makes bound views read the getters again, which recompute both
    /// counts.
    /// </summary>
    private void RefreshCounts()
    {
        this.RaisePropertyChanged(nameof(GamesCount));
        this.RaisePropertyChanged(nameof(PlayersCount));
    }
}

/*
 * Immutable bundle of everything a leaderboard PDF export needs: the team selection, the rows, the
 * column order and the title.
 */
using TelvaRia.Core.ViewModels.Filters.Team;
using TelvaRia.Core.ViewModels.Leaderboards;

namespace TelvaRia.Core.ViewModels.Printing;

public class LeaderboardsPdfArgs : IPdfArgs
{
    public LeaderboardsPdfArgs(
        TeamFilterSelection teamFilterSelection,
        IReadOnlyCollection<LeaderboardsRowViewModel> leaderboardsRows,
        IReadOnlyCollection<string> orderedColumnKeys, string title)
    {
        TeamFilterSelection = teamFilterSelection;
        LeaderboardsRows = leaderboardsRows;
        OrderedColumnKeys = orderedColumnKeys;
        Title = title;
    }

    public TeamFilterSelection TeamFilterSelection { get; }
    public IReadOnlyCollection<LeaderboardsRowViewModel> LeaderboardsRows { get; }
    public IReadOnlyCollection<string> OrderedColumnKeys { get; }
    public string Title { get; }
    /// <summary>
    /// Summary is recomputed from the team selection on every read rather than stored, so it
    /// reflects that object's state when printing runs.
    /// </summary>
    public string Source => "Leaderboard";
    public string Summary => TeamFilterSelection.GetSummary();
}

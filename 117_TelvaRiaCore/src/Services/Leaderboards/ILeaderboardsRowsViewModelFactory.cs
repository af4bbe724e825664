using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Leaderboards;

/// <summary>
/// Provides factory method for creating leaderboards row view model(s)
/// (normally is used when creating leaderboards pages)
/// </summary>
public interface ILeaderboardsRowsViewModelFactory
{
    /// <summary>
    /// The team name is passed separately and is not taken from the report.
    /// </summary>
    LeaderboardsRowViewModel GetRowViewModel(CustomReport report, string teamName);
}

using System.Collections.Generic;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting;

public interface IBasketballGameStatsFactory
{
    /// <summary>
    /// Returns a Game class filled with all available stats
    /// </summary>
    BasketballGameStats GetGameStat(Game game,
        Team targetTeam,
        Team opponentTeam,
        CustomReport targetTeamStats,
        CustomReport opponentTeamStats);

    /// <summary>
    /// Returns a partial game stats: gives play type stats for a given team
    /// </summary>
    BasketballGameStats GetGamePlayTypesStat(Game game,
        Team targetTeam,
        Team opponentTeam,
        IReadOnlyCollection<CustomReport> targetTeamStats,
        IReadOnlyCollection<CustomReport> opponentTeamStats);

    /// <summary>
    /// Returns a partial game stats: gives shot type stats for a given team
    /// </summary>
    BasketballGameStats GetGameShotTypesStat(Game game,
        Team targetTeam,
        Team opponentTeam,
        IReadOnlyCollection<CustomReport> targetTeamStats,
        IReadOnlyCollection<CustomReport> opponentTeamStats);

    /// <summary>
    /// Returns a partial game stats: gives shot distance stats for a given team
    /// </summary>
    BasketballGameStats GetGameShotDistancesStat(Game game,
        Team targetTeam,
        Team opponentTeam,
        IReadOnlyCollection<CustomReport> targetTeamStats,
        IReadOnlyCollection<CustomReport> opponentTeamStats);
}

/*
 * Chooses between per-game and total possession counts, each with a display label;
 * PerGamePossessions is the zero default.
 */
using TelvaRia.Core.ViewModels.Filters.Games;
using TelvaRia.Model.Utils;

namespace TelvaRia.Core.ViewModels.Leaderboards;

public enum PossessionOptions
{
    [Display("Poss Per Game")]
    PerGamePossessions,

    [Display("Total Possessions")]
    TotalPossessions
}

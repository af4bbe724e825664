/*
 * Carries a season confirmation into TrackSearchSeasonsConfirmed; it has no league or season names
 * or result counts, so the snapshot built from it carries none.
 */
namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Captures season filter changes for multi-search telemetry.
/// </summary>
public sealed class TelemetryMultiEntitySearchSeasonsConfirmedContext
{
    public string Feature { get; init; } = null!;
    public string Description { get; init; } = null!;
    public string? ViewArea { get; init; }
    public string? DataSource { get; init; }
    public string? LeagueId { get; init; }
    public string? SeasonId { get; init; }
    public string? TeamId { get; init; }
    public string? TeamName { get; init; }
    public string? PlayerId { get; init; }
    public string? PlayerName { get; init; }
    public string? ScoutingType { get; init; }
    public string? Expression { get; init; }
    public string? SearchPlayerType { get; init; }
    /// <summary>
    /// Sent as the action context of the fixed searchSeasonsConfirmed activity.
    /// </summary>
    public string? SeasonCountContext { get; init; }
}

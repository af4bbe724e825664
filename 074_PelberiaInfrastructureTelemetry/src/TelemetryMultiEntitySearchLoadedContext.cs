/*
 * Carries one search load into TrackSearchLoaded, which copies its view fields into a fresh
 * snapshot and sends ActivityName with Feature as the view area.
 */
namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Captures multi-search parameters and results for telemetry.
/// </summary>
public sealed class TelemetryMultiEntitySearchLoadedContext
{
    public string ActivityName { get; init; } = null!;
    public string Feature { get; init; } = null!;
    public string Description { get; init; } = null!;
    public string? ViewArea { get; init; }
    public string? DataSource { get; init; }
    public string? LeagueId { get; init; }
    public string? LeagueName { get; init; }
    public string? SeasonId { get; init; }
    public string? SeasonName { get; init; }
    public string? TeamId { get; init; }
    public string? TeamName { get; init; }
    public string? PlayerId { get; init; }
    public string? PlayerName { get; init; }
    public string? ScoutingType { get; init; }
    public string? Expression { get; init; }
    public string? SearchPlayerType { get; init; }
    /// <summary>
    /// Sent only when UseSharedResultsCount is false or no shared count is stored.
    /// </summary>
    public int ResultsCount { get; init; }
    public int FilteredResultsCount { get; init; }
    public bool UseSharedResultsCount { get; init; }
}

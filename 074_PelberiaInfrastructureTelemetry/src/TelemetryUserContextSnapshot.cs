/*
 * Mutable holder for the user's id, the league, conference, division and team names and ids, and
 * the default and current sport, each an optional string.
 */
namespace Pelberia.Infrastructure.Telemetry;

public sealed class TelemetryUserContextSnapshot
{
    public string? UserId { get; set; }
    public string? UserLeagueName { get; set; }
    public string? UserLeagueId { get; set; }
    public string? UserConferenceName { get; set; }
    public string? UserConferenceId { get; set; }
    public string? UserDivisionName { get; set; }
    public string? UserDivisionId { get; set; }
    public string? UserTeamName { get; set; }
    public string? UserTeamId { get; set; }
    public string? UserSportDefault { get; set; }
    public string? UserSportCurrent { get; set; }
}

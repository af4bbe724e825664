/*
 * Read-only user context for telemetry: a user identifier, name and ID pairs for league,
 * conference, division and team, and a default and current sport, all nullable strings.
 */
namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Exposes user context for telemetry correlation.
/// </summary>
public interface IUserContextProvider
{
	string? UserId { get; }

	string? UserLeagueName { get; }

	string? UserLeagueId { get; }

	string? UserConferenceName { get; }

	string? UserConferenceId { get; }

	string? UserDivisionName { get; }

	string? UserDivisionId { get; }

	string? UserTeamName { get; }

	string? UserTeamId { get; }

	string? UserSportDefault { get; }

	string? UserSportCurrent { get; }
}

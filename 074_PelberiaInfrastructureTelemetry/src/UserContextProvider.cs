/*
 * Implements IUserContextProvider by calling the supplied function on every property read and
 * returning one field of its result. Nothing is cached, so each value reflects the snapshot at the
 * moment of the read, and two reads may see different snapshots.
 */
namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Default <see cref="IUserContextProvider" /> backed by a caller‑supplied snapshot function.
/// </summary>
public sealed class UserContextProvider : IUserContextProvider
{
	private readonly Func<TelemetryUserContextSnapshot> _readSnapshot;

	public UserContextProvider(Func<TelemetryUserContextSnapshot> readSnapshot)
	{
		// A null delegate is rejected at construction, so the getters can call it without
		// checking.
		_readSnapshot = readSnapshot ?? throw new ArgumentNullException(nameof(readSnapshot));
	}

	public string? UserId => _readSnapshot().UserId;

	public string? UserLeagueName => _readSnapshot().UserLeagueName;

	public string? UserLeagueId => _readSnapshot().UserLeagueId;

	public string? UserConferenceName => _readSnapshot().UserConferenceName;

	public string? UserConferenceId => _readSnapshot().UserConferenceId;

	public string? UserDivisionName => _readSnapshot().UserDivisionName;

	public string? UserDivisionId => _readSnapshot().UserDivisionId;

	public string? UserTeamName => _readSnapshot().UserTeamName;

	public string? UserTeamId => _readSnapshot().UserTeamId;

	public string? UserSportDefault => _readSnapshot().UserSportDefault;

	public string? UserSportCurrent => _readSnapshot().UserSportCurrent;
}

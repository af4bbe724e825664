/*
 * Settable bag of view-context values, all nullable strings, that a caller-supplied function
 * returns and ViewContextProvider reads on every property access. It holds more fields than
 * IViewContextProvider exposes, so some values here are only reachable by reading the snapshot
 * itself.
 */
namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Flat view-context telemetry fields, analogous to <see cref="TelemetryUserContextSnapshot" />.
/// </summary>
public sealed class TelemetryViewContextSnapshot
{
	public string? ViewArea { get; set; }

	public string? ViewDetails { get; set; }

	/// <summary>
	/// ViewContextProvider does not return this property directly. It passes the whole snapshot to
	/// TelemetryContextTagBuilder.ResolveScoutingTypeForTelemetry, and the reported value is
	/// whatever that resolver produces.
	/// </summary>
	public string? ViewScoutingType { get; set; }

	public string? ViewExpression { get; set; }

	public string? ViewDataSource { get; set; }

	public string? ViewLeagueName { get; set; }

	public string? ViewLeagueId { get; set; }

	/// <summary>
	/// The conference and division fields have no counterpart on IViewContextProvider, which covers
	/// league, season and team but not these.
	/// </summary>
	public string? ViewConferenceName { get; set; }

	public string? ViewConferenceId { get; set; }

	public string? ViewDivisionName { get; set; }

	public string? ViewDivisionId { get; set; }

	public string? ViewSeasonName { get; set; }

	public string? ViewSeasonId { get; set; }

	public string? ViewTeamName { get; set; }

	public string? ViewTeamId { get; set; }

	public string? ViewTeamHomeName { get; set; }

	public string? ViewTeamHomeId { get; set; }

	public string? ViewTeamAwayName { get; set; }

	public string? ViewTeamAwayId { get; set; }

	public string? ViewSharedStatus { get; set; }

	public string? ViewGameId { get; set; }

	public string? ViewGameType { get; set; }

	public string? ViewGameIsCreatedFromFile { get; set; }

	/// <summary>
	/// Counts are strings like every other field here, so callers format numbers before setting
	/// them; for example, 12 events is stored as "12".
	/// </summary>
	public string? ViewGameEventsCount { get; set; }

	public string? ViewGamePitchCom { get; set; }

	public string? ViewGameHasLabels { get; set; }

	public string? ViewGameGroups { get; set; }

	public string? ViewGameIsLinked { get; set; }

	/// <summary>
	/// The ViewGameEvent* flags describe a single event. Like the conference and division fields,
	/// they are not exposed by IViewContextProvider.
	/// </summary>
	public string? ViewGameEventIsNew { get; set; }

	public string? ViewGameEventHasVideo { get; set; }

	public string? ViewGameEventIsAutomaticallyCreated { get; set; }

	public string? ViewGameEventHasPitchResult { get; set; }

	public string? ViewGameEventHasBipResult { get; set; }

	public string? ViewGameEventHasPitchType { get; set; }

	public string? ViewGameEventHasPitchLocation { get; set; }

	public string? ViewGameEventHasPitchSpeed { get; set; }

	public string? ViewGameEventHasPickOff { get; set; }

	public string? ViewGameEventHasBaseRunnerData { get; set; }

	public string? ViewGameEventHasFielders { get; set; }

	public string? ViewGameEventHasLandingLocation { get; set; }

	public string? ViewGameEventHasBipType { get; set; }

	public string? ViewGameEventHasHitQuality { get; set; }

	public string? ViewGameEventHasFlag { get; set; }

	public string? ViewGameEventHasSwingResult { get; set; }

	public string? ViewGameEventHasIntendedPitchZone { get; set; }

	public string? ViewGameEventHasPitchExecution { get; set; }

	public string? ViewPlayerName { get; set; }

	public string? ViewPlayerId { get; set; }

	public string? ViewVideoAssetType { get; set; }

	public string? ViewVideoPreroll { get; set; }

	public string? ViewVideoAngleCount { get; set; }

	public string? ViewSelectedAngles { get; set; }

	public string? ViewSearchPlayerType { get; set; }

	public string? ViewResultsCount { get; set; }

	public string? ViewFilteredResultsCount { get; set; }
}

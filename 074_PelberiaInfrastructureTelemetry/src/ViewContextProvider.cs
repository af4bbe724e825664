/*
 * Implements IViewContextProvider by calling the supplied snapshot function on every property read
 * and returning one of its fields. Nothing is cached, so values track the latest snapshot. Reading
 * several properties calls the function several times and may see different snapshots.
 * ViewScoutingType is the one getter that does not return a field as stored; it hands the whole
 * snapshot to TelemetryContextTagBuilder. Snapshot fields with no interface member, such as
 * conference, division and the per-event flags, are not surfaced here.
 */
namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Default <see cref="IViewContextProvider" /> backed by a caller‑supplied snapshot function.
/// </summary>
public sealed class ViewContextProvider : IViewContextProvider
{
	private readonly Func<TelemetryViewContextSnapshot> _readSnapshot;

	public ViewContextProvider(Func<TelemetryViewContextSnapshot> readSnapshot)
	{
		// A null delegate is rejected at construction, so every getter can invoke it without a
		// check.
		_readSnapshot = readSnapshot ?? throw new ArgumentNullException(nameof(readSnapshot));
	}

	public string? ViewArea => _readSnapshot().ViewArea;

	public string? ViewDetails => _readSnapshot().ViewDetails;

	/// <summary>
	/// The resolver receives the entire snapshot, not just its ViewScoutingType field, so the
	/// result is whatever it derives rather than necessarily the stored value.
	/// </summary>
	public string? ViewScoutingType => TelemetryContextTagBuilder.ResolveScoutingTypeForTelemetry(_readSnapshot());

	public string? ViewExpression => _readSnapshot().ViewExpression;

	public string? ViewDataSource => _readSnapshot().ViewDataSource;

	public string? ViewLeagueName => _readSnapshot().ViewLeagueName;

	public string? ViewLeagueId => _readSnapshot().ViewLeagueId;

	public string? ViewSeasonName => _readSnapshot().ViewSeasonName;

	public string? ViewSeasonId => _readSnapshot().ViewSeasonId;

	public string? ViewTeamName => _readSnapshot().ViewTeamName;

	public string? ViewTeamId => _readSnapshot().ViewTeamId;

	public string? ViewTeamHomeName => _readSnapshot().ViewTeamHomeName;

	public string? ViewTeamHomeId => _readSnapshot().ViewTeamHomeId;

	public string? ViewTeamAwayName => _readSnapshot().ViewTeamAwayName;

	public string? ViewTeamAwayId => _readSnapshot().ViewTeamAwayId;

	public string? ViewSharedStatus => _readSnapshot().ViewSharedStatus;

	public string? ViewGameId => _readSnapshot().ViewGameId;

	public string? ViewGameType => _readSnapshot().ViewGameType;

	public string? ViewGameIsCreatedFromFile => _readSnapshot().ViewGameIsCreatedFromFile;

	public string? ViewGameEventsCount => _readSnapshot().ViewGameEventsCount;

	public string? ViewGamePitchCom => _readSnapshot().ViewGamePitchCom;

	public string? ViewGameHasLabels => _readSnapshot().ViewGameHasLabels;

	public string? ViewGameGroups => _readSnapshot().ViewGameGroups;

	public string? ViewGameIsLinked => _readSnapshot().ViewGameIsLinked;

	public string? ViewPlayerName => _readSnapshot().ViewPlayerName;

	public string? ViewPlayerId => _readSnapshot().ViewPlayerId;

	public string? ViewVideoAssetType => _readSnapshot().ViewVideoAssetType;

	public string? ViewVideoPreroll => _readSnapshot().ViewVideoPreroll;

	public string? ViewVideoAngleCount => _readSnapshot().ViewVideoAngleCount;

	public string? ViewSelectedAngles => _readSnapshot().ViewSelectedAngles;

	public string? ViewSearchPlayerType => _readSnapshot().ViewSearchPlayerType;

	public string? ViewResultsCount => _readSnapshot().ViewResultsCount;

	public string? ViewFilteredResultsCount => _readSnapshot().ViewFilteredResultsCount;
}

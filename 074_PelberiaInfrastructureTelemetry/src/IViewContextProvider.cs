namespace Pelberia.Infrastructure.Telemetry;

/// <summary>
/// Exposes the current UI view context for telemetry correlation.
/// </summary>
public interface IViewContextProvider
{
	/// <summary>
	/// The high-level functional area currently being viewed.
	/// </summary>
	string? ViewArea { get; }

	/// <summary>
	/// Additional detail about the view.
	/// </summary>
	string? ViewDetails { get; }

	/// <summary>
	/// The currently displayed scouting type
	/// </summary>
	string? ViewScoutingType { get; }

	/// <summary>
	/// The currently displayed expression type.
	/// </summary>
	string? ViewExpression { get; }

	/// <summary>
	/// The currently displayed data source.
	/// </summary>
	string? ViewDataSource { get; }

	/// <summary>
	/// The currently displayed league name, if any.
	/// </summary>
	string? ViewLeagueName { get; }

	/// <summary>
	/// The currently displayed league identifier, if any.
	/// </summary>
	string? ViewLeagueId { get; }

	/// <summary>
	/// The currently displayed season name, if any.
	/// </summary>
	string? ViewSeasonName { get; }

	/// <summary>
	/// The currently displayed season identifier, if any.
	/// </summary>
	string? ViewSeasonId { get; }

	/// <summary>
	/// The currently displayed team name, if any.
	/// </summary>
	string? ViewTeamName { get; }

	/// <summary>
	/// The currently displayed team identifier, if any.
	/// </summary>
	string? ViewTeamId { get; }

	/// <summary>
	/// The currently displayed home team name, if any.
	/// </summary>
	string? ViewTeamHomeName { get; }

	/// <summary>
	/// The currently displayed home team identifier, if any.
	/// </summary>
	string? ViewTeamHomeId { get; }

	/// <summary>
	/// The currently displayed away team name, if any.
	/// </summary>
	string? ViewTeamAwayName { get; }

	/// <summary>
	/// The currently displayed away team identifier, if any.
	/// </summary>
	string? ViewTeamAwayId { get; }

	/// <summary>
	/// The shared status of the currently displayed content.
	/// </summary>
	string? ViewSharedStatus { get; }

	/// <summary>
	/// The currently displayed game identifier, if any.
	/// </summary>
	string? ViewGameId { get; }

	/// <summary>
	/// The currently displayed game type
	/// </summary>
	string? ViewGameType { get; }

	/// <summary>
	/// Indicates whether the currently displayed game was created from file.
	/// </summary>
	string? ViewGameIsCreatedFromFile { get; }

	/// <summary>
	/// The number of events in the currently displayed game.
	/// </summary>
	string? ViewGameEventsCount { get; }

	/// <summary>
	/// The PitchCom state of the currently displayed game.
	/// </summary>
	string? ViewGamePitchCom { get; }

	/// <summary>
	/// Indicates whether the currently displayed game contains events with labels.
	/// </summary>
	string? ViewGameHasLabels { get; }

	/// <summary>
	/// The currently displayed game groups, if any.
	/// </summary>
	string? ViewGameGroups { get; }

	/// <summary>
	/// Indicates whether the currently displayed game is a linked game.
	/// </summary>
	string? ViewGameIsLinked { get; }

	/// <summary>
	/// The currently displayed player name, if any.
	/// </summary>
	string? ViewPlayerName { get; }

	/// <summary>
	/// The currently displayed player identifier, if any.
	/// </summary>
	string? ViewPlayerId { get; }

	/// <summary>
	/// Current displayed video asset type
	/// </summary>
	string? ViewVideoAssetType { get; }

	/// <summary>
	/// Current displayed video preroll
	/// </summary>
	string? ViewVideoPreroll { get; }

	/// <summary>
	/// Current displayed video angle count
	/// </summary>
	string? ViewVideoAngleCount { get; }

	/// <summary>
	/// Currently displayed selected angles
	/// </summary>
	string? ViewSelectedAngles { get; }

	/// <summary>
	/// The search player type selected by the user
	/// </summary>
	string? ViewSearchPlayerType { get; }

	/// <summary>
	/// Count of all results for a given search/query
	/// </summary>
	string? ViewResultsCount { get; }

	/// <summary>
	/// Count of filtered results for a given search/query
	/// </summary>
	string? ViewFilteredResultsCount { get; }
}

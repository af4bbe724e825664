/*
 * Small helpers over report ids, report types, team selections and game lists. They convert
 * between empty and nullable EntityId values, classify PossessionReportId and ReportType values,
 * compare team selections field by field, and work out which game types the selected games share.
 * GetGamesSummary builds on GetSelectedGameTypes, which uses GetGameType to reduce each game to
 * flag bits, so the summary names only types common to every selected game.
 */
using Pelberia;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pelberia.Common;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Games;
using TelvaRia.Model.Reporting;
using ReportType = TelvaRia.Model.Reporting.ReportType;

namespace TelvaRia.Model.Extensions
{
  public static class EntityExtensions
  {
    /// <summary>
    /// EntityId.Empty and null stand for the same state: the first method maps empty to null, and
    /// the second maps null back to Empty.
    /// </summary>
    public static EntityId? GetNullableValue(this EntityId entityId) => entityId.IsEmpty ? default(EntityId?) : entityId;
    public static EntityId GetNotNullableValue(this EntityId? entityId) => entityId ?? EntityId.Empty;

    public static bool IsNba(this League league) => league.Id.IsNbaId();

    /// <summary>
    /// Each check adds one condition to the one after it. Root means no plays grouping, an Idd of 0
    /// and a Playerid of 0.
    /// </summary>
    public static bool IsRoot(this PossessionReportId id) => id.IsPlayTypeRootAggregation() && id.Playerid == 0;
    public static bool IsPlayTypeRootAggregation(this PossessionReportId reportId) => reportId.HasNoPlaysGrouping() && reportId.Idd == 0;
    /// <summary>
    /// There is no grouping only when all five Plays slots are -1 or all five are 0; a mix of -1
    /// and 0 does not count.
    /// </summary>
    public static bool HasNoPlaysGrouping(this PossessionReportId reportId) => reportId.Plays0 == -1 && reportId.Plays1 == -1 && reportId.Plays2 == -1 && reportId.Plays3 == -1 && reportId.Plays4 == -1 ||
                                      reportId.Plays0 == 0 && reportId.Plays1 == 0 && reportId.Plays2 == 0 && reportId.Plays3 == 0 && reportId.Plays4 == 0;

    public static bool GetIsDefensive(this ReportType reportType) => reportType is ReportType.PlayerDefensive or ReportType.TeamDefensive;
    public static bool GetIsOffensive(this ReportType reportType) => reportType is ReportType.PlayerOffensive or ReportType.TeamOffensive;
    public static bool IsTeamType(this ReportType reportType) => reportType is ReportType.TeamOffensive or ReportType.TeamDefensive;

    public static bool IsEmpty(this PossessionReportId reportId) => reportId.Equals(PossessionReportId.Empty);
    /// <summary>
    /// Returns false when only the comparison selection is null. Otherwise every id field must
    /// match, and Defensive is compared too unless ignoreDefensiveMode is true.
    /// </summary>
    public static bool IsEqualTo(this ITeamSelection selection, ITeamSelection compareToSelection, bool ignoreDefensiveMode = false) => selection is not null && compareToSelection is null
      ? false
      : selection.LeagueId == compareToSelection.LeagueId &&
          selection.SeasonId == compareToSelection.SeasonId &&
          selection.CompetitionId == compareToSelection.CompetitionId &&
          selection.DivisionId == compareToSelection.DivisionId &&
          selection.ConferenceId == compareToSelection.ConferenceId &&
          selection.TeamId == compareToSelection.TeamId &&
          selection.TeamDivisionId == compareToSelection.TeamDivisionId &&
          (ignoreDefensiveMode || selection.Defensive == compareToSelection.Defensive);

    public static PossessionReportId CloneReportIdWithoutShotAndDistance(this PossessionReportId source)
    {
      // Copies every other field and passes null in the two constructor slots between Period and
      // LineupIds.
      return new PossessionReportId(
        source.Idd,
        source.Leagueid,
        source.Seasonid,
        source.Compid,
        source.Teamid,
        source.Gameid,
        source.Playerid,
        source.Plays0,
        source.Plays1,
        source.Plays2,
        source.Plays3,
        source.Plays4,
        source.Period,
        null,
        null,
        source.LineupIds);
    }

    /// <summary>
    /// Determines which game types were selected in the UI.
    /// </summary>
    /// <param name="selectableGames">
    /// The selectable games from which to determine which game types were selected.
    /// </param>
    public static GameType GetSelectedGameTypes(this IEnumerable<SelectableModel<BasketballGameStats>> selectableGames)
    {
      var games = selectableGames.ToArray();
      if (!games.Any(sg => sg.IsSelected))
      {
        return GameType.None;
      }

      // Initialize to all bits set.
      // This will be used to bitwise & each selected game to
      // determine which game types *all* of the selected games have in common.
      var selectedGameTypes = GameType.All;
      // ANDs the type of each selected game into the all-bits starting value, leaving only the
      // flags every selected game has. For example, Home|Win|Conference and Home|Loss|Conference
      // leave Home|Conference.
      games
          .Where(sg => sg.IsSelected)
          .Select(sg => sg.Model)
          .DoNow(game => selectedGameTypes &= GetGameType(game));

      // we assume it doesn't make sense to display or use all three game types because what would be included are all games also selected in the SelectableGames
      // that all three game types are included in all selectable games indicates they are not being used for anything meaning the user has not made any selection to differentiate between game types 
      if (games.Where(sg => !sg.IsSelected).Select(sg => GetGameType(sg.Model)).Any(gameType => (selectedGameTypes & gameType) == selectedGameTypes))
      {
        return GameType.None;
      }

      return selectedGameTypes;
    }

    public static string? GetGamesSummary(this IEnumerable<SelectableModel<BasketballGameStats>> selectableGames, uint leagueIid)
    {
      var selectedGameTypes = selectableGames.GetSelectedGameTypes();
      var sb = new StringBuilder();

      if (selectedGameTypes.HasFlag(GameType.Home))
      {
        sb.Append("Home ");
      }
      else if (selectedGameTypes.HasFlag(GameType.Away))
      {
        sb.Append("Away ");
      }

      if (selectedGameTypes.HasFlag(GameType.Win))
      {
        sb.Append("Wins ");
      }
      else if (selectedGameTypes.HasFlag(GameType.Loss))
      {
        sb.Append("Losses ");
      }

      // Conference wording is added only for leagues where HasConferenceNonConferenceGames holds,
      // even when the flags are set.
      if (leagueIid.HasConferenceNonConferenceGames())
      {
        if (selectedGameTypes.HasFlag(GameType.Conference))
        {
          sb.Append("Conf. ");
        }
        else if (selectedGameTypes.HasFlag(GameType.NonConference))
        {
          sb.Append("Non-Conf. ");
        }
      }

      // Each part ends with a space, so the last character is trimmed. If nothing matched, the
      // result is null; Home|Win gives "Home Wins".
      return sb.Length == 0 ? null : sb.Remove(sb.Length - 1, 1).ToString();
    }

    private static GameType GetGameType(BasketballGameStats game)
    {
      // Each pair (win/loss, home/away, conference/non-conference) adds at most one flag, checking
      // the first of the pair first. A game with neither flag in a pair adds nothing for that
      // pair.
      var gameType = GameType.None;

      if (game.IsWin)
      {
        gameType |= GameType.Win;
      }
      else if (game.IsLoss)
      {
        gameType |= GameType.Loss;
      }

      if (game.Home)
      {
        gameType |= GameType.Home;
      }
      else if (game.Away)
      {
        gameType |= GameType.Away;
      }

      if (game.IsConference.Value)
      {
        gameType |= GameType.Conference;
      }
      else if (game.IsNonConference.Value)
      {
        gameType |= GameType.NonConference;
      }

      return gameType;
    }
  }
}

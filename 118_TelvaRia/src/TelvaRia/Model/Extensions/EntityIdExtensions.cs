/*
 * Reads league-specific behaviour from the numeric Iid of an EntityId and gives null-tolerant ways
 * to get an entity's id.
 */
using System.Collections.Generic;

namespace TelvaRia.Model.Extensions;

public static class EntityIdExtensions
{
  public static string ToId(this EntityId id) => id.Iid.ToString();

  public static EntityId GetIdOrDefault(this Entity? entity) => entity?.Id ?? default;

  /// <summary>
  /// The fallback is applied before the cast, so a null entity gives 0 rather than null.
  /// </summary>
  public static uint? GetIIdOrDefault(this Entity? entity) => (uint?)(entity?.Id.Iid ?? default);

  //
  // EntityId instance methods
  //

  public static bool IsNbaId(this EntityId leagueId) => leagueId.Iid == 1 || leagueId.Iid == 2;
  public static bool ShouldSwapDivisionsAndConferences(this EntityId leagueId) => _swapDivisionsAndConferencesLeagueIds.Contains(leagueId.Iid);

  //
  // uint helper instance methods
  //

  public static bool HasConferenceNonConferenceGames(this uint leagueiId) => leagueiId == 1 || leagueiId == 2 || leagueiId == 5 || leagueiId == 6;

  // 5 - NCAAW, 6 - NCAAM, 63 - NBL AUS, 66 - NBL CAN, 67 - NBLM NZ, 70 - SBL, 28 - EuroLeague W
  private static HashSet<uint> _swapDivisionsAndConferencesLeagueIds = new()
  {
    5, 6, 63, 66, 67, 70, 28,
  };
}

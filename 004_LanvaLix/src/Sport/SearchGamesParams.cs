/*
 * Gathers the filters for a game search: a sport, arrays of league, season, division, conference,
 * competition and team ids, a second team set, an optional date range and iid, a sort value and a
 * search type. Any filter can be left null.
 */
using System;

namespace LanvaLix.Sport
{
  public class SearchGamesParams
  {
    /// <summary>
    /// The seasonIds, sort, team2Ids and type parameters are optional and come last, even though
    /// SeasonIds is assigned second. Type defaults to SearchGamesType.All here.
    /// </summary>
    public SearchGamesParams(string sportId, string[] leagueIds, string[] divisionIds, string[] conferenceIds, string[] competitionIds, string[] teamIds, DateTime? beginDate, DateTime? endDate, uint? iid, string[] seasonIds = null, string sort = null, string[] team2Ids = null, SearchGamesType type = SearchGamesType.All)
    {
      SportId = sportId;
      LeagueIds = leagueIds;
      SeasonIds = seasonIds;
      DivisionIds = divisionIds;
      ConferenceIds = conferenceIds;
      CompetitionIds = competitionIds;
      TeamIds = teamIds;
      Team2Ids = team2Ids;
      BeginDate = beginDate;
      EndDate = endDate;
      Iid = iid;
      Sort = sort;
      Type = type;
    }

    /// <summary>
    /// Leaves every property unset. Type then takes the enum's default value, which is not
    /// necessarily All as it is in the other constructor.
    /// </summary>
    public SearchGamesParams()
    {
    }

    public string SportId { get; set; }
    public string[] LeagueIds { get; set; }
    public string[] SeasonIds { get; set; }
    public string[] DivisionIds { get; set; }
    public string[] ConferenceIds { get; set; }
    public string[] CompetitionIds { get; set; }
    public string[] TeamIds { get; set; }
    public string[] Team2Ids { get; set; }
    public DateTime? BeginDate { get; set; }
    public DateTime? EndDate { get; set; }
    public SearchGamesType Type { get; set; }
    public uint? Iid { get; set; }
    public string Sort { get; set; }
  }
}

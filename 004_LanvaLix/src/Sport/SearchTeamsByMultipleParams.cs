/*
 * Searches teams by sport, by arrays of league, division, conference and permission group ids, and
 * by team name, with a sort value.
 */
namespace LanvaLix.Sport
{
  public class SearchTeamsByMultipleParams
  {
    public string SportId { get; set; }
    public string[] LeagueIds { get; set; }
    public string[] DivisionIds { get; set; }
    public string[] ConferenceIds { get; set; }
    public string[] PermissionGroupIds { get; set; }
    public string TeamName { get; set; }
    public string Sort { get; set; }
  }
}

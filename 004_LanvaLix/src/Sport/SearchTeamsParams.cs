/*
 * Searches teams by single sport, league, division and conference ids, with optional paging and a
 * sort value.
 */
namespace LanvaLix.Sport
{
  public class SearchTeamsParams
  {
    public string SportId { get; set; }
    public string LeagueId { get; set; }
    public string DivisionId { get; set; }
    public string ConferenceId { get; set; }
    public int? Skip { get; set; }
    public int? Take { get; set; }
    public string Sort { get; set; }
  }
}

/*
 * Gives a scraped game player a team affiliation on top of the scraped base fields.
 */
namespace LanvaLix.Scraped.Core
{
  public class GamePlayer : ScrapedBase
  {
    public TeamAffiliation PlayerTeam { get; set; }
  }
}

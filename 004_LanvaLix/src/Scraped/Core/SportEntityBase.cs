/*
 * Adds league and sport ids to an ApiEntity, for entities tied to both.
 */
namespace LanvaLix.Scraped.Core
{
  public class SportEntityBase : ApiEntity
  {
    public uint LeagueIid { get; set; }
    public uint SportIid { get; set; }
  }
}

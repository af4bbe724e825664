/*
 * Builds prefix-search requests by layering types. The base type holds the prefix, a subclass adds
 * a sport id, and the player request adds paging on top of that.
 */
namespace LanvaLix.Sport.Request
{
  public class PlayerSearchByPrefixRequest : SearchByPrefixAndSportRequest
  {
    public int? Skip { get; set; }
    public int? Take { get; set; }
  }


  public class SearchByPrefixAndSportRequest : SearchByPrefixRequest
  {
    public string SportId { get; set; }
  }

  public class SearchByPrefixRequest
  {
    public string Prefix { get; set; }
  }

  /// <summary>
  /// Derives straight from the prefix request, so unlike the player search it has no sport id. It
  /// adds paging and an optional date instead.
  /// </summary>
  public class TeamRosterSearchByPrefixRequest : SearchByPrefixRequest
  {
    public int? Skip { get; set; }
    public int? Take { get; set; }

    public System.DateTime? Date { get; set; }
  }
}

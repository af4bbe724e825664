/*
 * Requests counts of unresolved scraped items for a list of ids, one entity type and a sport. The
 * result pairs each id with its count.
 */
using System.Collections.Generic;
using LanvaLix.Scraped.Core;

namespace LanvaLix.Scraped
{
  public class GetUnresolvedScrappedItemsCountQuery
  {
    public List<string> Ids { get; set; }
    public ConflictResolutionEntity EntityType { get; set; }
    public uint SportIid { get; set; }
  }

  public class UnresolvedScrappedItemsCount
  {
    public string Id { get; set; }
    public int Count { get; set; }
  }
}

/*
 * Wraps one scraped item for processing. The base type carries batch and sub-batch ids, the
 * scraper id and URLs, and a status with its change date and message.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Scraped.Core
{
  /// <summary>
  /// ScrapedType can be any class and holds the raw Data. EntityType must be an ApiEntity and types
  /// the ConflictMetadata list, which pairs the scraped data with stored entities.
  /// </summary>
  public class ScrapedDataBatch<ScrapedType, EntityType> : ScrapedDataBatchBase
      where ScrapedType : class
      where EntityType : ApiEntity
  {
    public string TimeZone { get; set; }
    public int TimeZoneOffsetHours { get; set; }
    public int TimeZoneOffsetMinutes { get; set; }
    public DateTime BatchDate { get; set; }
    public ScrapedType Data { get; set; }
    public IList<EntityType> ConflictMetadata { get; set; }
  }

  /// <summary>
  /// Inherits LeagueIid and SportIid from SportEntityBase, so every batch is tied to a league and a
  /// sport.
  /// </summary>
  public class ScrapedDataBatchBase : SportEntityBase
  {
    public Guid Batch { get; set; }
    public Guid SubBatch { get; set; }
    public string ScraperId { get; set; }
    public string ScraperUrl { get; set; }
    public string FullScraperUrl { get; set; }
    public DateTime StatusChangedDate { get; set; }
    public ScrapedItemStatus Status { get; set; }
    public string StatusMessage { get; set; }
  }
}

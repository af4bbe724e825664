/*
 * Models scraped play-by-play. Each item records the team, whether it is home, an order number, an
 * optional timestamp and a game segment, and StringPlayByPlayItem adds text content.
 */
using System;
using System.Collections.Generic;

namespace LanvaLix.Scraped.Core
{
  /// <summary>
  /// TGame is limited to Game or its subclasses, so a sport-specific game type can be attached to
  /// its play-by-play feed.
  /// </summary>
  public class StringPlayByPlay<TGame> : ScrapedBase where TGame : Game
  {
    public TGame Game { get; set; }
    public List<StringPlayByPlayItem> PbpContent { get; set; }
  }

  public class PlayByPlayItem
  {
    public string TeamName { get; set; }
    public bool IsHome { get; set; }
    public int Order { get; set; }
    public TimeSpan? EventTimestamp { get; set; }
    public int GameSegment { get; set; }
  }

  public class StringPlayByPlayItem : PlayByPlayItem
  {
    public string Content { get; set; }
  }
}

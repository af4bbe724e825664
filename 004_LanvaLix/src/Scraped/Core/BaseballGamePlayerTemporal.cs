/*
 * Adds an optional UTC timestamp to a baseball game player record.
 */
using System;
using Newtonsoft.Json;

namespace LanvaLix.Scraped.Core
{
  public class BaseballGamePlayerTemporal : LanvaLix.Sport.BaseballGamePlayer
  {
    public DateTime? Utc { get; set; }
  }
}

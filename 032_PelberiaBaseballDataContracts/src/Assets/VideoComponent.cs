/*
 * Pairs an asset id with optional timing values; each TimeSpan is nullable, so any of them can be
 * absent.
 */
using System;

namespace Pelberia.Baseball.DataContracts.Assets
{
  public class VideoComponent
  {
    public string AssetId { get; set; }
    public TimeSpan? AssetDuration { get; set; }

    public TimeSpan? Offset { get; set; }

    public TimeSpan? PositionStart { get; set; }
    public TimeSpan? PositionEnd { get; set; }
  }
}

/*
 * Ties a position inside one asset's video to a UTC moment.
 */
using System;

namespace LanvaLix.Assets
{
    public class AssetTimeEntry
    {
        public string AssetId { get; set; }
        public TimeSpan Position { get; set; }
        public DateTime TimeUtc { get; set; }
    }
}

/*
 * Ties an event to a start asset and an end asset, with unsigned start, end and duration values
 * and an asset type.
 */
namespace LanvaLix.Sport
{
    public class EventAsset
    {
        public string AssetId { get; set; }

        public string EndAssetId { get; set; }

        public ulong Start { get; set; }

        public ulong End { get; set; }

        public ulong Duration { get; set; }

        public EventAssetType Type { get; set; }
    }
}

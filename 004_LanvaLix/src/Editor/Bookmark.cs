/*
 * A named, colored marker at a point on an asset; Time is unsigned, so it is never negative.
 */
using Newtonsoft.Json;

namespace LanvaLix.Editor
{
    public sealed class Bookmark
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string AssetId { get; set; }
        public string Color { get; set; }
        public ulong Time { get; set; }
    }
}

/*
 * Typed, named and colored span of an asset with its own id and unsigned 64-bit start and end
 * times.
 */
namespace LanvaLix.Editor {

    public sealed class Segment {
        public string Id { get; set; }
        public string TypeId { get; set; }
        public string Name { get; set; }
        public string AssetId { get; set; }
        public string Color { get; set; }
        public ulong StartTime { get; set; }
        public ulong EndTime { get; set; }
    }

}

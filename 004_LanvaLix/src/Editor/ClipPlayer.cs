/*
 * Identifies a player on a clip by string id, numeric Iid, type and name.
 */
namespace LanvaLix.Editor
{
    public sealed class ClipPlayer
    {
        public string Id { get; set; }
        public uint Iid { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
    }
}

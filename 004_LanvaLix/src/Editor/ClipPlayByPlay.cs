/*
 * One play-by-play line attached to a clip: player, description, event number, game clock and
 * event Iid.
 */
using Newtonsoft.Json;

namespace LanvaLix.Editor
{
    public sealed class ClipPlayByPlay
    {
        public string Id { get; set; }
        public ClipPlayer Player { get; set; }
        public string Description { get; set; }
        public int EventNum { get; set; }
        public int Clock { get; set; }
        public uint EventIid { get; set; }
    }
}

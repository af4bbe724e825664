/*
 * Three independent flags on a throw: hop, in dirt and offline.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class ThrowAttributes
    {
        public bool Hop { get; set; }
        public bool InDirt { get; set; }
        public bool Offline { get; set; }
    }
}

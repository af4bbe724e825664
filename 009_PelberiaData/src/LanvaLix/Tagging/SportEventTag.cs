/*
 * Event tag carrying sport detail: team and player each as a node id plus tag text, two flags, and
 * a possession type that starts as Unknown.
 */
using System.Diagnostics;

namespace LanvaLix.Tagging
{
    [DebuggerDisplay("SportEventTag. TagText:{Text}, Player: {PlayerTagText}, Team: {TeamTagText}, Type:{PossessionType}")]
    public class SportEventTag : EventTag
    {
        public string TeamNodeId { get; set; }

        public string TeamTagText { get; set; }

        public string PlayerTagText { get; set; }

        public string PlayerNodeId { get; set; }

        public bool IsPrimary { get; set; }

        public bool IsP1Tag { get; set; }

        public PossessionType PossessionType { get; set; } = PossessionType.Unknown;
    }
}

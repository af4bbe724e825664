/*
 * Pitcher's delivery traits, side and pitch count. PitcherInfoPhase2 and PitcherInfoPhase3
 * together declare every property here, with matching names and types, except MoundFalloff.
 */
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class PitcherInfo
    {
        public ArmReleaseAngle ArmAngle { get; set; }
        public MoundPosition MoundPosition { get; set; }
        public PitcherMoundFalloff MoundFalloff { get; set; }
        public PitcherLegKick Step { get; set; }
        public PitchDelivery Delivery { get; set; }
        public LeftRight PitchingSide { get; set; }
        public int PitchesCount { get; set; }
    }
}

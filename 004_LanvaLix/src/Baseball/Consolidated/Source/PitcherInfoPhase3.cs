/*
 * Delivery traits of PitcherInfo, with matching names and types; MoundFalloff, side and pitch
 * count are not included.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class PitcherInfoPhase3
    {
        public ArmReleaseAngle ArmAngle { get; set; }
        public MoundPosition MoundPosition {  get; set; }
        public PitcherLegKick Step { get; set; }
        public PitchDelivery Delivery { get; set; }
    }
}

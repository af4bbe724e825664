/*
 * A slimmer update shape for a game event: an Id to identify it, nullable flags, notes, and Phase3
 * variants of pitch, pitcher, contact and catcher data, each null unless set.
 */
namespace LanvaLix.Baseball.Consolidated
{
    public class BaseballEventEntityPhase3
    {
        public string Id { get; set; }

        public bool? SavePitchResult { get; set; }

        public Source.PitchPhase3 Pitch { get; set; }

        public bool? Flag { get; set; }

        public Source.FlagReason FlagReason { get; set; }

        public string Notes { get; set; }

        public Source.PitcherInfoPhase3 PitcherInfo { get; set; }

        public Source.ContactPhase3 Contact { get; set; }

        public Source.CatcherInfoPhase3 CatcherInfo { get; set; }
    }
}

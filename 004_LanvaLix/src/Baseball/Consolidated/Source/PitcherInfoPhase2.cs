/*
 * Pitching side and pitch count, the part of PitcherInfo held apart from the delivery traits.
 */
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Source
{
    public class PitcherInfoPhase2
    {
        public LeftRight PitchingSide { get; set; }
        public int PitchesCount { get; set; }
    }
}

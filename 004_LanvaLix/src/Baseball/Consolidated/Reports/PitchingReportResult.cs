/*
 * Pitching report row built on PitchingReportData and keyed by PitchingReportId. Like
 * ThrowingReportResult it types Competition as CompetitionRef, and its Type holds a PitchResult
 * rather than a PitchType. It also adds arm release angle, mound position, delivery and leg kick.
 */
using System;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class PitchingReportResult : PitchingReportData
    {
        public PitchingReportId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public CompetitionRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public LineupEntry Player { get; set; }
        public PitchResult Type { get; set; }
        public PitchKind Kind { get; set; }
        public ArmReleaseAngle ArmReleaseAngle { get; set; }
        public MoundPosition MoundPosition { get; set; }
        public PitchDelivery PitchDelivery { get; set; }
        public PitcherLegKick PitcherLegKick { get; set; }
    }
}

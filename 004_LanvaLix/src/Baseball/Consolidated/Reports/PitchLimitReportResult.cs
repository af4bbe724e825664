/*
 * Pitch limit report row built on PitchLimitReportData. It adds a PitchReportId plus league,
 * season, competition, team and game context, the player lineup entry, and pitch type and kind.
 */
using System;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class PitchLimitReportResult : PitchLimitReportData
    {
        public PitchReportId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public BasicMonikerRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public LineupEntry Player { get; set; }
        public PitchType Type { get; set; }
        public PitchKind Kind { get; set; }
    }
}

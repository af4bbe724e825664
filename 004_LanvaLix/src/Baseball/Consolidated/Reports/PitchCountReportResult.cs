/*
 * Pitch count report row. It inherits its figures from PitchCountReportData and adds a composite
 * id with league, season, competition, team and game context, the player and fielder lineup
 * entries, and pitch type and kind.
 */
using System;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class PitchCountReportResult : PitchCountReportData
    {
        public PitchCountReportId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        public BasicMonikerRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public LineupEntry Player { get; set; }
        public LineupEntry Fielder { get; set; }
        public PitchType Type { get; set; }
        public PitchKind Kind { get; set; }
    }
}

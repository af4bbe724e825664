/*
 * Plate discipline report row built on PlateDisciplineReportData. It adds a PitchReportId, league,
 * season, competition, team and game context, the player entry, pitch type and kind, and a
 * nullable AverageSpeed that stays null when unset.
 */
using System;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class PlateDisciplineReportResult : PlateDisciplineReportData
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
        public double? AverageSpeed { get; set; }
    }
}

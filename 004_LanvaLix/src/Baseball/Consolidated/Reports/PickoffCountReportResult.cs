/*
 * Pickoff count report row: the values inherited from PickoffCountReportData plus grouping keys,
 * the player and the pickoff type.
 */
using LanvaLix.Baseball.Consolidated.Source;

namespace LanvaLix.Baseball.Consolidated.Reports
{
    public class PickoffCountReportResult : LanvaLix.Baseball.Consolidated.Reports.PickoffCountReportData
    {
        public PickoffReportId Id { get; set; }
        public LeagueRef League { get; set; }
        public BasicMonikerRef Season { get; set; }
        /// <summary>
        /// Competition is a BasicMonikerRef here, where the other report results use
        /// CompetitionRef.
        /// </summary>
        public BasicMonikerRef Competition { get; set; }
        public MonikerRef Team { get; set; }
        public GameRef Game { get; set; }
        public LineupEntry Player { get; set; }
        public PickoffType Type { get; set; }
    }
}

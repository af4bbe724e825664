/*
 * Holds one report row's ball-in-play figures as plain settable properties. Nothing here computes,
 * checks or relates them, so keeping them consistent is up to the code that fills the object.
 */
using LanvaLix.Baseball.Consolidated.Reports;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// Ball-in-play figures of a report row, one counted statistic per result.
    /// </summary>
    public class BipReportData
    {
        /// <summary>
        /// TotalPitches is the only plain int. Every other property is a ReportCount, which carries
        /// a Count with Avg, BaBip and Slg rates, and it stays null until assigned.
        /// </summary>
        public int TotalPitches { get; set; }
        public ReportCount Pitches { get; set; }
        public ReportCount Bip { get; set; }
        public ReportCount GroundBall { get; set; }
        public ReportCount LineDrive { get; set; }
        public ReportCount FlyBall { get; set; }
        public ReportCount Flare { get; set; }
        public ReportCount PopUp { get; set; }
        public ReportCount Bunt { get; set; }
        public ReportCount BipSafe { get; set; }
        public ReportCount H { get; set; }
        public ReportCount Single { get; set; }
        public ReportCount Double { get; set; }
        public ReportCount Triple { get; set; }
        public ReportCount Hr { get; set; }
        public ReportCount Roe { get; set; }
        public ReportCount FcSafe { get; set; }
        public ReportCount BipSafeOther { get; set; }
        /// <summary>
        /// BipOut and its narrower counts below, like BipSafe and its narrower counts above, are
        /// stored separately, and no sum is enforced between them.
        /// </summary>
        public ReportCount BipOut { get; set; }
        public ReportCount Out { get; set; }
        public ReportCount FcOut { get; set; }
        public ReportCount Sac { get; set; }
        public ReportCount Sf { get; set; }
        public ReportCount DoublePlay { get; set; }
        public ReportCount BipOutOther { get; set; }
    }
}

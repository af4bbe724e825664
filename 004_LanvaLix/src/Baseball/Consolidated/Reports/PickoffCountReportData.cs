/*
 * Pickoff counts of a report row, held as plain ints that read 0 when unset. No property is
 * derived from another.
 */
namespace LanvaLix.Baseball.Consolidated.Reports
{
    /// <summary>
    /// Pickoff counts of a report row, in total, by outs, by count situation and errors.
    /// </summary>
    public class PickoffCountReportData
    {
        public int Total { get; set; }
        public int ZeroOut { get; set; }
        public int OneOut { get; set; }
        public int TwoOut { get; set; }
        public int Errors { get; set; }
        /// <summary>
        /// Twelve properties from ZeroZero to ThreeTwo cover the counts one by one. The grouped
        /// counts below, such as PitcherAhead and TwoStrikes, are stored separately and are not
        /// summed from them.
        /// </summary>
        public int ZeroZero { get; set; }
        public int ZeroOne { get; set; }
        public int ZeroTwo { get; set; }
        public int OneZero { get; set; }
        public int OneOne { get; set; }
        public int OneTwo { get; set; }
        public int TwoZero { get; set; }
        public int TwoOne { get; set; }
        public int TwoTwo { get; set; }
        public int ThreeZero { get; set; }
        public int ThreeOne { get; set; }
        public int ThreeTwo { get; set; }
        public int PitcherAhead { get; set; }
        public int HitterAhead { get; set; }
        public int HittersCount { get; set; }
        public int Even { get; set; }
        public int TwoStrikes { get; set; }
        /// <summary>
        /// TwoStrikesExcludingThreeTwo is its own field next to TwoStrikes, and the class does not
        /// work out either one from the other.
        /// </summary>
        public int TwoStrikesExcludingThreeTwo { get; set; }
    }
}

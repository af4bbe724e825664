/*
 * Only holds data: integer tallies for one pitch outcome, set by the code that builds the grid. A
 * zero means nothing was counted in that situation.
 */
namespace LanvaLix.Baseball
{
    /// <summary>
    /// Pitch counts for one pitch outcome, by count situation.
    /// </summary>
    public class PitchSummaryGrid
    {
        public int Total { get; set; }
        public int Ahead { get; set; }
        public int Behind { get; set; }
        public int Even { get; set; }
        public int TwoStrikes { get; set; }
        public int TwoStrikesExclThreeTwo { get; set; }
        /// <summary>
        /// Twelve count fields follow. Each is named balls first, then strikes, since the first
        /// word runs up to Three and the second only up to Two.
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
        public int HittersCount { get; set; }
        public int FirstPitchStrikes { get; set; }
    }
}

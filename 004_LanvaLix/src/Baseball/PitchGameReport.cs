using LanvaLix.Sport.Baseball;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// A game found by a pitch report, with the key of its report row.
    /// </summary>
    public class PitchGameReport<TGame> : IGameReport<TGame> where TGame : BatballGame
    {
        public ReportId id { get; set; }
        public TGame Item { get; set; }
    }
}

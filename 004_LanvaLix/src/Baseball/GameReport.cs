using LanvaLix.Sport.Baseball;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// A game with the key of its report row.
    /// </summary>
    public class GameReport<TGame> : IGameReport<TGame> where TGame : BatballGame
    {
        public ReportId id { get; set; }
        public TGame Item { get; set; }
    }
}

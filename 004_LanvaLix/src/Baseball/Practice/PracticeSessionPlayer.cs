using LanvaLix.Sport;

namespace LanvaLix.Baseball.Practice
{
    /// <summary>
    /// A player's place in a practice session: side, lineup, number, batting order and position.
    /// </summary>
    public class PracticeSessionPlayer : ApiEntity
    {
        public BatballPlayer Player { get; set; }
        public PracticeSessionPlayerType Type { get; set; }
        public PracticeSession Session { get; set; }
        public bool? IsHome { get; set; }
        public BaseballLineupType Lineup { get; set; }
        public int? Number { get; set; }
        public int BatOrder { get; set; }
        public MonikerRef Position { get; set; }
        public MonikerRef CustomPosition { get; set; }
        public bool UserCreated { get; set; }
    }
}

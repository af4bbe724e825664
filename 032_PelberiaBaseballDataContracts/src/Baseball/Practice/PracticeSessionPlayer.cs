/*
 * Links one player to a practice session with a side, lineup type, number, batting order, position
 * and custom position.
 */
using Pelberia.Baseball.DataContracts.Sport;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport;
using BatballPlayer = Pelberia.Baseball.DataContracts.Sport.BatballPlayer;

namespace Pelberia.Baseball.DataContracts.Baseball.Practice
{
    public class PracticeSessionPlayer : ApiEntity
    {
        public BatballPlayer Player { get; set; }
        public PracticeSessionPlayerType Type { get; set; }
        public PracticeSession Session { get; set; }
        /// <summary>
        /// Nullable, so an unknown side is kept apart from false.
        /// </summary>
        public bool? IsHome { get; set; }
        public BaseballLineupType Lineup { get; set; }
        public int? Number { get; set; }
        public int BatOrder { get; set; }
        public MonikerRef Position { get; set; }
        public MonikerRef CustomPosition { get; set; }
        public bool UserCreated { get; set; }
    }
}

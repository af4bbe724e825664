/*
 * Names the player at each of the nine fielding positions as a LineupEntry; any slot can be null,
 * and nothing stops the same entry appearing in two slots.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class DefensiveLineup
    {
        public LineupEntry Pitcher { get; set; }
        public LineupEntry Catcher { get; set; }
        public LineupEntry FirstBase { get; set; }
        public LineupEntry SecondBase { get; set; }
        public LineupEntry ThirdBase { get; set; }
        public LineupEntry ShortStop { get; set; }
        public LineupEntry LeftField { get; set; }
        public LineupEntry CenterField { get; set; }
        public LineupEntry RightField { get; set; }
    }
}

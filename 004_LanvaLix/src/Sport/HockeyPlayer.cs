/*
 * Hockey player that adds the side the player shoots from.
 */
namespace LanvaLix.Sport
{
    public class HockeyPlayer : Player
    {
        public LeftRight Shoots { get; set; }
    }
}

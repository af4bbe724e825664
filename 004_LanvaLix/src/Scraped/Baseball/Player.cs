/*
 * Baseball player type that adds nothing to Batball.Player.
 */
namespace LanvaLix.Scraped.Baseball
{
    public class Player : Batball.Player
    {
    }
}

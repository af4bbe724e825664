/*
 * Treats a referee as a player, with no fields of its own.
 */
namespace LanvaLix.Sport
{
    public class Referee: Player
    {
        
    }
}

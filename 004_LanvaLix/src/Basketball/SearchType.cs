/*
 * Chooses whether a search targets teams or players. There is no Unknown member, so the default
 * value is Team.
 */
namespace LanvaLix.Basketball;

public enum SearchType
{
    Team,
    Player
}

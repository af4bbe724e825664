/*
 * Tells whether a favorites group holds teams or players; Unknown is zero.
 */
namespace LanvaLix.Basketball.Favorites;

public enum FavoriteGroupType
{
    Unknown,
    Team,
    Player
}

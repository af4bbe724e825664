/*
 * Says whether a favorites update adds or removes an item; zero is Unknown.
 */
namespace LanvaLix.Basketball.Favorites
{
    public enum FavoriteUpdateAction
    {
        Unknown = 0,
        Add = 1,
        Remove = 2
    }
}

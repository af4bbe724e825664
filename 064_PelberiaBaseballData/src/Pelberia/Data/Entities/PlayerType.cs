/*
 * Classifies a player as one of two roles: pitcher or batter.
 */
namespace Pelberia.Data.Entities
{
    public enum PlayerType
    {
        Pitcher,
        Batter
    }
}

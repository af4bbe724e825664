/*
 * Kinds of entity a file can attach to; Other is the default value.
 */
namespace LanvaLix.Assets
{
    public enum EntityType
    {
        Other,
        Game,
        Event,
        Player,
        GamePlayer
    }
}

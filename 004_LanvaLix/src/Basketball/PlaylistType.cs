/*
 * Says whether a playlist is Limited or Full; Unknown is the zero default.
 */
namespace LanvaLix.Basketball;

public enum PlaylistType
{
    Unknown,
    Limited,
    Full
}

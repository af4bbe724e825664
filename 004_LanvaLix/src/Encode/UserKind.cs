/*
 * Tells whether the acting user is an Application or a User; Unknown is zero.
 */
namespace LanvaLix.Encode
{
    public enum UserKind
    {
        Unknown,
        Application,
        User
    }
}

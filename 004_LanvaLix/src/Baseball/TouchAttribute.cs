/*
 * Shares its name with the Source TouchAttribute, but here Assist is 1 and Putout is 2.
 */
namespace LanvaLix.Baseball
{
    public enum TouchAttribute
    {
        None = 0,
        Assist,
        Putout
    }
}

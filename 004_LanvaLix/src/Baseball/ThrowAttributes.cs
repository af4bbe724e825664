/*
 * Lists throw attributes, a hop or in the dirt, with None at zero.
 */
namespace LanvaLix.Baseball
{
    public enum ThrowAttributes
    {
        None = 0,
        Hop = 1,
        InDirt = 2,
    }
}

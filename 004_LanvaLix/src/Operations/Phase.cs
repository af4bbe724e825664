/*
 * Phases P1 to P3 by their number, with Undefined as zero.
 */
namespace LanvaLix.Operations
{
    public enum Phase
    {
        Undefined = 0,
        P1 = 1,
        P2 = 2,
        P3 = 3
    }
}

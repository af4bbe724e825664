/*
 * Softball lineup groups with implicit values 0 to 2.
 */
namespace LanvaLix.Sport
{
    public enum SoftballLineupType
    {
        Starting,
        Bench,
        Bullpen
    }
}

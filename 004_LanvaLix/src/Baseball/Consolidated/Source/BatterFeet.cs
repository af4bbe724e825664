/*
 * Lists batter foot alignments; zero is Unknown, which is separate from the explicit None.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum BatterFeet
    {
        Unknown = 0,
        None = 1,
        Open = 2,
        StraightAway = 3,
        Closed = 4,
    }
}

/*
 * Three count states, Ahead, Even and Behind; Ahead is the default value.
 */
namespace LanvaLix.Baseball
{
    public enum BallsStrikes
    {
        Ahead,
        Even,
        Behind
    }
}

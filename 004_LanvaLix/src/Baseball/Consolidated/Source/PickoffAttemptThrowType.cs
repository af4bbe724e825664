/*
 * Lists pickoff throw styles, numbered implicitly as Bluff 1, Lob 2 and Snap 3.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public enum PickoffAttemptThrowType
    {
        Bluff = 1,
        Lob,
        Snap
    }
}

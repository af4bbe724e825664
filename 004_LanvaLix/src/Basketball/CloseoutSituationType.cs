/*
 * Lists closeout situations; Both, at 3, covers scoring and passing together.
 */
namespace LanvaLix.Basketball
{
    public enum CloseoutSituationType
    {
        Unknown = 0,
        Scoring = 1,
        Passing = 2,
        Both = 3
    }
}

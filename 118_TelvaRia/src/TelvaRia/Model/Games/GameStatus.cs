/*
 * Game states; None is implicitly 0, and the rest run explicitly from Unknown as 1 to Delayed as
 * 12.
 */
namespace TelvaRia.Model.Games
{
    public enum GameStatus
    {
        None,
        Unknown = 1,
        CompletedEarly = 2,
        Final = 3,
        InProgress = 4,
        Postponed = 5,
        PreGame = 6,
        Preview = 7,
        Warmup = 8,
        Cancelled = 9,
        GameOver = 10,
        DelayedStart = 11,
        Delayed = 12
    }
}

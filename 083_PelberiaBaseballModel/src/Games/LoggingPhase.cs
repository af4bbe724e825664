/*
 * Names the stages a game's logging passes through, from NotStarted to Completed, each on its own
 * bit.
 */
namespace Pelberia.Baseball.Model.Games
{
    [Flag]
    public enum LoggingPhase
    {
        None = 0,
        NotStarted = 1 << 0,
        PhaseOne = 1 << 1,
        PhaseTwo = 1 << 2,
        PhaseThree = 1 << 3,
        Completed = 1 << 4,

        // Named by the baseball app's converters (087).
        Phase2Pitching,
    }
}

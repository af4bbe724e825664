/*
 * Chooses what a game clone copies: core only, with events, or events plus PT data.
 */
namespace LanvaLix.Operations
{
    public enum GameCloneMode
    {
        Core = 0,
        CoreWithEvents = 1,
        CoreWithEventsAndCVModelPTData = 2,
        CoreWithEventsAndSourceGamePTData = 3
    }
}

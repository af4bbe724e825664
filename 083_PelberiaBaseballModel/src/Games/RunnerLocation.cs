/*
 * Names where a runner is; Batting, not a none value, is 0.
 */
namespace Pelberia.Baseball.Model.Games
{
    public enum RunnerLocation
    {
        Batting,
        FirstBase,
        SecondBase,
        ThirdBase,
        Home,
        Off
    }
}

/*
 * Lists runner identification choices: CannotIdentify at zero, then two team player lists.
 */
namespace LanvaLix.Baseball
{
    public enum Runner
    {
        CannotIdentify = 0,
        TeamNameOnePlayerList = 1,
        TeamNameTwoPlayerList = 2
    }
}

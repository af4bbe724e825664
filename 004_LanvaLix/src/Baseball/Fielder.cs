using LanvaLix.Sport;

namespace LanvaLix.Baseball
{
    /// <summary>
    /// A player in the field during an event.
    /// </summary>
    public class Fielder : BaseballEventPlayer
    {
    }
}

/*
 * Contract for events with a description, an event number and an index.
 */
using LanvaLix.Sport;

namespace LanvaLix
{
    public interface IEvent
    {
        string Description { get; set; }
        int EventNum { get; set; }
        int Index { get; set; }
    }
}

/*
 * Wraps a single CallType value for a challenge on an event.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class Challenge
    {
        public CallType CallType { get; set; }
    }
}

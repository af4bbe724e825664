/*
 * Lists timeouts and mound visits as arrays, each null rather than empty until set.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class Interruption
    {
        public InterruptionOfPlayTimeout[] Timeouts { get; set; }

        public InterruptionOfPlayMoundVisit[] MoundVisits { get; set; }
    }
}

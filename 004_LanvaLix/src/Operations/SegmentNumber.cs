/*
 * Wraps a single integer segment number as its own type.
 */
namespace LanvaLix.Operations
{
    public class SegmentNumber
    {
        public int Number { get; set; }
    }
}

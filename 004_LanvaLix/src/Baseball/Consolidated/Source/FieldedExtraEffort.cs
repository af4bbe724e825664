/*
 * Holds six independent flags for extra effort on a fielding play; any combination of them,
 * including several at once, can be true.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class FieldedExtraEffort
    {
        public bool Barehanded { get; set; }
        
        public bool Diving { get; set; }
        
        public bool Jumping { get; set; }
        public bool Lunging { get; set; }
        public bool Sliding { get; set; }

        public bool ShoeString { get; set; }
    }
}

/*
 * Holds balls and strikes as plain ints with no range check, so any value, negative included, can
 * be set.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class Count
    {
        public int Balls { get; set; }

        public int Strikes { get; set; }
    }
}

/*
 * Holds an X and Y pair of doubles, with no range checks.
 */
namespace LanvaLix
{
    public class Coordinates
    {
        public double X { get; set; }

        public double Y { get; set; }
    }
}

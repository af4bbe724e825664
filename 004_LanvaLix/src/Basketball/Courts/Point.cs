/*
 * Two-dimensional float coordinate, used for a shot's location on the court.
 */
namespace LanvaLix.Basketball.Courts
{
    public class Point
    {
        public float X { get; set; }

        public float Y { get; set; }
    }
}

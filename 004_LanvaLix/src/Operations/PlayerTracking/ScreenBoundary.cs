/*
 * A rectangle given by minimum and maximum X and Y as decimals.
 */
namespace LanvaLix.Operations.PlayerTracking
{
    public class ScreenBoundary
    {
        public decimal MinX { get; set; }
        public decimal MinY { get; set; }
        public decimal MaxX { get; set; }
        public decimal MaxY { get; set; }
    }
}

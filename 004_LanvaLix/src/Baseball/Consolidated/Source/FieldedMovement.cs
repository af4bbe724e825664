/*
 * The direction flags are independent, so opposite ones can both be true; speed and distance
 * covered are plain doubles beside them.
 */
namespace LanvaLix.Baseball.Consolidated.Source
{
    public class FieldedMovement
    {
        public bool Comebacker { get; set; }

        public bool MovingIn { get; set; }

        public bool MovingBack { get; set; }

        public bool MovingLeft { get; set; }

        public bool MovingRight { get; set; }

        public double MaxSpeedMph { get; set; }

        public double TotalDistanceCoveredFeet { get; set; }
    }
}

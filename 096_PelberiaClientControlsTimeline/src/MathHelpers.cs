/*
 * Converts degrees to radians in double, then narrows to float; 180 gives π.
 */
namespace Pelberia.Client.Controls.Timeline;
public static class MathHelpers
{
    public static float DegreesToRadians(float degrees) => (float)(degrees * Math.PI / 180.0);
}

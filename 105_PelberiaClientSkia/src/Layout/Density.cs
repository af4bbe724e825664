/*
 * Converts lengths between platform and layout units using one shared scale factor, Global.
 */
namespace Pelberia.Client.Skia.Layout
{
    public static class Density
    {
        public static float Global { get; set; } = 1;

        public static float FromPlatform(float value)
        {
            // With Global at 2, a platform value of 30 becomes 15, and ToPlatform maps it back.
            return value / Global;
        }

        public static float ToPlatform(float value)
        {
            return value * Global;
        }
    }
}

/*
 * Converts speeds between miles and kilometres per hour using the exact factor of 1.609344 km per
 * mile, so 90 mph gives 144.84096 kph.
 */
namespace Pelberia.Baseball.Model.Base.Utils
{
    public static class UnitConverter
    {
        public const double MphToKphCoeff = 1.609344;

        public static double ConvertMphToKph(double mph)
        {
            return mph * MphToKphCoeff;
        }

        public static double ConvertKphToMph(double kph)
        {
            return kph / MphToKphCoeff;
        }
    }
}

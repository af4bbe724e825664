/*
 * Turns a boxed value into a nullable double. Null stays null, and a boxed double, float, int,
 * uint or short is unboxed and widened. Any other value goes through ToString and double.TryParse,
 * and a parse failure yields null.
 */
namespace TelvaRia.Model.Utils
{
    public static class ConversionHelper
    {
        public static double? GetNumberValue(object value)
        {
            if (value == null)
            {
                return null;
            }

            // Each type needs its own check because unboxing straight to double throws for a boxed
            // int or any other type.
            if (value is double)
            {
                double doubleValue = (double)value;
                return doubleValue;
            }

            if (value is float)
            {
                float floatValue = (float)value;
                return floatValue;
            }

            if (value is int)
            {
                int intValue = (int)value;
                return intValue;
            }

            if (value is uint)
            {
                uint uValue = (uint)value;
                return uValue;
            }

            if (value is short)
            {
                var shortValue = (short)value;
                return shortValue;
            }

            // A boxed long 5 reaches this point and parses from "5" to 5.0; parsing uses the
            // current culture, so text such as "1,5" can read differently by locale.
            if (double.TryParse(value.ToString(), out double conversionValue))
            {
                return conversionValue;
            }
            return null;
        }
    }
}

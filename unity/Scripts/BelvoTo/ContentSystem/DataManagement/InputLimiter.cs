using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace BelvoTo.ContentSystem.DataManagement
{
    /// <summary>
    /// Keeps typed values to what their fields hold: numbers to a precision, texts escaped for one
    /// line. The JSON editor puts one on each of its input fields; its displays limit the values
    /// through the static helpers.
    /// </summary>
    public class InputLimiter : MonoBehaviour
    {
        /// <summary>How many decimals a number field shows.</summary>
        public enum PrecisionType
        {
            Default = 3,
            Position = 3,
            Angle = 1,
            Scale = 3,
            Percentage = 2,
            Integer = 0,
        }

        /// <summary>"some_value_name" or "SomeValueName" as "Some value name".</summary>
        public static string EnforceSentenceCase(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            var spaced = string.Concat(text.Replace('_', ' ').Select((c, i) =>
                i > 0 && char.IsUpper(c) && !char.IsUpper(text[i - 1]) && text[i - 1] != '_' && text[i - 1] != ' ' ? " " + c : c.ToString()));
            spaced = string.Join(" ", spaced.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            return char.ToUpperInvariant(spaced[0]) + spaced.Substring(1).ToLowerInvariant();
        }

        /// <summary>Backslashes doubled, so a path shows in a field and survives being read back.</summary>
        public static string EscapeAllBackslashes(string text) => text?.Replace("\\", "\\\\");

        public static string UnescapeBackslashes(string text) => text?.Replace("\\\\", "\\");

        public static bool GetFloat(string text, out float value) =>
            float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        /// <summary>The number with at most the given decimals, without trailing zeros.</summary>
        public static string FloatToPrecision(float value, int decimals)
        {
            return Math.Round(value, Math.Max(0, Math.Min(decimals, 15))).ToString("0." + new string('#', Math.Max(1, decimals)), CultureInfo.InvariantCulture);
        }

        public static string FloatToPrecision(float value, PrecisionType? precision) => FloatToPrecision(value, (int)(precision ?? PrecisionType.Default));

        /// <summary>A typed number cut to the precision; text that is no number is left as it is.</summary>
        public static string LimitNumberPrecision(string text, PrecisionType? precision)
        {
            return GetFloat(text, out var value) ? FloatToPrecision(value, precision) : text;
        }

        public static string LimitNumberPrecision(string text, int decimals)
        {
            return GetFloat(text, out var value) ? FloatToPrecision(value, decimals) : text;
        }

        /// <summary>
        /// A typed value as the field's type holds it: whole numbers for integer types, numbers to
        /// the precision for floating types, anything for the rest. Text that is no number for a
        /// number type gives null (the value is refused).
        /// </summary>
        public static string LimitValueString(Type type, string text, PrecisionType? precision)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte) || type == typeof(uint))
            {
                return GetFloat(text, out var whole) ? Math.Round(whole).ToString(CultureInfo.InvariantCulture) : null;
            }
            if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
            {
                return GetFloat(text, out var number) ? FloatToPrecision(number, precision) : null;
            }
            return text;
        }
    }
}

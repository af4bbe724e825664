using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Avalonia.Data;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// True when the enum value matches any entry in the parameter's comma-separated list, compared
    /// case-insensitively. Every name must exist in the enum, otherwise Enum.Parse throws.
    /// </summary>
    public class MatchingEnumToBoolConverter : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return false;
            }

            string[] values = parameter.ToString().Split(',');

            foreach (string item in values)
            {
                if (Enum.Parse(value.GetType(), item, true).Equals(value))
                {
                    return true;
                }
            }

            return false;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking leaves the source as it is (checking another option is what clears this
            // one); checking writes the raw parameter string, not a parsed enum value.
            if ((bool)value == false)
            {
                return BindingOperations.DoNothing;
            }

            return parameter;
        }
    }
}

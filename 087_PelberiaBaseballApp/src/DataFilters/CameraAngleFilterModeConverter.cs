/*
 * Converts the camera angle filter mode to its integer value for bindings, and casts an incoming
 * value back to the mode.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Pelberia.Baseball.App.DataFilters;

public class CameraAngleFilterModeConverter : IValueConverter
{
	/// <summary>
	/// A null value throws here rather than yielding a default.
	/// </summary>
	public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		=> (int)value!;

	public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		=> (Pelberia.Baseball.Model.DataFilters.CameraAngleFilter.CameraAngleFilterMode)value!;
}

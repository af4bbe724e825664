/*
 * Turns a possibly null bound value into an error highlight. A null value gives a red brush or a
 * one-unit border. Any other value gives a transparent brush or no border.
 */
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia;
using System;

namespace Pelberia.Editor.View.Dialogs
{
    public class CreateLiveCaptureAssignedGameConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (targetType == typeof(IBrush))
			{
				return value is null ? Brushes.Red : Brushes.Transparent;
			}
			if (targetType == typeof(Thickness))
			{
				return value is null ? new Thickness(1.0) : new Thickness(0.0);
			}
			// Any other target type throws, and so does every call to ConvertBack.
			throw new NotSupportedException();
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}

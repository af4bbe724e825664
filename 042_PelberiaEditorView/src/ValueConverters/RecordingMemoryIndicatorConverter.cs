using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Tools;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// Colours the recording buffer size by its level, as the free space indicator does: Good is ok,
    /// Warning is warning, Alert is error; no level (or no value) leaves the text's own colour.
    /// </summary>
    public class RecordingMemoryIndicatorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value switch
            {
                CaptureMemoryLevelState.Good => new SolidColorBrush(EditorKnowColors.OkColor),
                CaptureMemoryLevelState.Warning => new SolidColorBrush(EditorKnowColors.WarningColor),
                CaptureMemoryLevelState.Alert => new SolidColorBrush(EditorKnowColors.ErrorColor),
                _ => null
            };
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

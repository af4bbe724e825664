/*
 * Colours a stopwatch indicator from its measure state, using two brushes built once and shared by
 * every call; values that are not a MeasureState yield null, while an undefined enum value throws.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Pelberia.Editor.ViewModel.Media;

namespace Pelberia.Editor.View.Converters;

/// <summary>
/// Maps a MeasureStopwatchViewModel.MeasureState to a brush: grey while idle, blue while started
/// or stopped.
/// </summary>
public class MeasureStopwatchStateToBrushConverter : IValueConverter
{
    private static readonly IBrush Idle = new SolidColorBrush(Color.Parse("#FFB1B1B1"));
    private static readonly IBrush Active = new SolidColorBrush(Color.Parse("#FF1E90FF"));

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is MeasureStopwatchViewModel.MeasureState measureState)
        {
            // Started and Stopped share the active brush, so only Idle is visually distinct.
            return measureState switch
            {
                MeasureStopwatchViewModel.MeasureState.Idle => Idle,
                MeasureStopwatchViewModel.MeasureState.Started => Active,
                MeasureStopwatchViewModel.MeasureState.Stopped => Active,
                _ => throw new NotSupportedException($"Unsupported measureState: {measureState}")
            };
        }

        return null;
    }

    /// <summary>
    /// ConvertBack throws, so bindings using this converter must stay one-way.
    /// </summary>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

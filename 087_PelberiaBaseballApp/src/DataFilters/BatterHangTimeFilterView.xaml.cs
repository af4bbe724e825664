/*
 * Code-behind for a hang-time filter view: it loads its XAML, takes focus when clicked, and
 * supplies static converters that show TimeSpan limits as seconds with two decimals, or "--" when
 * there is no metric data.
 */
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using Pelberia.Controls.Converters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BatterHangTimeFilterView : NavigationViewBase<BatterHangTimeDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BatterHangTimeFilterView()
    {
        InitializeComponent();
    }

    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Moves keyboard focus onto the view itself, taking it from whichever child held it.
        this.Focus();
    }

    private static string TimeSpanToSecondConverter(TimeSpan value)
    {
        // "F2" rounds to two decimals, so 1.234 seconds becomes "1.23".
        return (1000d * value.TotalSeconds / 1000d).ToString("F2");
    }
    
    public static IMultiValueConverter TimeSpanToSecondsFormatted { get; } = new FuncValuesConverter<string, bool, string>((value, hasMetricData) =>
    {
        // The first binding value is already formatted text; the flag only chooses between it and
        // "--".
        return hasMetricData ? value : "--";        
    });

    public static IValueConverter TimeSpanToSecondsTextConverter { get; } = new FuncValueParameterConverter<TimeSpan, string, string>((value, param) =>
    {
        // "Min" and "Max" format identically; any other converter parameter throws, so bindings
        // must pass one of these two.
        return param switch
        {
            "Min" => TimeSpanToSecondConverter(value),
            "Max" => TimeSpanToSecondConverter(value),         
            _ => throw new NotSupportedException<string>(param),
        };
    });
}

using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.ReactiveUI;
using Pelberia.Baseball.Model.DataPanel;

namespace Pelberia.Baseball.App.DataPanel;

/// <summary>
/// The base of the data panel's report views: a view over its report's view model.
/// </summary>
public class ReportViewControl<TViewModel> : ReactiveUserControl<TViewModel>
    where TViewModel : class
{
    /// <summary>The cell background for a report value's percentage (the report views' cell templates).</summary>
    public static IValueConverter PercentToBk => ReportViewControl.PercentToBk;

    /// <summary>The cell text colour that stays readable over <see cref="PercentToBk"/>.</summary>
    public static IValueConverter PercentToFg => ReportViewControl.PercentToFg;
}

/// <summary>
/// The cell colours the report views share: the higher a cell's percentage, the deeper its background.
/// </summary>
public static class ReportViewControl
{
    private static readonly Color HighColor = Color.FromRgb(0xC0, 0x39, 0x2B);

    public static IValueConverter PercentToBk { get; } = new FuncValueConverter<object, IBrush>(v =>
    {
        var percent = ToPercent(v);
        return percent <= 0
            ? Brushes.Transparent
            : new SolidColorBrush(Color.FromArgb((byte)(percent / 100 * 255), HighColor.R, HighColor.G, HighColor.B));
    });

    public static IValueConverter PercentToFg { get; } = new FuncValueConverter<object, IBrush>(v => ToPercent(v) >= 50 ? Brushes.White : Brushes.Black);

    /// <summary>A report value's percentage (or a plain number), held to 0..100.</summary>
    private static double ToPercent(object value)
    {
        double percent = value switch
        {
            DataReportValue r => r.Percentage,
            double d => d,
            float f => f,
            int i => i,
            _ => 0
        };
        return double.IsNaN(percent) ? 0 : System.Math.Clamp(percent, 0, 100);
    }
}

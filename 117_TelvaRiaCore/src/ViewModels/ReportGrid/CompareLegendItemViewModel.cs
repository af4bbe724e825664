/*
 * Holds one legend band: fixed min and max labels and an optional thin border brush, plus a fill
 * brush that can be replaced later and raises change notification when it is.
 */
using ReactiveUI;

namespace TelvaRia.Core.ViewModels.ReportGrid;

public class CompareLegendItemViewModel : ReactiveObject
{
    private string _brush;
    public CompareLegendItemViewModel(string min, string max, string brush = null, string thinBorderBrush = null)
    {
        Min = min;
        Max = max;
        Brush = brush;
        ThinBorderBrush = thinBorderBrush;
    }

    public string Min { get; }
    public string Max { get; }
    public string Brush { get => _brush; set => this.RaiseAndSetIfChanged(ref _brush, value); }
    public string ThinBorderBrush { get; }
}

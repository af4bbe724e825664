/*
 * Templated control that exposes two text values and a brush as Avalonia direct properties so its
 * control template can bind to them. It holds this state only and has no logic of its own.
 */
using Avalonia;
using Avalonia.Controls.Primitives;

namespace TelvaRia.Controls;

public sealed class CompareLegendItem : TemplatedControl
{
    /// <summary>
    /// The getter and setter lambdas send property-system reads and writes through the CLR
    /// property, so the backing field stays the single store.
    /// </summary>
    public static readonly DirectProperty<CompareLegendItem, string> MinProperty
        = AvaloniaProperty.RegisterDirect<CompareLegendItem, string>(nameof(Min), o => o.Min, (o, v) => o.Min = v);

    public static readonly DirectProperty<CompareLegendItem, string> MaxProperty
        = AvaloniaProperty.RegisterDirect<CompareLegendItem, string>(nameof(Max), o => o.Max, (o, v) => o.Max = v);

    public static readonly DirectProperty<CompareLegendItem, Avalonia.Media.IBrush> ThinBorderBrushProperty
        = AvaloniaProperty.RegisterDirect<CompareLegendItem, Avalonia.Media.IBrush>(nameof(ThinBorderBrush),
            o => o.ThinBorderBrush, (o, v) => o.ThinBorderBrush = v);

	public string Min
    {
        get => _min;
        // SetAndRaise updates the field and raises a change notification only when the new value
        // differs.
        set => SetAndRaise(MinProperty, ref _min, value);
    }

    public string Max
    {
        get => _max;
        set => SetAndRaise(MaxProperty, ref _max, value);
    }

    public Avalonia.Media.IBrush ThinBorderBrush
    {
        get => _thinBorderBrush;
        set => SetAndRaise(ThinBorderBrushProperty, ref _thinBorderBrush, value);
    }

    #region Private fields

    private string _max;
    private string _min;
    private Avalonia.Media.IBrush _thinBorderBrush;

    #endregion
}

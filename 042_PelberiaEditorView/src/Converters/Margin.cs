using Avalonia;
using Avalonia.Layout;

namespace Pelberia.Converters;

/// <summary>
/// Attached properties that set one side of a control's margin from a bound value, keeping the
/// other sides (the timelines' scroll bars start below the column header and right of the row
/// header).
/// </summary>
public class Margin : AvaloniaObject
{
    public static readonly AttachedProperty<double> TopProperty =
        AvaloniaProperty.RegisterAttached<Margin, Layoutable, double>("Top");

    public static readonly AttachedProperty<double> LeftProperty =
        AvaloniaProperty.RegisterAttached<Margin, Layoutable, double>("Left");

    static Margin()
    {
        TopProperty.Changed.AddClassHandler<Layoutable>((control, e) =>
        {
            var m = control.Margin;
            control.Margin = new Thickness(m.Left, (double)e.NewValue!, m.Right, m.Bottom);
        });
        LeftProperty.Changed.AddClassHandler<Layoutable>((control, e) =>
        {
            var m = control.Margin;
            control.Margin = new Thickness((double)e.NewValue!, m.Top, m.Right, m.Bottom);
        });
    }

    public static double GetTop(Layoutable control) => control.GetValue(TopProperty);
    public static void SetTop(Layoutable control, double value) => control.SetValue(TopProperty, value);
    public static double GetLeft(Layoutable control) => control.GetValue(LeftProperty);
    public static void SetLeft(Layoutable control, double value) => control.SetValue(LeftProperty, value);
}

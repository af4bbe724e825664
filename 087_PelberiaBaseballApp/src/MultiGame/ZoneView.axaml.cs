/*
 * Code-behind for a XAML-loaded control, plus a shared converter that flips a pitch point
 * horizontally when the view is from the catcher's side.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Pelberia.Controls.Converters;

namespace Pelberia.Baseball.App.MultiGame;

public partial class ZoneView : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public static IMultiValueConverter PitchViewPointVisualPositionConverter { get; } = 
        new FuncValuesConverter<RelativePoint, bool, double, RelativePoint>((visualPosition, isCatcherView, width) => 
        {
            if (!isCatcherView)
            {
                return visualPosition;
            }
            // Mirrors across the given width and keeps Y: width 200 and X 50 give X 150, returned
            // in absolute units.
            return new RelativePoint(width - visualPosition.Point.X,
                visualPosition.Point.Y, RelativeUnit.Absolute);
        });

    public ZoneView()
    {
        InitializeComponent();
    }
}

/*
 * Hosts the at-bat sequential view and supplies static converters that style each pitch by its
 * result category. Review pitches get a gray fill, no border and top alignment; all other
 * categories get a transparent fill, a 2-pixel gray border and bottom alignment.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App.Game;

public partial class AtBatSequentialViewControl : UserControl
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    /// <summary>
    /// The fill and border converters are inverses, so a pitch shows either as a filled block
    /// (Review) or as an outline (every other category), never both.
    /// </summary>
    public static IValueConverter PitchResultToBackground = new FuncValueConverter<PitchResultCategory, IBrush>(value =>
    {
        return value == PitchResultCategory.Review ? Brushes.Gray : Brushes.Transparent;
    });
    public static IValueConverter PitchResultToBorderBrush = new FuncValueConverter<PitchResultCategory, IBrush>(value =>
    {
        return value == PitchResultCategory.Review ? Brushes.Transparent : Brushes.Gray;
    });
    public static IValueConverter PitchResultToBorderThickness = new FuncValueConverter<PitchResultCategory, Thickness>(value =>
    {
        return value == PitchResultCategory.Review ? new Thickness(0) : new Thickness(2);
    });
    public static IValueConverter PitchResultToVerticalAllignment = new FuncValueConverter<PitchResultCategory, VerticalAlignment>(value =>
    {
        return value == PitchResultCategory.Review ? VerticalAlignment.Top : VerticalAlignment.Bottom;
    });
    /// <summary>
    /// This takes the alignment rather than the category, so it chains from the alignment
    /// converter: Review gives Top, which gives Thickness(2, 4), meaning 2 left and right and 4 top
    /// and bottom.
    /// </summary>
    public static IValueConverter PitchResultToMargin = new FuncValueConverter<VerticalAlignment, Thickness>(value =>
    {
        return value == VerticalAlignment.Top ? new Thickness(2, 4) : new Thickness(2, 2);
    });
    public AtBatSequentialViewControl()
    {
        // Loads the XAML markup for this control.
        InitializeComponent();
    }
}

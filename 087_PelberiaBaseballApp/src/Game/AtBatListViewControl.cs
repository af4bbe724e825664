using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace Pelberia.Baseball.App.Game;

/// <summary>
/// The list tab of the at-bat details: the simple scenario (the selected pitch and its values)
/// while the at-bat has no base running, the complex scenario (its pitches with the runners'
/// moves) once it has. The DataContext is the at-bat details view model.
/// </summary>
public sealed class AtBatListViewControl : UserControl
{
    private static readonly IValueConverter HasBaseRunnings = new FuncValueConverter<int, bool>(count => count > 0);
    private static readonly IValueConverter HasNoBaseRunnings = new FuncValueConverter<int, bool>(count => count == 0);

    public AtBatListViewControl()
    {
        var simple = new AtBatListViewSimpleScenarioControl();
        simple.Bind(IsVisibleProperty, new Binding("PitchesWithBaseRunnings.Count") { Converter = HasNoBaseRunnings, FallbackValue = true });
        var complex = new AtBatListViewComplexScenarioControl();
        complex.Bind(IsVisibleProperty, new Binding("PitchesWithBaseRunnings.Count") { Converter = HasBaseRunnings, FallbackValue = false });
        Content = new Panel { Children = { simple, complex } };
    }
}

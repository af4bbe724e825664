using Avalonia.Data.Converters;
using Humanizer;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

/// <summary>
/// Interaction logic for PitchResultFilterView.
/// </summary>
public sealed partial class PitchResultFilterView : NavigationViewBase<PitchResultFilterViewModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PitchResultFilterView"/> class.
    /// </summary>
    private void InitializeComponent() => Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);

    public PitchResultFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets the pitch result name value converter.
    /// </summary>
    public static IValueConverter PitchResultName { get; } = new FuncValueConverter<object?, string?>(value =>
    {
        // Humanizes the pitch result option's name in sentence case, so a member named CalledStrike
        // shows as "Called strike"; any other value uses ToString, and null stays null.
        var stringValue = value is PitchResultFilterOption option ? option.Humanize(LetterCasing.Sentence) : value?.ToString();

        return stringValue;
    });
}

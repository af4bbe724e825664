using Avalonia.Data.Converters;
using Humanizer;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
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
    public PitchResultFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets the pitch result name value converter.
    /// </summary>
    public static IValueConverter PitchResultName { get; } = CachedMarkupConverter.CreateFromValue(value =>
    {
        // Humanizes the PitchResult enum name in sentence case, so a member named CalledStrike
        // shows as "Called strike"; any other value uses ToString, and null stays null.
        var stringValue = value is PitchResultFilterModel race ? race.PitchResult.Humanize(LetterCasing.Sentence) : value?.ToString();

        return stringValue;
    });
}

/*
 * Code-behind for a navigation view typed to ConferenceDataFilterViewModel, whose constructor
 * builds its controls from the paired XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Media;
using Pelberia.Controls;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class ConferenceFilterView : Pelberia.Views.NavigationViewBase<ConferenceDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public ConferenceFilterView()
    {
        // Loads the markup into this instance, so the declared controls exist only after this call
        // returns.
        InitializeComponent();
    }
}

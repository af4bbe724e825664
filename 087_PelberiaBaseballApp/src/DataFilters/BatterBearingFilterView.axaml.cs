/*
 * Loads this view's XAML layout when it is constructed, and gives the view keyboard focus when a
 * pointer is pressed.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class BatterBearingFilterView : NavigationViewBase<BatterBearingDataFilterViewModel>
{
    private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

    public BatterBearingFilterView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Calling Focus on the view itself takes focus away from any child element that had it.
    /// </summary>
    private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
    {
        Focus();
    }
}

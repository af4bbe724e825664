/*
 * Avalonia view bound to a distance filter view model; it builds its controls from XAML markup and
 * pulls keyboard focus onto itself when its pointer-press handler runs.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using Avalonia.Input;
using Pelberia.Views;

using Pelberia.Baseball.Core.ViewModels.DataFilters;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class BatterLastTrackedDistanceFilterView : NavigationViewBase<BatterLastTrackedDistanceDataFilterViewModel>
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);


        public BatterLastTrackedDistanceFilterView()
        {

            // Loads the XAML first, so the controls exist before they are used.
            this.InitializeComponent();

        }

        private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e)
        {

            // Moves keyboard focus to this view itself.
            Focus();

        }

    }
}

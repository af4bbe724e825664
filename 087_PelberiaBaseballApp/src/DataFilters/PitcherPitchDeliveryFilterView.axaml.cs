/*
 * Avalonia view code-behind typed to PitcherPitchDeliveryDataFilterViewModel; its constructor
 * loads the matching XAML markup into the instance.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class PitcherPitchDeliveryFilterView : NavigationViewBase<PitcherPitchDeliveryDataFilterViewModel>
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public PitcherPitchDeliveryFilterView() {
            // Loading here means the XAML-declared content exists as soon as the view is
            // constructed.
            this.InitializeComponent();
        }
    }
}

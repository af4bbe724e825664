/*
 * Avalonia view whose generic base takes the pitch-sequence data filter view model; construction
 * loads its XAML markup.
 */
using Avalonia.Markup.Xaml;
namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class PitchSequenceFilterView : Pelberia.Views.NavigationViewBase<Pelberia.Baseball.Core.ViewModels.DataFilters.PitchSequenceDataFilterViewModel>
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public PitchSequenceFilterView()
        {
            // Controls declared in the markup exist only after this load, so it must run first.
            InitializeComponent();
        }
    }
}

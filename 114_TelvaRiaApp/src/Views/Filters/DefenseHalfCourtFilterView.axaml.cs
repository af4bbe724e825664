/*
 * Navigation view typed to DefenseHalfCourtFilterViewModel; its constructor only loads the XAML
 * markup through AvaloniaXamlLoader, so layout and bindings live there.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Views;
using TelvaRia.Core.ViewModels.Filters.DefenseHalfCourt;

namespace TelvaRia.App.Views.Filters
{
    public class DefenseHalfCourtFilterView : NavigationViewBase<DefenseHalfCourtFilterViewModel>
    {
        public DefenseHalfCourtFilterView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}

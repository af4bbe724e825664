/*
 * Navigation view typed to AssistedByFilterViewModel; its constructor only loads the XAML markup
 * through AvaloniaXamlLoader, so layout and bindings live there.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Views;
using TelvaRia.Core.ViewModels.Filters.AssistedBy;
using TelvaRia.App.Views.Filters;

namespace TelvaRia.App.Views.Filters
{
    public class AssistedByFilterView : NavigationViewBase<AssistedByFilterViewModel>
    {
        public AssistedByFilterView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}

/*
 * Navigation view typed to DerivedFromAfterPassFilterViewModel; its constructor only loads the
 * XAML markup through AvaloniaXamlLoader, so all layout and bindings live in that markup.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Views;
using TelvaRia.Core.ViewModels.Filters.DerivedFromAfterPass;
using TelvaRia.App.Views.Filters;

namespace TelvaRia.App.Views.Filters
{
    public class DerivedFromAfterPassFilterView : NavigationViewBase<DerivedFromAfterPassFilterViewModel>
    {
        public DerivedFromAfterPassFilterView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}

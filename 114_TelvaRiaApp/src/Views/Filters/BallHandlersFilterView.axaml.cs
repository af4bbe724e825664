/*
 * Navigation view typed to BallHandlersFilterViewModel; its constructor only loads the XAML markup
 * through AvaloniaXamlLoader, so layout and bindings live there.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Views;
using TelvaRia.Core.ViewModels.Filters.BallHandlers;
using TelvaRia.App.Views.Filters;

namespace TelvaRia.App.Views.Filters
{
    public class BallHandlersFilterView : NavigationViewBase<BallHandlersFilterViewModel>
    {
        public BallHandlersFilterView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}

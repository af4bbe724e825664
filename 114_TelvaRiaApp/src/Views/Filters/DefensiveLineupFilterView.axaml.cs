/*
 * Navigation view typed to DefensiveLineupFilterViewModel; its constructor only loads XAML markup
 * through AvaloniaXamlLoader, so layout and bindings live there.
 */
using Avalonia.Markup.Xaml;
using Pelberia.Views;
using TelvaRia.Core.ViewModels.Filters.Lineup;

namespace TelvaRia.App.Views.Filters
{
    public class DefensiveLineupFilterView : NavigationViewBase<DefensiveLineupFilterViewModel>
    {
        public DefensiveLineupFilterView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}

/*
 * Avalonia view for the catcher blocks data filter, typed to its view model through the navigation
 * base, that builds its controls from markup when constructed.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Data.Converters;

using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class CatcherBlocksFilterView : NavigationViewBase<CatcherBlocksDataFilterViewModel>
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public CatcherBlocksFilterView()
        {
            // Loads the markup first, so its controls exist before anything else uses them.
            InitializeComponent();
        }

        public static IValueConverter CatcherBlocksName { get; }
    }
}

/*
 * Provides the Avalonia view for the bunts data filter, typed to its view model through the
 * navigation base class; construction loads the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Pelberia.Views;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
#pragma warning disable CS1591, CS0169, CS0414, CS0649

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class BuntsFilterView : NavigationViewBase<BuntsFilterViewModel>
    {
        /// <summary>
        /// Builds this view's control tree by loading the XAML markup paired with this class.
        /// </summary>
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public BuntsFilterView()
        {
            InitializeComponent();
        }

        public static IValueConverter BuntBipName { get; }

        public static IValueConverter BuntsAttemptsName { get; }
    }
}

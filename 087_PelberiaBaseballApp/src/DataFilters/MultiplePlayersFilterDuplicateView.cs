/*
 * Avalonia code-behind for a view whose base class is parameterised with
 * MultiplePlayersFilterDuplicateViewModel; the constructor loads the view's XAML markup.
 */
using Avalonia.Markup.Xaml;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters
{
    public sealed partial class MultiplePlayersFilterDuplicateView : NavigationViewBase<MultiplePlayersFilterDuplicateViewModel>
    {
        /// <summary>
        /// Builds the controls declared in the XAML markup associated with this class.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public MultiplePlayersFilterDuplicateView()
        {
            InitializeComponent();
        }
    }
}

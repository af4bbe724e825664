/*
 * Code-behind for a view typed to PlayTypesDriveDirectionsFilterViewModel through its generic
 * base; the constructor loads the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using TelvaRia.Core.ViewModels.Filters.PlayTypesDriveDirections;
using Pelberia.Views;

namespace TelvaRia.App.Views.Filters
{
    public class PlayTypesDriveDirectionsFilterView : NavigationViewBase<PlayTypesDriveDirectionsFilterViewModel>
    {
        public PlayTypesDriveDirectionsFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Load fills this instance with the controls declared in the matching markup.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}

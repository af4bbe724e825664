/*
 * Avalonia view that loads its XAML and has a handler that copies the data grid's selected videos
 * into the view model.
 */
using System.Linq;
using ReactiveUI;
using Avalonia.ReactiveUI;
using Avalonia.Markup.Xaml;
using Pelberia.VideoExpress.Core.ViewModels;
using Pelberia.VideoExpress.Model.Models;
using Avalonia.Controls;

namespace Pelberia.VideoExpress.App.Views
{
    public class NonGameUploadsView : ReactiveUserControl<NonGameUploadsViewModel>
    {
        public NonGameUploadsView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataContext is NonGameUploadsViewModel viewModel
                && sender is DataGrid dataGrid)
            {
                // OfType drops selected items that are not VideoModel, so an empty or mixed
                // selection gives a shorter list instead of failing.
                viewModel.SelectedNonGameVideos = dataGrid.SelectedItems.OfType<VideoModel>().ToList();
            }
        }
    }
}

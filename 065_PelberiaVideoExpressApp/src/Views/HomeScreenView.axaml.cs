/*
 * Code-behind for the home screen: it keeps the uploads and downloads grids in step with the view
 * model and lets the user reorder downloads by dragging rows. Grid selections are copied into the
 * view model's lists. When the view model changes the download selection, the first item is
 * selected back in the grid, and a flag stops the view's own writes from echoing. A drag is
 * recorded on cell press, shows a move cursor while the left button is held, and on release asks
 * the view model to move the item above or below the row under the pointer.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.ReactiveUI;
using ReactiveUI;
using Splat;
using Pelberia.VideoExpress.App.Controls;
using Pelberia.VideoExpress.Model.Extensions;
using Pelberia.VideoExpress.Model.Models;
using Pelberia.VideoExpress.Model.Services;
using Pelberia.VideoExpress.Core.ViewModels;
using Serilog;
using System;
using System.Linq;

namespace Pelberia.VideoExpress.App.Views
{
    public class HomeScreenView : ReactiveUserControl<HomeScreenViewModel>
    {
        /// <summary>
        /// Shared across all instances and set to the view that most recently hooked a view model,
        /// so that view's handler can be detached from a newly assigned view model.
        /// </summary>
        private static HomeScreenView _lastHomeScreenViewHooked;
        private readonly DataGrid _dgUploads;
        private readonly DataGrid _dgDownloads;
        /// <summary>
        /// The view model this view is subscribed to, kept so the handler can be removed when
        /// DataContext changes.
        /// </summary>
        private HomeScreenViewModel _hookedVm;

        public HomeScreenView()
        {
            AvaloniaXamlLoader.Load(this);


            _dgUploads = this.Find<DataGrid>("uploadsGrid");
            _dgDownloads = this.Find<DataGrid>("downloadsGrid");

            this.DataContextChanged += (v, c) =>
            {
                var currentVm = (DataContext as HomeScreenViewModel);

                // Detach from the previous view model first so it can no longer drive this grid.
                if (_hookedVm != null)
                    _hookedVm.PropertyChanged -= OnVMPropertyChanged;
                _hookedVm = currentVm;

                if(_lastHomeScreenViewHooked!=null)
                {
                    try
                    {
                        // When the new DataContext is not a HomeScreenViewModel, currentVm is
                        // null; this line then throws and the empty catch swallows it, so the old
                        // subscription is simply dropped.
                        currentVm.PropertyChanged -= _lastHomeScreenViewHooked.OnVMPropertyChanged;
                    }
                    catch { };
                }

                _lastHomeScreenViewHooked = this;
                if (currentVm != null)
                    currentVm.PropertyChanged += OnVMPropertyChanged;
            };

            // Column visibility is reapplied each time the view is activated, after the XAML
            // columns exist.
            this.WhenActivated(d => ConfigureDataGridColumns());
        }

        private void ConfigureDataGridColumns()
        {
            //show angle results columns based on feature
            var angleService = Locator.Current.GetService<ICameraAngleServiceFactory>()
                .GetService();

            // These indices follow the column order declared in the XAML for each grid, so
            // inserting a column before them changes which column is toggled.
            _dgUploads.Columns[10].IsVisible = angleService.IsMultiAngle;
            _dgDownloads.Columns[11].IsVisible = angleService.IsMultiAngle;
        }


        /// <summary>
        /// Set while this view pushes the grid selection into the view model, so the
        /// PropertyChanged that results is ignored rather than collapsing a multi-row selection to
        /// its first item.
        /// </summary>
        bool updatingDownloadSelection = false;
        private void OnVMPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(HomeScreenViewModel.SelectedDownloadItems))
            {
                if(updatingDownloadSelection == false)
                {
                    try
                    {
                        // Only the first item is selected in the grid. An empty list makes First
                        // throw, which is logged at debug level and leaves the grid selection
                        // unchanged.
                        var vm = DataContext as HomeScreenViewModel;
                        (this.Get<DataGrid>("downloadsGrid")).SelectedItem = vm.SelectedDownloadItems.First();
                    }
                    catch (Exception ex)
                    {
                        Log.Debug(ex.FullDetails());
                    }
                }
            }
        }

        private void uploadsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = DataContext as HomeScreenViewModel;
            var datagridUploads = sender as DataGrid;

            if(vm!=null && datagridUploads!=null)
            {
                // A fresh list is assigned each time, and OfType drops any selected entry that is
                // not an UploadItem.
                vm.SelectedUploadItems = datagridUploads.SelectedItems.OfType<UploadItem>().ToList();
            }
        }

        private void downloadsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = DataContext as HomeScreenViewModel;
            var datagridDownloads = sender as DataGrid;

            if (vm != null && datagridDownloads != null)
            {
                try
                {
                    // The finally block clears the flag even if the setter throws, so later
                    // view-model changes still reach the grid.
                    updatingDownloadSelection = true;
                    vm.SelectedDownloadItems = datagridDownloads.SelectedItems.OfType<DownloadItemModel>().ToList();
                }
                finally
                {
                    updatingDownloadSelection = false;
                }
            }
        }

        private void downloadsGrid_DoubleTapped(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as HomeScreenViewModel;
            // The source is the innermost control tapped, and its DataContext is the row's item. A
            // tap on a header or empty space gives null and does nothing.
            var download = (e.Source as Control)?.DataContext as DownloadItemModel;
            if(vm != null && download !=null)
            {
                vm.OpenDownloadLocationCommand.Execute(download);
            }
        }

        private void popupButton_Click(object sender, RoutedEventArgs e)
        {
            //search for popup due to this being within a flyout
            Avalonia.StyledElement ancestor = (sender as Button).Parent;
            // Walks up the parent chain to the enclosing Popup; if there is none, the click does
            // nothing.
            while (ancestor != null && (ancestor is Avalonia.Controls.Primitives.Popup) == false)
                ancestor = ancestor.Parent;

            if (ancestor is Avalonia.Controls.Primitives.Popup)
                ((Avalonia.Controls.Primitives.Popup)ancestor).Close();
        }

        DownloadItemModel _downloadsGrid_DraggedItem = null;
        bool _downloadsGrid_showingDragCursor = false;

        private void downloadsGrid_CellPointerPressed(object sender, DataGridCellPointerPressedEventArgs e)
        {
            // A press only records the candidate; the drag becomes visible once the pointer moves
            // with the left button held.
            _downloadsGrid_DraggedItem = (e.Cell as Control)?.DataContext as DownloadItemModel;
        }

        private void downloadsGrid_PointerMoved(object sender, Avalonia.Input.PointerEventArgs e)
        {
            var downloadsGrid = sender as DataGrid;

            if (downloadsGrid != null)
            {
                // The flag makes the move cursor be set once per drag rather than on every move
                // event.
                if (_downloadsGrid_DraggedItem != null && _downloadsGrid_showingDragCursor == false &&
                    e.GetCurrentPoint(null).Properties.IsLeftButtonPressed == true)
                {
                    _downloadsGrid_showingDragCursor = true;
                    downloadsGrid.Cursor = new Avalonia.Input.Cursor(Avalonia.Input.StandardCursorType.DragMove);
                }
                else if (_downloadsGrid_DraggedItem == null && _downloadsGrid_showingDragCursor == true)
                {
                    _downloadsGrid_showingDragCursor = false;
                    downloadsGrid.Cursor = new Avalonia.Input.Cursor(Avalonia.Input.StandardCursorType.Arrow);
                }
            }
        }

        private void downloadsGrid_PointerReleased(object sender, Avalonia.Input.PointerReleasedEventArgs e)
        {
            var downloadsGrid = sender as DataGrid;

            if (_downloadsGrid_DraggedItem != null)
            {
                var hoverPoint = e.GetPosition(downloadsGrid);
                // The hit test returns the innermost control at the point, so the loop climbs to
                // the DataGridRow that owns it.
                Control c =Avalonia.Input.InputExtensions.InputHitTest(downloadsGrid, hoverPoint) as Control;

                while(c != null && (c is Avalonia.Controls.DataGridRow) == false)
                {
                    c = c.Parent as Control;
                }

                if(c!=null)
                {
                    var dragTarget = (c).DataContext as DownloadItemModel;
                    if(dragTarget!=null)
                    {
                        var vm = DataContext as HomeScreenViewModel;
                        // Dropping an item onto itself does nothing.
                        if(vm!=null && _downloadsGrid_DraggedItem != dragTarget)
                        {
                            var insertPoint = e.GetPosition(c);
                            // For a 30-pixel row, a release at Y=12 is below 15, so the item goes
                            // above the target; a release at Y=20 puts it below.
                            var putDraggedAbove = insertPoint.Y < c.Bounds.Height / 2;
                            vm.MoveItem(_downloadsGrid_DraggedItem, dragTarget, putDraggedAbove);
                        }
                    }
                }
            }

            // Drag state and cursor are reset on every release, whether or not a move happened.
            _downloadsGrid_DraggedItem = null;
            _downloadsGrid_showingDragCursor = false;
            downloadsGrid.Cursor = new Avalonia.Input.Cursor(Avalonia.Input.StandardCursorType.Arrow);
        }

        private void downloadsGrid_PointerLeave(object sender, Avalonia.Input.PointerEventArgs e)
        {
            var downloadsGrid = sender as DataGrid;
            // While the button is held the pressed row keeps the pointer, and the grid is reported
            // as left as soon as it moves: the drag goes on, and a release outside the grid finds no
            // row and moves nothing. Leaving with the button up cancels the drag.
            if (e.GetCurrentPoint(null).Properties.IsLeftButtonPressed)
            {
                return;
            }

            _downloadsGrid_DraggedItem = null;
            _downloadsGrid_showingDragCursor = false;
            downloadsGrid.Cursor = new Avalonia.Input.Cursor(Avalonia.Input.StandardCursorType.Arrow);
        }
    }
}

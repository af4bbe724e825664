/*
 * Sizes the columns of a data grid whose data column headers each hold a WatermarkDropDown, and
 * keeps those widths in step with an at-bat view model for either a game or a practice session.
 * Widths come from three places. Persisted widths arrive through ColumnWidthsLoaded and are
 * applied directly. Column type or model changes, and newly prepared grid containers, trigger a
 * rebuild that restores cached widths or falls back to the dropdown's measured width plus 20.
 * Dragging a column splitter writes the new width to the cache and back to the view model. Every
 * width is keyed by display index minus one, since display index 0 is a leading column with no
 * dropdown.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Controls;
using System.Reactive.Disposables;
using ReactiveUI;
using Avalonia.Controls.Primitives;
using DataGridCell = Pelberia.Controls.DataGridCell;


namespace Pelberia.Baseball.App.Game
{
    public sealed partial class AtBatPitcherListViewControl : UserControl
    {
        private Pelberia.Controls.DataGrid atBatPitcherListDataGrid;

        /// <summary>
        /// Loads the XAML and then resolves the grid by name; the constructor needs this done
        /// before it subscribes to the grid's events.
        /// </summary>
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
            atBatPitcherListDataGrid = this.FindControl<Pelberia.Controls.DataGrid>("atBatPitcherListDataGrid");
        }

        /// <summary>
        /// Visual children of the header repeater in visual order, splitters included; rebuilt on
        /// each refresh and read by splitter drag handlers to map a splitter to a header cell by
        /// position.
        /// </summary>
        private readonly List<object> _headerCells = [];
        /// <summary>
        /// Width cache keyed by zero-based data column (display index minus one); a value of 0
        /// means no saved width, so that column is sized to its dropdown instead.
        /// </summary>
        private readonly Dictionary<int, double> _columnWidths = [];
        /// <summary>
        /// Splitters that already have a DragCompleted handler, so repeated refreshes over the same
        /// splitter instances don't attach duplicate handlers.
        /// </summary>
        private readonly HashSet<DataGridColumnSplitter> _splitterSubscriptions = [];
        /// <summary>
        /// Holds the subscriptions to the current view model and is replaced on every data context
        /// change.
        /// </summary>
        private IDisposable? _compositeDisposable;
        public AtBatPitcherListViewControl()
        {
            InitializeComponent();

            // Each prepared container can mean the header was rebuilt, so widths and splitter
            // hooks are reapplied.
            Observable.FromEventPattern<ContainerPreparedEventArgs>(atBatPitcherListDataGrid, "ContainerPrepared").Subscribe(_ =>
            {
                RefreshDataTemplates();
            });
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            // The previous view model's subscriptions are disposed first so a replaced view model
            // stops driving this control.
            _compositeDisposable?.Dispose();
            // Game and practice view models are different closed generic types with the same
            // members, so each needs its own case; any other context leaves no subscriptions.
            _compositeDisposable = DataContext switch
            {
                AtBatDetailsViewModel<Model.Games.Game> gameVM => new CompositeDisposable
                {
                    gameVM.WhenAnyValue(
                        vm => vm.Column1Type.Model,
                        vm => vm.Column2Type.Model,
                        vm => vm.Column3Type.Model,
                        vm => vm.Column4Type.Model,
                        vm => vm.Column5Type.Model,
                        vm => vm.Column6Type.Model,
                        vm => vm.Model)
                    .Subscribe(_ =>
                    {
                        // WhenAnyValue also emits once on subscription, so headers are sized as
                        // soon as the view model is attached, keeping cached widths.
                        RefreshDataTemplates();
                    }),
                    gameVM.RefreshDataTemplates.Subscribe(_ =>
                    {
                        // An explicit refresh request passes clear, so every column is sized to
                        // its dropdown and cached widths are ignored for this pass, though not
                        // removed.
                        RefreshDataTemplates(true);

                    }),
                    gameVM.ColumnWidthsLoaded.Subscribe(ApplyColumnWidth)
                },
                AtBatDetailsViewModel<PracticeSession> practiceVM => new CompositeDisposable
                {
                    practiceVM.WhenAnyValue(
                        vm => vm.Column1Type.Model,
                        vm => vm.Column2Type.Model,
                        vm => vm.Column3Type.Model,
                        vm => vm.Column4Type.Model,
                        vm => vm.Column5Type.Model,
                        vm => vm.Column6Type.Model,
                        vm => vm.Model)
                    .Subscribe(_ =>
                    {
                        RefreshDataTemplates();
                    }),
                    practiceVM.RefreshDataTemplates.Subscribe(_ =>
                    {
                        RefreshDataTemplates(true);
                    }),
                    practiceVM.ColumnWidthsLoaded
                        .Subscribe(ApplyColumnWidth)
                },
                _ => null
            };
        }

        /// <summary>
        /// Array index i belongs to the column with display index i + 1. For data [120, 0, ...],
        /// the first dropdown column becomes 120 wide and is cached, while the second is sized to
        /// its dropdown's content.
        /// </summary>
        private void ApplyColumnWidth(double[] columnWidthData)
        {
            var headerRow = atBatPitcherListDataGrid.FindLogicalDescendantOfType<DataGridHeaderRow>();

            // Widths can arrive before the grid has built its header, so the grid and presenter
            // templates are applied here to create it; if it still doesn't exist there is nothing
            // to size.
            if (headerRow is null)
            {
                //force template update only if needed since otherwise watermarkDropDowns cache won't generate and throw errors later.
                atBatPitcherListDataGrid.ApplyTemplate();
                atBatPitcherListDataGrid.Presenter?.ApplyTemplate();
                headerRow = atBatPitcherListDataGrid.FindLogicalDescendantOfType<DataGridHeaderRow>();

                if (headerRow is null) return;

                headerRow.ApplyTemplate();
            }

            foreach (var cell in headerRow.GetLogicalChildren())
            {
                if (cell is DataGridCell dataGridCell)
                {
                    if (dataGridCell.GetLogicalChildren().FirstOrDefault() is WatermarkDropDown watermarkDropDown)
                    {
                        ForceMeasureWatermarkDropDown(watermarkDropDown);

                        var columnIndex = dataGridCell.Column.DisplayIndex - 1;

                        if (columnWidthData[columnIndex] != 0)
                        {
                            dataGridCell.Column.Width = new Avalonia.Controls.GridLength(columnWidthData[columnIndex]);
                            _columnWidths[columnIndex] = columnWidthData[columnIndex];
                        }
                        else
                        {
                            dataGridCell.Column.Width = new Avalonia.Controls.GridLength(watermarkDropDown.DesiredSize.Width + 20);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callers read DesiredSize right after this returns, so both measure passes must run
        /// before any width is computed from it.
        /// </summary>
        private static void ForceMeasureWatermarkDropDown(WatermarkDropDown watermarkDropDown)
        {
            // force templates to be built so watermarkDropDown is largest possible size.
            watermarkDropDown.Measure(default);
            watermarkDropDown.Measure(Avalonia.Size.Infinity);
        }

        /// <summary>
        /// Records the header repeater's children, hooks any new splitters, reloads the cache from
        /// the view model, then sizes each dropdown column. With clear false, a nonzero cached
        /// width wins. With clear true or a zero entry, the width is the dropdown's desired width
        /// plus 20, so a desired width of 85 gives 105.
        /// </summary>
        private void RefreshDataTemplates(bool clear = false)
        {
            var headerRow = atBatPitcherListDataGrid.FindLogicalDescendantOfType<DataGridHeaderRow>();

            // Returns quietly before the grid has built its header; later container-prepared
            // events or view model changes call this again.
            if (headerRow is null) return;

            var headersScollContainer = headerRow.FindVisualDescendant<DataGridRowScrollContentPresenter>("RowScrollPresenter");

            //get repeater with headers...
            Visual? repeater = headersScollContainer?.GetVisualChildren().FirstOrDefault();

            // _headerCells is only replaced when the repeater is found; otherwise drag handlers
            // keep using the previous list.
            if (repeater is not null)
            {
                //save header cell objects so we can refer to them in event handlers...
                _headerCells.Clear();
                foreach (var header in repeater.GetVisualChildren())
                {
                    _headerCells.Add(header);

                    if (header is DataGridColumnSplitter columnSplitter)
                    {
                        SubscribeToSplitterInstance(columnSplitter);
                    }
                }
            }

            // The cache is reloaded from the view model before sizing, so its widths replace
            // earlier cache entries at the same indexes.
            EnsureWidthDataFilled();

            foreach (var cell in headerRow.GetLogicalChildren())
            {
                // Display index 0 is the leading column without a dropdown and is never resized
                // here.
                if (cell is DataGridCell dataGridCell && dataGridCell.Column.DisplayIndex != 0)
                {
                    if (dataGridCell.GetLogicalChildren().FirstOrDefault() is WatermarkDropDown watermarkDropDown)
                    {
                        ForceMeasureWatermarkDropDown(watermarkDropDown);

                        // check cache for width data and restore if found.
                        _columnWidths.TryGetValue(dataGridCell.Column.DisplayIndex - 1, out var columnWidthData);
                        // TryGetValue yields 0 for a missing key, which is treated the same as no
                        // saved width.
                        if (columnWidthData != 0 && !clear)
                        {
                            dataGridCell.Column.Width = new Avalonia.Controls.GridLength(columnWidthData);
                        }
                        else
                        {
                            dataGridCell.Column.Width = new Avalonia.Controls.GridLength(watermarkDropDown.DesiredSize.Width + 20);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Sometimes the column width data for a session is only half filled after loading.  We force it to all be there by filling in zeros.
        /// </summary>
        private void EnsureWidthDataFilled()
        {
            // Entries beyond the returned array's length keep whatever the cache already held; for
            // any other data context, six zeros make every column size to its dropdown.
            var columnWidthDatas = DataContext switch
            {
                AtBatDetailsViewModel<PracticeSession> practiceVM => practiceVM.GetColumnWidths(),
                AtBatDetailsViewModel<Model.Games.Game> gameVM => gameVM.GetColumnWidths(),
                _ => [0, 0, 0, 0, 0, 0],
            };

            for (int i = 0; i < columnWidthDatas.Length; i++)
            {
                _columnWidths[i] = columnWidthDatas[i];
            }
        }

        /// <summary>
        /// The handler looks the sender up in _headerCells when the drag completes, not when it is
        /// attached, so it uses the ordering from the latest refresh.
        /// </summary>
        private void SubscribeToSplitterInstance(DataGridColumnSplitter splitter)
        {
            if (_splitterSubscriptions.Contains(splitter))
                return;

            _splitterSubscriptions.Add(splitter);

            splitter.DragCompleted += async (sender, _) =>
            {
                //splitter object isn't an item in the _headerCells list so index of sender minus 3 is an hack to get the index of the header cell we want...
                var columnSplitterIndex = _headerCells.IndexOf(sender) - 3;

                // left most header doesn't have a coresponding columnsplitter so we treat it as the 0 column
                if (columnSplitterIndex < 0)
                {
                    columnSplitterIndex = 0;
                }

                // Only dropdown column header cells are stored; if the computed position holds a
                // splitter, another element or the leading column, the drag is ignored.
                if (_headerCells[columnSplitterIndex] is not DataGridHeaderCell headerCell || headerCell.Column.DisplayIndex == 0)
                {
                    return;
                }

                // The zero-based index stored here is the same one GetColumnWidths and
                // ColumnWidthsLoaded use, so a saved width returns to the same column on load.
                _columnWidths[headerCell.Column.DisplayIndex - 1] = headerCell.Column.Width.Value;

                switch (DataContext)
                {
                    case AtBatDetailsViewModel<PracticeSession> practiceVM:
                        await practiceVM.SaveColumnWidth(headerCell.Column.DisplayIndex - 1, headerCell.Column.Width.Value);
                        break;
                    case AtBatDetailsViewModel<Model.Games.Game> gameVM:
                        await gameVM.SaveColumnWidth(headerCell.Column.DisplayIndex - 1, headerCell.Column.Width.Value);
                        break;
                    default:
                        break;
                }
            };
        }
    }
}

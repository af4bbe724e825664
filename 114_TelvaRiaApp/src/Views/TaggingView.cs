/*
 * Tagging grid view: on every arrange pass it picks how many grid columns are frozen and where the
 * compare legend sits, based on the view's width. While it has a view model it follows the
 * selected reports set, widening the Expression column for Lineups and putting its width back
 * otherwise, and refreshes the grid when a comparison row is hidden. Grid column order is kept in
 * step with the two-way OrderedColumnKeys property, and clipboard copy is wired once at
 * initialization if the view model supports it.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using TelvaRia.App.Extensions;
using TelvaRia.App.Services.DataGrid;
using TelvaRia.App.Views.Shared;
using TelvaRia.Core.ViewModels;
using TelvaRia.Model.Extensions;
using Pelberia.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;

namespace TelvaRia.App.Views
{
    public class TaggingView : NavigationViewBase<TaggingViewModel>
    {
        /// <summary>
        /// Binds two-way by default, so a binding on OrderedColumnKeys also receives values set
        /// from this side.
        /// </summary>
        public static readonly DirectProperty<TaggingView, IReadOnlyCollection<string>> OrderedColumnKeysProperty =
            AvaloniaProperty.RegisterDirect<TaggingView, IReadOnlyCollection<string>>(nameof(OrderedColumnKeys),
                c => c.OrderedColumnKeys, (c, v) => c.OrderedColumnKeys = v, defaultBindingMode: BindingMode.TwoWay);

        private static readonly FuncTemplate<Control> EmptyBorderTemplate = new FuncTemplate<Control>(() => new Border());

        private IReadOnlyCollection<string> _orderedColumnKeys;

        private readonly DataGrid _dataGrid;
        /// <summary>
        /// Holds the Expression column with the width it had when the view was built;
        /// RestoreColumnWidth puts that width back.
        /// </summary>
        private readonly (DataGridColumn Name, DataGridLength Width) _nameColumnSetting;

        private readonly ControlsPlacementHandler _placementHandler;
        /// <summary>
        /// Above a width of 1200 six columns stay frozen, otherwise four; above 1300 the legend
        /// keeps its markup placement. At 1250, for example, six columns are frozen and the legend
        /// is moved.
        /// </summary>
        private const int FrozenColumnsMinWidth = 1200;
        private const int LegendMinWidth = 1300;
        /// <summary>
        /// Holds both view model subscriptions; it is replaced on each subscribe and disposed on
        /// detach.
        /// </summary>
        private CompositeDisposable _vmSubscription;

        public TaggingView()
        {
            InitializeComponent();

            // Cache these controls to avoid fetching them every time view is resized.
            var legendControl = this.FindControl<UserControl>("CompareLegend");
            // The handler records the legend's grid row, column span and margin now, before any
            // arrange pass moves it, so restoring returns the legend to its markup values.
            _placementHandler = new ControlsPlacementHandler(legendControl);

            _dataGrid = this.FindControl<DataGrid>("DataGrid");
            // First throws if no column has the key Expression, so the markup must define one.
            var nameColumn = _dataGrid.Columns.First(c => DataGridColumnExtensions.GetKey(c) == "Expression");
            _nameColumnSetting = new ValueTuple<DataGridColumn, DataGridLength>(nameColumn, nameColumn.Width);

            this.SetupColumnsOrderInfoSync(OrderedColumnKeysProperty, _dataGrid, nameof(OrderedColumnKeys));
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        public IReadOnlyCollection<string> OrderedColumnKeys
        {
            get => _orderedColumnKeys;
            set => SetAndRaise(OrderedColumnKeysProperty, ref _orderedColumnKeys, value);
        }

        /// <summary>
        /// False when there is no view model or no selected set; true only for the set keyed
        /// Lineups.
        /// </summary>
        private bool IsDisplayingLineups => GetViewModel()?.SelectedReportsSet?.Key == "Lineups";

        /// <summary>
        /// Subscribing both here and on attachment covers either order of the two events; each
        /// subscribe disposes the previous subscriptions first, so they never pile up.
        /// </summary>
        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            SubscribeToViewModelChanges();
        }

        protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnAttachedToLogicalTree(e);

            SubscribeToViewModelChanges();
        }

        protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromLogicalTree(e);

            // Reattaching subscribes again through OnAttachedToLogicalTree.
            UnsubscribeFromViewModelChanges();
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Checked once: if no view model is set at initialization, copy is not wired. The
            // lambdas read the view model at copy time, so they use whichever reports set and view
            // option are selected then.
            if (GetViewModel()?.IsClipboardCopySupported ?? false)
            {
                var gridClipboardContentProviderFactory = new TaggingGridClipboardContentProviderFactory();

                _dataGrid.HandleCopyToClipboard(
                    () => gridClipboardContentProviderFactory.GetContentProvider(GetViewModel().SelectedReportsSet.Key),
                    () => GetViewModel().SelectedReportsSet.Options.SelectedViewOption
                );
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Both adjustments use the final size of this pass, before the base class arranges the
            // children.
            FreezeGridColumns(finalSize);
            AdjustLegendPlacement(finalSize);

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// WhenAnyValue also emits the current set when subscribed, so this runs once at
        /// subscription too; Bounds supplies the size because this runs outside an arrange pass.
        /// </summary>
        private void OnSelectedReportsSetChanged()
        {
            if (IsDisplayingLineups)
            {
                SetColumnWidth(_nameColumnSetting, new DataGridLength(550));
            }
            else
            {
                RestoreColumnWidth(_nameColumnSetting);
            }

            FreezeGridColumns(Bounds.Size);
        }

        private void SetColumnWidth(
            (DataGridColumn Column, DataGridLength Width) columnSetting, DataGridLength newWidth)
        {
            columnSetting.Width = columnSetting.Column.Width;
            columnSetting.Column.Width = newWidth;
        }

        private void RestoreColumnWidth((DataGridColumn Column, DataGridLength Width) columnSetting)
        {
            columnSetting.Column.Width = columnSetting.Width;
        }

        private void UnsubscribeFromViewModelChanges()
        {
            _vmSubscription?.Dispose();
        }

        private void SubscribeToViewModelChanges()
        {
            UnsubscribeFromViewModelChanges();

            var viewModel = GetViewModel();

            if (viewModel == null)
            {
                return;
            }

            // A new CompositeDisposable is needed each time, because a disposed one disposes
            // anything added to it afterwards.
            _vmSubscription = new CompositeDisposable();

            var subscription =
                viewModel.WhenAnyValue(vm => vm.SelectedReportsSet)
                    .Subscribe(_ => OnSelectedReportsSetChanged());

            // Switch follows only the current set's ShowComparisonRow and drops the previous set's
            // stream; when the value is false while the comparison has a model, the grid's
            // collection view is refreshed. A null ItemsSource is skipped.
            var innerSubscription =
                viewModel.WhenAnyValue(vm => vm.SelectedReportsSet)
                    .Where(rs => rs != null)
                    .Select(rs => rs.Comparison.WhenAnyValue(c => c.ShowComparisonRow))
                    .Switch()
                    .Where(v => viewModel.SelectedReportsSet.Comparison.Model != null && !v)
                    .SubscribeDispatched(_ => ((DataGridCollectionView)_dataGrid.ItemsSource)?.Refresh());

            _vmSubscription.Add(subscription);
            _vmSubscription.Add(innerSubscription);
        }

        private void FreezeGridColumns(Size viewSize)
        {
            var viewWidth = viewSize.Width;

            // For example, a width of 1000 gives four frozen columns and a width of 1201 gives
            // six.
            _dataGrid.FrozenColumnCount = viewWidth > FrozenColumnsMinWidth ? 6 : 4;
        }

        private TaggingViewModel GetViewModel()
        {
            // The cast throws if DataContext holds any type other than TaggingViewModel.
            return DataContext == null ? null : (TaggingViewModel)DataContext;
        }

        private void AdjustLegendPlacement(Size viewSize)
        {
            if (viewSize.Width > LegendMinWidth)
            {
                _placementHandler.RestoreLegendPlacementProperties();
            }
            else
            {
                // Narrow layout: the legend moves to row 0, spans six columns and gets a right
                // margin of -4.
                _placementHandler.ApplyLegendPlacementProperties(0, 6, new Thickness(0, 0, -4, 0));
            }
        }

        /// <summary>
        /// Moves the compare legend between its markup placement, captured in the constructor, and
        /// a narrow-layout placement that the caller supplies.
        /// </summary>
        private class ControlsPlacementHandler
        {
            private readonly UserControl _legendControl;
            private readonly int _legendRow;
            private readonly int _legendColumnSpan;
            private readonly Thickness _legendMargin;

            public ControlsPlacementHandler(UserControl legendControl)
            {
                _legendControl = legendControl;
                _legendRow = Grid.GetRow(legendControl);
                _legendColumnSpan = Grid.GetColumnSpan(legendControl);
                _legendMargin = legendControl.Margin;
            }

            public void RestoreLegendPlacementProperties()
            {
                Grid.SetRow(_legendControl, _legendRow);
                Grid.SetColumnSpan(_legendControl, _legendColumnSpan);
                _legendControl.Margin = _legendMargin;
            }

            public void ApplyLegendPlacementProperties(int row, int columnSpan, Thickness margin)
            {
                Grid.SetRow(_legendControl, row);
                Grid.SetColumnSpan(_legendControl, columnSpan);
                _legendControl.Margin = margin;
            }
        }
    }
}

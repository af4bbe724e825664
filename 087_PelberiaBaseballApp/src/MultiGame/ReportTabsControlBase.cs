/*
 * Provides a base control for a strip of report tabs shown in a ListBox, with drag-and-drop
 * reordering, inline renaming and a remembered horizontal scroll position. A subclass must call
 * Init with its ListBox. Init attaches pointer and drag handlers to each tab container as it is
 * prepared and removes them as it is cleared, and it hooks TemplateApplied for the scroll viewer
 * and window subscriptions. A drag runs through OnClickTab, DoDrag, DragOver/DragLeave/Drop and
 * then OrderedTabs, which passes the dragged and target tabs to the view model's Reorder. The
 * scroll offset is shared through the navigation state provider, where a negative value asks for
 * the selected tab to be scrolled into view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.VisualTree;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Controls;
using Pelberia.Controls.Converters;
using Splat;

namespace Pelberia.Baseball.App.MultiGame;

public abstract class ReportTabsControlBase : UserControl
{
    #region Fields

    /// <summary>
    /// Last window state seen, compared on each change so offsets are only sent for changes between
    /// non-minimized states.
    /// </summary>
    private WindowState _prevWindowState;

    /// <summary>
    /// Tab hovered by the previous DragOver; its borders are cleared when the hover moves to
    /// another tab.
    /// </summary>
    private ZoneSprayChartReport _prevTab;

    /// <summary>
    /// Fields to work DragDrop 
    /// </summary>
    private Point _mousePos;               // start drag position
    /// <summary>
    /// Pixel distance in either axis that the pointer must move from the press point before a drag
    /// starts.
    /// </summary>
    private const int MouseMoveThresholdForDragDropStart = 3;
    private ListBox _sprayChartReportListBox;
    /// <summary>
    /// Drop target, set by Drop, or by DragLeave when the pointer leaves the last tab; read by
    /// OrderedTabs.
    /// </summary>
    private ZoneSprayChartReport _itemToReplace;
    /// <summary>
    /// Tab being dragged, set in DoDrag; DragOver compares hovered tabs against its index.
    /// </summary>
    private ZoneSprayChartReport _itemDropping;

    protected ReportTabsControlBase()
    {
    }

    private readonly INavigationStateProvider _navigationStateProvider = Locator.Current.GetService<INavigationStateProvider>()!;
    /// <summary>
    /// False while this control publishes a scroll position itself, so the provider listener below
    /// skips positions that came from here if the provider calls it during Send.
    /// </summary>
    private bool _isHandle = true;

    /// <summary>
    /// On macOS the drag offers Copy, elsewhere Move; DoDrag treats only a drag that ends with this
    /// same effect as completed.
    /// </summary>
    private readonly DragDropEffects _dragDropEffects =
        RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? DragDropEffects.Copy : DragDropEffects.Move;

    /// <summary>
    /// Initialize fields with DoDrag, Drop event
    /// </summary>
    protected void Init(ListBox sprayChartReportListBox)
    {
        // Stored for the event handlers, which all read the strip through this field, so Init must
        // run before any tab is pressed or dragged.
        _sprayChartReportListBox = sprayChartReportListBox;

        // Collects the subscriptions made here; they are all disposed together when this control
        // leaves the logical tree.
        var subs = new CompositeDisposable();

        #region ContainerPrepared and ContainerClearing

        Observable.FromEventPattern<ContainerPreparedEventArgs>(sprayChartReportListBox, "ContainerPrepared")
            .Subscribe(m =>
            {
                if (m.EventArgs.Container is not ListBoxItem item) return;

                // Do not rely on ContainerPrepared alone: ContentControl.Content may not be applied yet.
                InitializeReportTabHeaderContainer(item);

                // Bubbling handlers so presenter re-creating descendants still forwards events.
                item.AddHandler(
                    InputElement.PointerPressedEvent,
                    OnClickTab,
                    RoutingStrategies.Direct | RoutingStrategies.Bubble,
                    handledEventsToo: true);
                // Removed again on ContainerClearing, so a container that is recycled and prepared
                // again does not receive the handlers twice.
                item.AddHandler(
                    InputElement.PointerMovedEvent,
                    DoDrag,
                    RoutingStrategies.Direct | RoutingStrategies.Bubble);

                item.AddHandler(
                    DragDrop.DropEvent,
                    Drop,
                    RoutingStrategies.Direct | RoutingStrategies.Bubble);
                item.AddHandler(
                    DragDrop.DragOverEvent,
                    DragOver,
                    RoutingStrategies.Direct | RoutingStrategies.Bubble);
                item.AddHandler(
                    DragDrop.DragLeaveEvent,
                    DragLeave,
                    RoutingStrategies.Direct | RoutingStrategies.Bubble);
            })
            .DisposeWith(subs);

        // Mirrors the handler registration above for containers leaving the list.
        Observable.FromEventPattern<ContainerClearingEventArgs>(sprayChartReportListBox, "ContainerClearing")
            .Subscribe(m =>
            {
                if (m.EventArgs.Container is not ListBoxItem item) return;

                item.RemoveHandler(InputElement.PointerPressedEvent, OnClickTab);
                item.RemoveHandler(InputElement.PointerMovedEvent, DoDrag);
                item.RemoveHandler(DragDrop.DropEvent, Drop);
                item.RemoveHandler(DragDrop.DragOverEvent, DragOver);
                item.RemoveHandler(DragDrop.DragLeaveEvent, DragLeave);
            })
            .DisposeWith(subs);

        #endregion

        // Drops are allowed from the start and later follow the view model's IsLoadingTabs, so
        // tabs cannot be reordered while they load.
        DragDrop.SetAllowDrop(sprayChartReportListBox, true);

        #region Subscribe for VM changed

        // Only the first DataContext that is a ZoneSprayChartsViewModelBase is followed; a later
        // DataContext swap is not picked up here.
        this
            .GetObservable(DataContextProperty)
            .OfType<ZoneSprayChartsViewModelBase>()
            .Take(1)
            .Subscribe(s =>
            {
                s.WhenAnyValue(vm => vm.IsLoadingTabs)
                    .Subscribe(isLoadingTabs =>
                    {
                        DragDrop.SetAllowDrop(sprayChartReportListBox, !isLoadingTabs);
                    });
            })
            .DisposeWith(subs);

        #endregion

        #region Subscribe for sprayChartReportListBox.Items changed

        // Each time the ListBox receives a non-empty item set, any saved scroll offset is
        // reapplied.
        sprayChartReportListBox.WhenAnyValue(vm => vm.Items)
            .Where(w => w?.Any() == true)
            .Subscribe(a =>
            {
                var localViewModelBase =
                    (ZoneSprayChartsViewModelBase)sprayChartReportListBox.DataContext!;
                var horizontalPosition = _navigationStateProvider.SaveHorizontalPositionScrollTabs.GetCurrentOrDefault();

                // A null saved position means no position was stored, so the strip keeps its
                // current scroll.
                if (localViewModelBase is null || !horizontalPosition.HasValue) return;
                // Wait ListBox.Scroll has been initialized
                this.InvokeAfterLayoutUpdated(() => { sprayChartReportListBox.Scroll.Offset = new Vector(horizontalPosition.GetValueOrDefault(), 0); });

            })
            .DisposeWith(subs);

        #endregion

        sprayChartReportListBox.TemplateApplied += _sprayChartReportListBox_TemplateApplied;

        // Reacts to positions sent by any source; nothing is done until the strip has a scroll
        // viewer and a selected tab.
        _navigationStateProvider.SaveHorizontalPositionScrollTabs
            .Listen(this, position =>
            {
                if (!_isHandle || sprayChartReportListBox is null ||
                    sprayChartReportListBox?.Scroll is null ||
                    sprayChartReportListBox?.SelectedItem is null)
                {
                    return;
                }

                this.InvokeAfterLayoutUpdated(() =>
                {
                    // A null position fails this lifted comparison, so null is treated like a
                    // negative request and scrolls to the selected tab.
                    if (position >= 0.0)
                    {
                        // Click on tab item, position of scroll equals position of selected tab
                        sprayChartReportListBox.Scroll.Offset = new Vector(position.GetValueOrDefault(), 0);
                        return;
                    }
                    // Change settings (landscape of orientation) or delete tab
                    _isHandle = false;

                    MoveScrollToSelectedItem();

                    _isHandle = true;
                });
            }).DisposeWith(subs);

        // Disposes everything gathered in subs once, on the first detach from the logical tree.
        Observable.FromEventPattern(this, "DetachedFromLogicalTree")
            .Take(1)
            .Subscribe(_ => subs.Dispose());
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The strip is initialized before it joins a window; the window's state is read once it is there.
        var window = GetWindow();
        // With no window yet, the state falls back to the enum default.
        _prevWindowState = window?.WindowState ?? default;
    }

    private Window? GetWindow()
    {
        // Returns null while the control has no parent or is not hosted in a Window.
        return (this.Parent as Visual)?.GetVisualRoot() as Window;
    }

    private void _sprayChartReportListBox_TemplateApplied(object? sender, TemplateAppliedEventArgs e)
    {
        var subs = new CompositeDisposable();

        #region Subscribe for ListBox.Scroll.Offset change

        // Looks up the ListBox's template part by name; scroll changes are read from it rather
        // than from the ListBox.
        var scrollViewer = e.NameScope.Get<ScrollViewer>("PART_ScrollViewer");

        // Offsets are published only while the pointer is over the strip and a tab is selected,
        // which restricts this to user scrolling rather than layout-driven changes.
        scrollViewer.GetObservable(ScrollViewer.OffsetProperty)
            .Where(_ => _sprayChartReportListBox?.SelectedItem is not null && scrollViewer?.IsPointerOver == true)
            .Subscribe(position =>
            {
                _isHandle = false;
                _navigationStateProvider.SaveHorizontalPositionScrollTabs.Send(position.X);
                _isHandle = true;
            })
            .DisposeWith(subs);
        #endregion

        var window = GetWindow();
        if (window is not null)
        {
            // Resizing the window can change the strip's offset, so the current offset is
            // republished on a real state change.
            window.WhenAnyValue(w => w.WindowState)
                .Where(_ => this._sprayChartReportListBox?.SelectedItem is not null)
                .Subscribe(windowState =>
                {
                    var localViewModelBase = (ScrollViewer?)this._sprayChartReportListBox.Scroll;
                    // For example, Normal to Maximized sends the offset; Normal to Minimized and
                    // Minimized to Normal do not, yet _prevWindowState is still updated each time.
                    if (windowState != _prevWindowState &&
                        windowState != WindowState.Minimized &&
                        _prevWindowState != WindowState.Minimized &&
                        localViewModelBase is not null)
                    {
                        _navigationStateProvider.SaveHorizontalPositionScrollTabs.Send(localViewModelBase.Offset.X);
                    }

                    _prevWindowState = windowState;

                })
                .DisposeWith(subs);
        }


        // Runs once for the first item set; a stored negative position scrolls the selected tab
        // into view after layout, while a null position fails the comparison and does nothing.
        _sprayChartReportListBox.WhenAnyValue(vm => vm.Items)
            .Where(w => w is not null)
            .Take(1)
            .Subscribe(a =>
            {
                var horizontalPosition = _navigationStateProvider.SaveHorizontalPositionScrollTabs.GetCurrentOrDefault();

                if (horizontalPosition < 0.0)
                {
                    this.InvokeAfterLayoutUpdated(MoveScrollToSelectedItem);
                }
            })
            .DisposeWith(subs);

        Observable.FromEventPattern(this, "DetachedFromLogicalTree")
            .Take(1)
            .Subscribe(_ => subs.Dispose());
    }

    #endregion

    private void MoveScrollToSelectedItem()
    {
        // Scrolls first, then publishes the resulting offset, so the stored value becomes a real
        // non-negative position.
        _sprayChartReportListBox.ScrollIntoView(_sprayChartReportListBox.SelectedItem!);
        var localViewModelBase = _sprayChartReportListBox.Scroll as ScrollViewer;
        _navigationStateProvider.SaveHorizontalPositionScrollTabs.Send(localViewModelBase!.Offset.X);
    }

    private void DragLeave(object? sender, RoutedEventArgs e)
    {
        var item = (ZoneSprayChartReport)((ListBoxItem)sender!).DataContext!;
        var items = _sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>().ToArray();

        // Acts only when the pointer leaves the last tab: that tab gets the end border and becomes
        // the drop target, so dropping past the end of the strip targets it.
        if ((items!.IndexOf(item) == items.Count() - 1) && item is not null)
        {
            ClearBordersOfAllTabs(items!);

            item.IsStartTabDragAndDrop = false;
            item.IsEndTabDragAndDrop = true;

            _itemToReplace = item;
        }
    }

    /// <summary>
    /// Prepare for Drag and Drop
    /// </summary>
    private void OnClickTab(object? sender, PointerPressedEventArgs e)
    {
        var item = (ListBoxItem)sender!;
        // The press point is relative to the tab and is the origin for the drag threshold in
        // DoDrag.
        _mousePos = e.GetPosition(item);
    }

    /// <summary>
    /// Drag and Drop of ListViewItem(EventInstance)
    /// </summary>
    private async void DoDrag(object? sender, PointerEventArgs e)
    {
        var item = (ListBoxItem)sender!;
        var properties = e.GetCurrentPoint(item).Properties;
        var point = e.GetCurrentPoint(item).Position;

        // Moves without the left button held never start a drag.
        if (!properties.IsLeftButtonPressed)
        {
            return;
        }

        // Example: press at (10,5) and move to (12,7) gives 2 and 2, so nothing happens; moving to
        // (13,5) gives 3 in X, so the drag starts.
        if (Math.Abs(point.X - _mousePos.X) < MouseMoveThresholdForDragDropStart &&
            Math.Abs(point.Y - _mousePos.Y) < MouseMoveThresholdForDragDropStart)
        {
            return;
        }

        var itemToMove = (ZoneSprayChartReport)item.DataContext!;

        var dataObject = new DataObject();
        // The payload is the tab name followed by its current index, e.g. "Zones" at index 2 gives
        // "Zones2".
        var text = ((ZoneSprayChartReport)item.Content!).Name +
                   GetOrderNumber(itemToMove);
        dataObject.Set("ReportTab", text);

        _itemDropping = itemToMove;

        // Awaits the whole drag; Drop on the target runs before this returns, so _itemToReplace is
        // already set when OrderedTabs reads it.
        if (await DragDrop.DoDragDrop(e, dataObject, _dragDropEffects) == _dragDropEffects)
        {
            OrderedTabs(itemToMove);
        }

        // Borders are cleared whether or not the drop reordered anything.
        if (_sprayChartReportListBox.Items is object)
            ClearBordersOfAllTabs(_sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>());
    }

    private int GetOrderNumber(ZoneSprayChartReport report)
    {
        // Returns the tab's position in the current item order.
        return _sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>().IndexOf(report);
    }

    /// <summary>
    /// Running when drag source is dropped
    /// </summary>
    private void Drop(object? sender, DragEventArgs e)
    {
        var item = (ZoneSprayChartReport)((ListBoxItem)sender!).Content!;

        // Records the tab under the pointer as the drop target, replacing any target left by
        // DragLeave.
        if (_itemToReplace?.Equals(item) != true)
        {
            _itemToReplace = item;
        }

        if (_sprayChartReportListBox.Items is object)
            ClearBordersOfAllTabs(_sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>());
    }

    /// <summary>
    /// Running when drag item passes over the actual item
    /// </summary>
    private void DragOver(object? sender, DragEventArgs e)
    {
        var item = (ListBoxItem)sender!;
        // Limits the offered effects to this platform's single effect, matching the check in
        // DoDrag.
        e.DragEffects &= _dragDropEffects;

        var c = (ZoneSprayChartReport)item?.Content!;
        if (c is not null && !c.Equals(_prevTab) && _prevTab is not null)
        {
            _prevTab.IsStartTabDragAndDrop = false;
            _prevTab.IsEndTabDragAndDrop = false;
        }
        
        var items = _sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>().ToArray();

        // Clear bordes of all tabs
        ClearBordersOfAllTabs(items);

        if (c is not null)
        {
            var indexTabDraggedOver = items!.IndexOf(c);
            // Hovering over the dragged tab itself paints no border.
            if (!ReferenceEquals(c,_itemDropping))
            {
                var indexTabDraggedOver1 = items!.IndexOf(c);
                var indexItemDropping1 = items!.IndexOf(_itemDropping!);
                // Hovering at or before the dragged tab's index marks the gap before the hovered
                // tab. Example with A,B,C,D while dragging D over B: B gets the start border and A
                // the end border.
                if (indexTabDraggedOver1 <= indexItemDropping1)
                {
                    // Set border of tab dragged over  
                    c.IsStartTabDragAndDrop = true;
                    c.IsEndTabDragAndDrop = false;

                    // Set end border of tab located before tab dragged over 
                    if (indexTabDraggedOver > 0)
                    {
                        var prevTab = items!.ElementAt(indexTabDraggedOver! - 1);

                        prevTab.IsEndTabDragAndDrop = true;
                        prevTab.IsStartTabDragAndDrop = false;
                    }
                }
                else
                {
                    // Set border of tab dragged over 
                    c.IsStartTabDragAndDrop = false;
                    c.IsEndTabDragAndDrop = true;

                    // Clear border of tab located before tab dragged over 
                    if (indexTabDraggedOver > 0)
                    {
                        var prevTab = items!.ElementAt(indexTabDraggedOver! - 1);
                        prevTab.IsEndTabDragAndDrop = false;
                        prevTab.IsStartTabDragAndDrop = false;
                    }
                    // Set start border of tab located after tab dragged over 
                    if (indexTabDraggedOver < (items!.Count() - 1))
                    {
                        var tab = items!.ElementAt(indexTabDraggedOver! + 1);

                        tab.IsEndTabDragAndDrop = false;
                        tab.IsStartTabDragAndDrop = true;
                    }
                }
            }

            // Remembered so the next DragOver on another tab can reset this one.
            _prevTab = c;
        }
    }

    private static void ClearBordersOfAllTabs(IEnumerable<ZoneSprayChartReport> items)
    {
        // Applies the same reset action to each tab in the list.
        items.DoNow(ClearBordersOfTab());
    }

    private static Action<ZoneSprayChartReport> ClearBordersOfTab()
    {
        return d =>
        {
            d.IsStartTabDragAndDrop = false;
            d.IsEndTabDragAndDrop = false;
        };
    }
    /// <summary>
    /// Manage the order of report item
    /// </summary>
    /// <param name="itemToMove">Tab to move</param>
    private void OrderedTabs(ZoneSprayChartReport itemToMove)
    {
        // No reorder is done without items or a target, or when the tab was dropped on itself.
        if (_sprayChartReportListBox.Items is null ||
            itemToMove is null || _itemToReplace is null ||
            itemToMove.Equals(_itemToReplace))
        {
            return;
        }

        var viewModel = (ZoneSprayChartsViewModelBase?)_sprayChartReportListBox.DataContext;

        if (viewModel is null) return;

        var items = _sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>().ToArray();

        var index = items!.IndexOf(_itemToReplace);
        var addItem = items!.IndexOf(itemToMove);

        // When the target sits after the moved tab, true is passed; otherwise the target's
        // end-border flag at the moment of the call is passed.
        if (index > addItem)
        {
            viewModel.Reorder(_itemToReplace, itemToMove, true);
        }
        else
        {
            viewModel.Reorder(_itemToReplace, itemToMove, _itemToReplace.IsEndTabDragAndDrop);
        }
    }

    private void InitializeReportTabHeaderContainer(ListBoxItem container)
    {
        if (container is null)
            return;

        // Deferred until after layout, when the container's presenter child and its TextBox exist.
        container.InvokeAfterLayoutUpdated(() =>
        {
            InitRenameTextBoxBehavior(container);
        });
    }

    private static void SyncTextBoxFromModel(TextBox textBox, string? name)
    {
        textBox.Text = name ?? string.Empty;
    }

    private static void InitRenameTextBoxBehavior(ListBoxItem container)
    {
        var header = container?.Presenter?.Child;
        if (header is null) return;

        // The rename box is found by name among the header's visual descendants; headers without
        // it, or without a ReportTabViewModel, get no rename behavior.
        TextBox? txtTabName = header.FindVisualDescendant<TextBox>("txtTabName");
        var vmTab = txtTabName?.DataContext as ReportTabViewModel;
        if (vmTab is null) return;

        var subs = new CompositeDisposable();
        // Entering rename mode loads the model's current name, selects it and focuses the box so
        // typing replaces it.
        vmTab.WhenAnyValue(vm => vm.IsInRenameMode)
            .Where(value => value)
            .Subscribe(_ =>
            {
                SyncTextBoxFromModel(txtTabName!, vmTab.Model?.Name);
                txtTabName!.SelectAll();
                txtTabName.Focus();
            })
            .DisposeWith(subs);
        // Losing focus while renaming commits the text just as Enter does.
        Observable.FromEventPattern(txtTabName, "LostFocus")
            .Where(_ => vmTab.Model != null && vmTab.IsInRenameMode)
            .Subscribe(_ =>
            {
                // The text is read back from the model after Rename, so the box shows the name the
                // model actually kept.
                vmTab.Model!.Rename(txtTabName!.Text!, false);
                SyncTextBoxFromModel(txtTabName, vmTab.Model.Name);
                vmTab.IsInRenameMode = false;
            })
            .DisposeWith(subs);
        Observable.FromEventPattern<KeyEventArgs>(txtTabName, "KeyDown")
            .Where(_ => vmTab.Model != null && vmTab.IsInRenameMode)
            .Subscribe(e =>
            {
                // Escape discards the edit by reloading the model's name; Enter commits it. Both
                // mark the key handled and leave rename mode, and other keys pass through.
                switch (e.EventArgs.Key)
                {
                    case Key.Escape:
                        SyncTextBoxFromModel(txtTabName!, vmTab.Model!.Name);
                        vmTab.IsInRenameMode = false;
                        e.EventArgs.Handled = true;
                        break;
                    case Key.Enter:
                        vmTab.Model!.Rename(txtTabName!.Text!, false);
                        SyncTextBoxFromModel(txtTabName, vmTab.Model.Name);
                        vmTab.IsInRenameMode = false;
                        e.EventArgs.Handled = true;
                        break;
                }
            })
            .DisposeWith(subs);
        // These subscriptions live only as long as the container stays in the logical tree.
        Observable.FromEventPattern(container, "DetachedFromLogicalTree").Take(1).Subscribe(_ => subs.Dispose());
    }

    #region Converters
    /// <summary>
    /// Maps the border flag to a brush: false gives gray, true an opaque blue-gray (148,160,175).
    /// </summary>
    public static IValueConverter SetBorderColor { get; } =
        new FuncValueConverter<bool, IBrush>(value =>
        {
            if (value is false)
            {
                return Brushes.Gray;
            }

            return new SolidColorBrush(Color.FromArgb(255, 148, 160, 175));
        });

    /// <summary>
    /// Draws the border 3 wide when the flag is true, otherwise 2.
    /// </summary>
    public static IValueConverter SetBorderWidth { get; } =
        new FuncValueConverter<bool, double>(value =>
        {
            if (value is false)
            {
                // default value
                return 2;
            }

            return 3;
        });

    public static IMultiValueConverter ChangeEnabledConverter { get; } =
        new FuncValuesConverter<bool, bool, DataFilterMode, bool>(ChangeSomeUIDataPanelOnly);

    /// <summary>
    /// Shares the rule with ChangeEnabledConverter: for example, in DataPanel mode with tabs
    /// loading the rule returns false, giving opacity 0.3; in every other case it is 1.
    /// </summary>
    public static IMultiValueConverter ChangeOpacityConverter { get; } =
        new FuncValuesConverter<bool, bool, DataFilterMode, double>((isLoadingTabs, isLoadDataFilter, dataFilterMode) =>
            ChangeSomeUIDataPanelOnly(isLoadingTabs, isLoadDataFilter, dataFilterMode) ? 1 : 0.3);

    private static bool ChangeSomeUIDataPanelOnly(bool isLoadingTabs, bool isLoadDataFilter,
        DataFilterMode dataFilterMode)
    {
        // Controls are disabled (and dimmed to 0.3 opacity) only in DataPanel mode while tabs
        // or the data filter are loading. In every other mode they stay enabled.
        return dataFilterMode != DataFilterMode.DataPanel || !(isLoadDataFilter || isLoadingTabs);
    }

    #endregion
}

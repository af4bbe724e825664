/*
 * Shows the spray chart report tabs as a horizontal list box and adds drag-and-drop reordering, a
 * remembered horizontal scroll offset and rename-on-demand tab headers. Each item container gets
 * pointer and drag handlers when it is prepared, and they are removed when it is cleared. While a
 * tab is dragged, the tabs carry start and end border flags that mark where it will land. The drop
 * target chosen during the drag goes to the view model's Reorder once the drag ends. The scroll
 * offset goes through the navigation state provider in both directions, and the _isHandle flag
 * keeps the control's own sends from being applied back to itself.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Data;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Reactive;
using Avalonia.VisualTree;
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Controls;
using Pelberia.Controls.Converters;
using Splat;

namespace Pelberia.Baseball.App.MultiGame;

public sealed partial class ReportTabsControl : UserControl
{
    /// <summary>
    /// Assigned in InitializeComponent by looking the list box up by name, so every use of it must
    /// come after that call.
    /// </summary>
    internal global::Avalonia.Controls.ListBox sprayChartReportListBox;

    /// <summary>
    /// Loads the XAML first, because the named list box only exists once the markup is loaded.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        sprayChartReportListBox = this.FindControl<global::Avalonia.Controls.ListBox>("sprayChartReportListBox");
    }

    private readonly INavigationStateProvider _navigationStateProvider;
    /// <summary>
    /// When false, the provider listener set up in the constructor returns at once, so offsets this
    /// control sends itself are not applied back to the list box.
    /// </summary>
    private bool _isHandle = true;
    /// <summary>
    /// Last seen window state; a saved offset is re-sent only when the state changes between two
    /// non-minimized states.
    /// </summary>
    private WindowState _prevWindowState;
    /// <summary>
    /// Tab last hovered during a drag; its border flags are reset when the pointer moves to a
    /// different tab.
    /// </summary>
    private ZoneSprayChartReport? _prevTab;
    /// <summary>
    /// Pointer position on the pressed tab, relative to that tab; DoDrag measures the drag
    /// threshold from here.
    /// </summary>
    private Point _mousePos;
    private const int MouseMoveThresholdForDragDropStart = 3;
    /// <summary>
    /// On macOS drags use Copy, elsewhere Move; DoDrag reorders only when the drag result equals
    /// this value.
    /// </summary>
    private readonly DragDropEffects _dragDropEffects = RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? DragDropEffects.Copy : DragDropEffects.Move;
    /// <summary>
    /// Tab the dragged one will be placed against, set by Drop or, for the last tab, by DragLeave.
    /// </summary>
    private ZoneSprayChartReport? _itemToReplace;
    /// <summary>
    /// Tab currently being dragged, used by DragOver to choose which side of the hovered tab to
    /// mark.
    /// </summary>
    private ZoneSprayChartReport? _itemDropping;

    public ReportTabsControl()
    {
        // Resolved through the Splat locator; the null-forgiving operator assumes the service is
        // registered.
        _navigationStateProvider = Locator.Current.GetService<INavigationStateProvider>()!;
        InitializeComponent();
        // In the designer no handlers or subscriptions are created, so the control only renders
        // its markup.
        if (Avalonia.Controls.Design.IsDesignMode) return;

        var subs = new CompositeDisposable();
        Observable.FromEventPattern<ContainerPreparedEventArgs>(sprayChartReportListBox, nameof(ListBox.ContainerPrepared))
            .Subscribe(m =>
            {
                if (m.EventArgs.Container is not ListBoxItem lbi) return;
                InitializeReportTabHeaderContainer(lbi);
                // Also listens for handled events, so the press position is still recorded when
                // the list box item marks the press as handled during selection.
                lbi.AddHandler(InputElement.PointerPressedEvent, OnClickTab, RoutingStrategies.Direct | RoutingStrategies.Bubble, true);
                lbi.AddHandler(InputElement.PointerMovedEvent, DoDrag);
                lbi.AddHandler(DragDrop.DropEvent, Drop);
                lbi.AddHandler(DragDrop.DragOverEvent, DragOver);
                lbi.AddHandler(DragDrop.DragLeaveEvent, DragLeave);
            }).DisposeWith(subs);

        Observable.FromEventPattern<ContainerClearingEventArgs>(sprayChartReportListBox, nameof(ListBox.ContainerClearing))
            .Subscribe(m =>
            {
                if (m.EventArgs.Container is not ListBoxItem lbi) return;
                lbi.RemoveHandler(InputElement.PointerPressedEvent, OnClickTab);
                lbi.RemoveHandler(InputElement.PointerMovedEvent, DoDrag);
                lbi.RemoveHandler(DragDrop.DropEvent, Drop);
                lbi.RemoveHandler(DragDrop.DragOverEvent, DragOver);
                lbi.RemoveHandler(DragDrop.DragLeaveEvent, DragLeave);
            }).DisposeWith(subs);

        // Drops are allowed at first; the subscription below then turns them off for as long as
        // the view model is loading tabs.
        sprayChartReportListBox.SetValue(DragDrop.AllowDropProperty, true);
        // Only the first ZoneSprayChartsViewModelBase DataContext is followed; a later replacement
        // is not tracked.
        this.GetObservable(DataContextProperty)
            .OfType<ZoneSprayChartsViewModelBase>()
            .Take(1)
            .Subscribe(s =>
            {
                s.WhenAnyValue(vm => vm.IsLoadingTabs)
                    .Subscribe(isLoadingTabs => sprayChartReportListBox.SetValue(DragDrop.AllowDropProperty, !isLoadingTabs))
                    .DisposeWith(subs);
            })
            .DisposeWith(subs);

        // Each time the items become non-empty, any saved offset is applied after the next layout
        // pass, when the tabs have been measured and the offset can be reached.
        sprayChartReportListBox.WhenAnyValue(vm => vm.Items)
            .Where(w => w != null && w.Any())
            .Subscribe(_ =>
            {
                if (this.sprayChartReportListBox.DataContext is ZoneSprayChartsViewModelBase vm)
                {

                    double? horizontalScrollPosition = _navigationStateProvider.SaveHorizontalPositionScrollTabs.GetCurrentOrDefault();
                    
                    if (vm is not null && horizontalScrollPosition.HasValue)
                    {
                        this.InvokeAfterLayoutUpdated(() =>
                        {
                            this.sprayChartReportListBox.Scroll.Offset = new Vector(horizontalScrollPosition.Value, 0);
                        });
                    }
                }

            })
            .DisposeWith(subs);

        sprayChartReportListBox.TemplateApplied += _sprayChartReportListBox_TemplateApplied;


        // Applies offsets that others send to the provider. A non-negative value sets the scroll
        // offset directly; a negative or null value fails the >= test and scrolls the selected tab
        // into view instead.
        _navigationStateProvider.SaveHorizontalPositionScrollTabs
            .Listen(this, position =>
             {
                 // Ignored while this control is sending its own offset, or when the list box has
                 // no scroll viewer or no selection yet.
                 if (!_isHandle || sprayChartReportListBox == null || sprayChartReportListBox?.Scroll == null || sprayChartReportListBox?.SelectedItem == null) 
                     return;

                 this.InvokeAfterLayoutUpdated(() =>
                 {
                     if (position >= 0)
                     {
                         sprayChartReportListBox.Scroll.Offset = new Vector(position.Value, 0);
                     }
                     else
                     {
                         // MoveScrollToSelectedItem sends the resulting offset, so the flag is
                         // cleared around it to keep that send from being handled by this listener
                         // again.
                         _isHandle = false;
                         MoveScrollToSelectedItem();
                         _isHandle = true;
                     }
                 });
             })
            .DisposeWith(subs);

        // The event is looked up by name; on the first detach, all subscriptions made in the
        // constructor are disposed together.
        Observable.FromEventPattern(this, "DetachedFromLogicalTree")
            .Take(1)
            .Subscribe(_ => subs.Dispose());
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // The window can still be null here if the control is not yet in a window; the previous
        // state then keeps its default until the first window state change.
        Window? window = this.GetWindow();
        if (window != null)
        {
            _prevWindowState = window.WindowState;
        }
    }
    private Window? GetWindow()
    {
        // Finds the window through the parent's visual root; returns null when the root is not a
        // Window.
        return (Parent as Visual)?.GetVisualRoot() as Window;
    }
    private void _sprayChartReportListBox_TemplateApplied(object? sender, TemplateAppliedEventArgs e)
    {
        var subs = new CompositeDisposable();

        // The template's scroll viewer is fetched by its part name, since the scroll offset is
        // read from it.
        var scrollViewer = e.NameScope.Get<ScrollViewer>("PART_ScrollViewer");

        // Saves the offset only when it changes while the pointer is over the strip and a tab is
        // selected, so it is not saved when no tab is selected or the pointer is elsewhere.
        scrollViewer.GetObservable(ScrollViewer.OffsetProperty)
                .Where(w => sprayChartReportListBox?.SelectedItem != null && scrollViewer?.IsPointerOver == true)
                .Subscribe(position =>
                {
                    this._isHandle = false;
                    _navigationStateProvider.SaveHorizontalPositionScrollTabs.Send(position.X);
                    this._isHandle = true;
                })
                .DisposeWith(subs);

        var window = GetWindow();
        if (window != null)
        {
            window.WhenAnyValue(vm => vm.WindowState)
                   .Where(w => sprayChartReportListBox?.SelectedItem != null)
                   .Subscribe(windowState =>
                  {

                      if (sprayChartReportListBox.Scroll is ScrollViewer sv)
                      {
                          // For example, Normal to Maximized re-sends the current offset, but
                          // Normal to Minimized and Minimized to Normal do not.
                          if (windowState != _prevWindowState &&
                               windowState != WindowState.Minimized &&
                               _prevWindowState != WindowState.Minimized)
                          {
                              _navigationStateProvider.SaveHorizontalPositionScrollTabs.Send(sv.Offset.X);
                          }
                      }

                      // Recorded on every change, including minimize, so the next comparison uses
                      // the latest state.
                      _prevWindowState = windowState;

                   })
                   .DisposeWith(subs);
        }

        // On the first item set, a negative saved position means no offset was stored, so the
        // selected tab is scrolled into view after layout instead.
        sprayChartReportListBox.WhenAnyValue(vm => vm.Items)
                    .Where(w => w != null)
                    .Take(1)
                    .Subscribe(_ =>
                    {
                        double? position = _navigationStateProvider.SaveHorizontalPositionScrollTabs.GetCurrentOrDefault();

                        if (position < 0)
                        {
                            this.InvokeAfterLayoutUpdated(MoveScrollToSelectedItem);
                        }
                    })
                    .DisposeWith(subs);

        Observable.FromEventPattern(this, "DetachedFromLogicalTree")
            .Take(1)
            .Subscribe(_ => subs.Dispose());
    }

    /// <summary>
    /// Expects a selected item; after ScrollIntoView, the offset that results is stored so later
    /// restores reuse it.
    /// </summary>
    private void MoveScrollToSelectedItem()
    {
        sprayChartReportListBox.ScrollIntoView(sprayChartReportListBox.SelectedItem!);
        var sv = (ScrollViewer)sprayChartReportListBox.Scroll;

        _navigationStateProvider.SaveHorizontalPositionScrollTabs.Send(sv.Offset.X);
    }

    /// <summary>
    /// Leaving the last tab marks its end border and makes it the drop target, so a drop past the
    /// end of the strip targets the last tab.
    /// </summary>
    private void DragLeave(object? sender, RoutedEventArgs e)
    {
        // The sender is expected to be a ListBoxItem whose DataContext is a ZoneSprayChartReport.
        ZoneSprayChartReport tab = (ZoneSprayChartReport)((ListBoxItem)sender!).DataContext!;

        ZoneSprayChartReport[] reports = [.. sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>()];

        int index = Helpers.IndexOf(reports, tab);
        if (index == Helpers.Count(reports) - 1 && tab is not null)
        {
            ClearBordersOfAllTabs(reports);
            tab.IsStartTabDragAndDrop = false;
            tab.IsEndTabDragAndDrop = true;
            _itemToReplace = tab;
        }
    }

    private void OnClickTab(object? sender, PointerPressedEventArgs e)
    {
        ListBoxItem control = (ListBoxItem)sender!;
        _mousePos = e.GetPosition(control);
    }

    /// <summary>
    /// Starts a drag only while the left button is held and the pointer has moved at least 3 pixels
    /// on either axis. For example, a press at (10,10) and a move to (12,11) do nothing, but a move
    /// to (13,10) starts the drag.
    /// </summary>
    private async void DoDrag(object? sender, PointerEventArgs e)
    {
        ListBoxItem control = (ListBoxItem)sender!;
        PointerPointProperties properties = e.GetCurrentPoint(control).Properties;

        Point currentPosition = e.GetCurrentPoint(control).Position;
        if (!properties.IsLeftButtonPressed ||
                     (Math.Abs(currentPosition.X - _mousePos.X) < MouseMoveThresholdForDragDropStart &&
                      Math.Abs(currentPosition.Y - _mousePos.Y) < MouseMoveThresholdForDragDropStart))
        {
            return;
        }

        ZoneSprayChartReport itemToMove = (ZoneSprayChartReport)control.DataContext!;

        var itemDragged = new DataObject();
        // The payload under the "ReportTab" format is the tab's name followed by its current index
        // in the items.
        string itemDraggedMetadata = ((ZoneSprayChartReport)control.Content!).Name + GetOrderNumber(itemToMove);
        itemDragged.Set("ReportTab", itemDraggedMetadata);

        _itemDropping = itemToMove;

        // The handler waits here until the drag finishes, so Drop has already run and set the drop
        // target by the time the result is checked.
        DragDropEffects result = await DragDrop.DoDragDrop(e, itemDragged, _dragDropEffects);
        if (result == _dragDropEffects)
        {
            OrderedTabs(itemToMove);
        }

        if (sprayChartReportListBox.Items is not null)
        {
            // Border flags are cleared whatever the result, so no drop marker stays visible after
            // a cancelled drag.
            ClearBordersOfAllTabs([.. sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>()]);
        }
    }
    /// <summary>
    /// Position of the report in the list box items, found by enumerating them.
    /// </summary>
    private int GetOrderNumber(ZoneSprayChartReport report) => sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>().IndexOf(report);

    private void Drop(object? sender, DragEventArgs e)
    {
        ZoneSprayChartReport report = (ZoneSprayChartReport)((ListBoxItem)sender!).Content!;

        // The hovered tab becomes the drop target unless it is already the target.
        if (_itemToReplace?.Equals(report) != true)
        {
            _itemToReplace = report;
        }


        if (sprayChartReportListBox.Items is not null)
        {
            ClearBordersOfAllTabs(sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>());
        }
    }

    private void DragOver(object? sender, DragEventArgs e)
    {
        var control = (ListBoxItem)sender!;
        // Limits the offered effects to the platform effect chosen for this control.
        e.DragEffects &= _dragDropEffects;


        ZoneSprayChartReport? tab = control?.Content as ZoneSprayChartReport;
        if (tab != null && !tab.Equals(_prevTab) && _prevTab != null)
        {
            _prevTab.IsStartTabDragAndDrop = false;
            _prevTab.IsEndTabDragAndDrop = false;
        }

        // All flags are cleared before marking, so at most the hovered tab and one neighbour show
        // a marker.
        ZoneSprayChartReport[] reports = [.. sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>()];
        ClearBordersOfAllTabs(reports);
        if (tab != null)
        {
            int index = Helpers.IndexOf(reports, tab);
            if (tab != _itemDropping)
            {
                int newIndex = Helpers.IndexOf(reports, tab);
                int index1 = Helpers.IndexOf(reports, _itemDropping);

                // With tabs A, B, C, D and C being dragged (index 2), hovering B (index 1) takes
                // this branch: B gets a start border and A an end border.
                if (newIndex <= index1)
                {
                    tab.IsStartTabDragAndDrop = true;
                    tab.IsEndTabDragAndDrop = false;

                    if (index > 0)
                    {
                        ZoneSprayChartReport prevTab = reports.ElementAt(index - 1);

                        prevTab.IsEndTabDragAndDrop = true;
                        prevTab.IsStartTabDragAndDrop = false;
                    }
                }
                else
                {
                    // Hovering a tab to the right of the dragged one marks its end and the next
                    // tab's start; with A, B, C, D, E and B being dragged, hovering C marks C's
                    // end and D's start.
                    tab.IsStartTabDragAndDrop = false;
                    tab.IsEndTabDragAndDrop = true;

                    if (index > 0)
                    {
                        ZoneSprayChartReport prevTab = reports.ElementAt(index - 1);

                        prevTab.IsEndTabDragAndDrop = false;
                        prevTab.IsStartTabDragAndDrop = false;
                    }

                    if (index < Helpers.Count(reports) - 1)
                    {
                        ZoneSprayChartReport nextTab = reports.ElementAt(index + 1);
                        nextTab.IsEndTabDragAndDrop = false;
                        nextTab.IsStartTabDragAndDrop = true;
                    }
                }
            }

            // Remembered so the next DragOver over a different tab can reset this one.
            _prevTab = tab;
        }
    }

    /// <summary>
    /// Passes the flag-clearing action from ClearBordersOfTab to DoNow over the given tabs.
    /// </summary>
    private static void ClearBordersOfAllTabs(IEnumerable<ZoneSprayChartReport> items)
    {
        items.DoNow(ClearBordersOfTab());
    }

    private static Action<ZoneSprayChartReport> ClearBordersOfTab() => (ZoneSprayChartReport d) =>
    {
        d.IsStartTabDragAndDrop = false;
        d.IsEndTabDragAndDrop = false;
    };


    /// <summary>
    /// Does nothing without a target, when the target is the dragged tab itself, or when the
    /// DataContext is not the expected view model.
    /// </summary>
    private void OrderedTabs(ZoneSprayChartReport? itemToMove)
    {
        if (sprayChartReportListBox.Items is null || itemToMove is null || _itemToReplace is null || itemToMove.Equals(_itemToReplace))
        {
            return;
        }

        if (sprayChartReportListBox.DataContext is not ZoneSprayChartsViewModelBase viewModel)
            return;

        ZoneSprayChartReport[] items = [.. sprayChartReportListBox.Items.Cast<ZoneSprayChartReport>()];

        int oldIndex = Helpers.IndexOf(items, _itemToReplace);
        int newIndex = Helpers.IndexOf(items, itemToMove);

        // Here the first index is the target and the second is the dragged tab. With A, B, C and A
        // dropped on C, the indices are 2 and 0, so Reorder(C, A, true) is called. With C dropped
        // on A, the indices are 0 and 2, so the target's current IsEndTabDragAndDrop flag is
        // passed.
        if (oldIndex > newIndex)
        {
            viewModel.Reorder(_itemToReplace, itemToMove, true);
        }
        else
        {
            viewModel.Reorder(_itemToReplace, itemToMove, _itemToReplace.IsEndTabDragAndDrop);
        }
    }

    /// <summary>
    /// Waits for a layout pass so that the item's presenter child and its text box exist when they
    /// are searched for.
    /// </summary>
    private void InitializeReportTabHeaderContainer(ListBoxItem container)
    {
        container.InvokeAfterLayoutUpdated(
                    () =>
                    {
                        InitRenameTextBoxBehavior(container);
                    });
    }

    private void InitRenameTextBoxBehavior(ListBoxItem container)
    {
        var subs = new CompositeDisposable();
        // Looks in the presenter's child for the TextBox named "txtTabName"; its DataContext must
        // be a ReportTabViewModel.
        var i = container.Presenter.Child;
        var txtTabName = i.FindVisualDescendant<TextBox>("txtTabName");
        var vmTab = (ReportTabViewModel)txtTabName.DataContext!;

        // Only switches into rename mode act here: the text is selected and the box is focused so
        // typing replaces the name.
        vmTab.WhenAnyValue(vm => vm.IsInRenameMode)
            .Where(value => value)
            .Subscribe(a =>
            {
                txtTabName.SelectAll();
                txtTabName.Focus();
            })
            .DisposeWith(subs);

        // Losing focus always ends rename mode, whatever was typed.
        Observable.FromEventPattern(txtTabName, nameof(TextBox.LostFocus))
            .Subscribe(a => vmTab.IsInRenameMode = false)
            .DisposeWith(subs);

        // The subscriptions made for this container are disposed when it leaves the logical tree.
        Observable.FromEventPattern(container, "DetachedFromLogicalTree")
            .Take(1)
            .Subscribe(_ => subs.Dispose());
    }

    /// <summary>
    /// True gives a fixed opaque custom color and false gives gray, for tab borders bound to a drag
    /// flag.
    /// </summary>
    public static IValueConverter SetBorderColor { get; } = new FuncValueConverter<bool, IBrush?>(value =>
    {
        return value ? new SolidColorBrush(new Color(255, 148, 160, 175)) : Brushes.Gray;
    });
    /// <summary>
    /// A flagged border is 3 wide, otherwise 2.
    /// </summary>
    public static IValueConverter SetBorderWidth { get; } = new FuncValueConverter<bool, double>(value =>
    {
        return value ? 3 : 2;
    });


    /// <summary>
    /// Enables the strip using the three bound values in this order: tabs loading, data filter
    /// loading and filter mode.
    /// </summary>
    public static IMultiValueConverter ChangeEnabledConverter { get; } = new FuncValuesConverter<bool, bool, DataFilterMode, bool>(ChangeSomeUIDataPanelOnly);

    /// <summary>
    /// Same rule as the enabled converter, shown as opacity. For example, DataPanel mode while tabs
    /// are loading gives false, so opacity is 0.3.
    /// </summary>
    public static IMultiValueConverter ChangeOpacityConverter { get; } = new FuncValuesConverter<bool, bool, DataFilterMode, double>((isLoadingTabs, isLoadDataFilter, dataFilterMode) =>
    {

        return ChangeSomeUIDataPanelOnly(isLoadingTabs, isLoadDataFilter, dataFilterMode) ? 1d : 0.3;
    });

    private static bool ChangeSomeUIDataPanelOnly(bool isLoadingTabs, bool isLoadDataFilter, DataFilterMode dataFilterMode)
    {
        // The strip is enabled in every mode except DataPanel. In DataPanel it stays disabled while
        // tabs or the data filter are loading.
        return (dataFilterMode != DataFilterMode.DataPanel) || (!isLoadDataFilter && !isLoadingTabs);
    }
}

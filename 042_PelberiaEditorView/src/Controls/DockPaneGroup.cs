/*
 * Shows a PanelGroupViewModel's panels as DockPane tabs and keeps the tabs and the view model's
 * selection in step in both directions. Changes to the Panels collection add or remove panes
 * through the factory. The view model's SelectedPanel moves the tab selection. A tab selection
 * change raises SelectedPaneChanged, which writes the selection back, activates the pane and
 * publishes pane events. _panelGroup remembers which view model the handlers were hooked to, so
 * they can be unhooked once DataContext has already changed.
 */
using Pelberia.Editor.ViewModel.Panels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Presenters;
using Avalonia.Data;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.VisualTree;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.View.Utilities;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract;
using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.View.Controls;

public class DockPaneGroup : TabControl
{
    /// <summary>
    /// Null whenever DataContext is not a PanelGroupViewModel.
    /// </summary>
    public PanelGroupViewModel? ViewModel => DataContext as PanelGroupViewModel;

    /// <summary>Laid out with the tab control's theme.</summary>
    protected override Type StyleKeyOverride => typeof(TabControl);

    /// <summary>
    /// A new list is built on each read, so callers can remove panes from Items while looping over
    /// it.
    /// </summary>
    public IReadOnlyList<DockPane> Panes => Items.OfType<DockPane>().ToList();

    public DataTemplate HeadersAdditionalTemplate
    {
        get => GetValue(HeadersAdditionalTemplateProperty);
        set => SetValue(HeadersAdditionalTemplateProperty, value);
    }

    public bool IsHeaderVisible
    {
        get => GetValue(IsHeaderVisibleProperty);
        set => SetValue(IsHeaderVisibleProperty, value);
    }
    
    public bool TabItemHeaderVisibility
    {
        get => GetValue(TabItemHeaderVisibilityProperty);
        set => SetValue(TabItemHeaderVisibilityProperty, value);
    }
    
    /// <summary>
    /// Setting this changes SelectedItem, which raises SelectionChanged and so SelectedPaneChanged.
    /// </summary>
    public DockPane? SelectedPane
    {
        get => SelectedItem as DockPane;
        set => SelectedItem = value;
    }
    
    private readonly PaneFactory _paneFactory = new();

    /// <summary>
    /// Needed because ViewModel already reads the new DataContext when OnDataContextChanged runs.
    /// </summary>
    private PanelGroupViewModel? _panelGroup;

    private IDisposable? _selectedPanelSubscription;
    
    public static readonly StyledProperty<DataTemplate> HeadersAdditionalTemplateProperty = 
        AvaloniaProperty.Register<DockPaneGroup, DataTemplate>(nameof(HeadersAdditionalTemplate), new DataTemplate());
    
    public static readonly StyledProperty<bool> IsHeaderVisibleProperty = 
        AvaloniaProperty.Register<DockPaneGroup, bool>(nameof(IsHeaderVisible), true);

    public static readonly StyledProperty<bool> TabItemHeaderVisibilityProperty =
        AvaloniaProperty.Register<DockPaneGroup, bool>(nameof(TabItemHeaderVisibility), true);
    
    public event EventHandler<DockPaneGroupSelectedPaneChangedEventArgs>? SelectedPaneChanged;
    
    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnDetachedFromVisualTree(e);
        SelectionChanged -= OnSelectionChanged;

        if (ViewModel is not null)
        {
            ViewModel.Panels.CollectionChanged -= OnViewModelPanelsCollectionChanged;
        }
    }
    
    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        // The previous group's panes and handlers go first, so the tabs show only the new group's
        // panes.
        if (_panelGroup is not null)
        {
            _panelGroup.Panels.CollectionChanged -= OnViewModelPanelsCollectionChanged;
            _selectedPanelSubscription?.Dispose();
            foreach (var pane in Panes)
            {
                RemovePane(pane);
            }
        }
        _panelGroup = ViewModel;
        
        if (ViewModel is null)
        {
            return;
        }

        AddPanes(ViewModel.Panels);
            
        ViewModel.Panels.CollectionChanged += OnViewModelPanelsCollectionChanged;
            
        // WhenAnyValue emits the current value at once, so the view model's existing selection is
        // applied to the panes just added.
        _selectedPanelSubscription = ViewModel.WhenAnyValue(x => x.SelectedPanel)
            .Subscribe(OnViewModelSelectedPanelChanged);
    }
    
    private void OnViewModelSelectedPanelChanged(PanelBaseViewModel? viewModel)
    {
        // Stops a loop: SelectedPaneChanged writes SelectedPanel back, which reaches this observer
        // again with the same view model.
        if (SelectedPane?.ViewModel == viewModel)
        {
            return;
        }
        
        var matchingPane = Panes.FirstOrDefault(p => p.ViewModel == viewModel);
        // If no pane matches (for example a null panel), the current tab stays selected.
        if (matchingPane is not null)
        {
            SelectedPane = matchingPane;
        }
    }
    
    private void OnViewModelPanelsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // The bound list reports its first load (and any large change) as a reset: the panes are
        // made again from the panels it now holds.
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            foreach (var pane in Panes)
            {
                RemovePane(pane);
            }
            AddPanes(ViewModel!.Panels);
            return;
        }

        if (e.OldItems is not null)
        {
            foreach (var panelViewModel in e.OldItems.OfType<PanelBaseViewModel>())
            {
                // Each removed panel must have a pane; First throws when none matches.
                var panel = Panes.First(p => p.ViewModel == panelViewModel);
                RemovePane(panel);
            }
        }

        if (e.NewItems is not null)
        {
            // New panes are appended to Items, whatever the index reported for them.
            AddPanes(e.NewItems.OfType<PanelBaseViewModel>());
        }
    }
    
    private void AddPanes(IEnumerable<PanelBaseViewModel> viewModels)
    {
        foreach (var panelViewModel in viewModels)
        {
            var pane = _paneFactory.CreateDockPane(panelViewModel);
            AddPane(pane);
        }
    }
    
    public DockPaneGroup()
    {
        SelectionChanged += OnSelectionChanged;
        // The area's menu opens on a right click of its tab strip, not of the selected pane's
        // content (left unhandled, so the content's own pointer handling still gets the click); it
        // is built from the area's items as it opens (a splitter as a separator).
        var inContent = false;
        // Records whether the click came from inside the selected content host, by walking up from
        // the source to find the part named PART_SelectedContentHost.
        ContextRequested += (_, e) => inContent = (e.Source as Visual)?.GetSelfAndVisualAncestors().Any(v => v is ContentPresenter { Name: "PART_SelectedContentHost" }) == true;
        ContextMenu = new AutogeneratedContextMenu(() => ViewModel?.MenuViewModel.MenuItems.Select(item => item.IsSplitter
            ? ContextMenuItemViewModel.Splitter
            : new ContextMenuItemViewModel(item.Text, item.Command, hotKey: item.HotKey) { IconResourceName = item.IconResourceName }));
        ContextMenu.Opening += (_, e) => e.Cancel = inContent;
        // Announces an initial state with Unknown placement, no descriptor and no playback stop.
        DependencyResolver.Get<IEventManager>().GetEvent<SelectedDockPaneChangedEvent>().Publish(new DockPaneEventArgs(PanelPlacement.Unknown, null, false));
        
        // The order matters: the old pane's deactivation is published first, then the selection is
        // written back and the new pane is activated and announced.
        SelectedPaneChanged += (_, args) =>
        {
            var oldVmAsDescriptor = GetSelfOrFirstChildAsDescriptor(args.OldPane);
            // True only when the old descriptor is a Control whose DataContext is a
            // PanelBaseViewModel with ShouldStopPlaybackOnDeactivated set.
            var shouldStopPlaybackOnDeactivated = oldVmAsDescriptor is Control {DataContext: PanelBaseViewModel panelBaseViewModel} && panelBaseViewModel.ShouldStopPlaybackOnDeactivated;
            DependencyResolver.Get<IEventManager>().GetEvent<SelectedDockPaneChangedEvent>().Publish(new DockPaneEventArgs(ViewModel?.Placement ?? PanelPlacement.Unknown, oldVmAsDescriptor?.GetDescriptor(), shouldStopPlaybackOnDeactivated));
            if (ViewModel is not null)
                ViewModel.SelectedPanel = SelectedPane?.ViewModel;

            if (SelectedPane is IDockPaneSupportsActivation dockPaneSupportsActivation)
                dockPaneSupportsActivation.Activate();
            
            var vmAsDescriptor = GetSelfOrFirstChildAsDescriptor(SelectedPane);
            if (vmAsDescriptor != null)
            {
                DependencyResolver.Get<IEventManager>()
                    .GetEvent<ActivePanelChangedEvent>()
                    .Publish(new PanelChangedEventArgs(vmAsDescriptor.GetDescriptor()));
            }
        };
    }
    
    
    /// <summary>
    /// SelectionChanged can bubble up from selectors inside pane content. Filtering to DockPane
    /// items ignores those events, and only the first removed pane is passed on as the old one.
    /// </summary>
    private void OnSelectionChanged(object? sender, SelectionChangedEventArgs args)
    {
        var removedItems = args.RemovedItems.OfType<DockPane>().ToList();
        var panes = args.AddedItems.OfType<DockPane>().ToList();
        if (panes.Any() || removedItems.Any())
        {
            SelectedPaneChanged?.Invoke(this, new DockPaneGroupSelectedPaneChangedEventArgs(removedItems.FirstOrDefault()));
            // Marking the event handled stops it from bubbling further to ancestor controls.
            args.Handled = true;
        }
    }
    
    private void AddPane(DockPane? pane)
    {
        if (pane is not null)
        {
            Items.Add(pane);
        }
    }
    
    private void RemovePane(DockPane? pane)
    {
        if (pane is not null)
        {
            Items.Remove(pane);
        }
    }
    
    /// <summary>
    /// Looks only one level deep. A pane whose content is a Panel with a descriptor among its
    /// children returns the first such child, and anything nested deeper is not found.
    /// </summary>
    private static IPaneDescriptor? GetSelfOrFirstChildAsDescriptor(DockPane? pane)
    {
        switch (pane?.Content)
        {
            case IPaneDescriptor content:
                return content;
            case Panel content:
                return content.Children.OfType<IPaneDescriptor>().FirstOrDefault();
            default:
                return null;
        }
    }
}

public class DockPaneGroupSelectedPaneChangedEventArgs
{
    /// <summary>
    /// Null when no pane was selected before.
    /// </summary>
    public DockPane? OldPane { get; }

    public DockPaneGroupSelectedPaneChangedEventArgs(DockPane? oldPane)
    {
        OldPane = oldPane;
    }
}

/*
 * Manages the panels docked at one placement as a tab group. Panels enter and leave through
 * AddPanel and RemovePanel, which edit a DynamicData SourceList. One pipeline binds that list into
 * Panels on the main thread. A second pipeline watches each panel's IsActivePanel flag to set
 * IsActive. Selection is held in SelectedPanel, backed by a stack of panel ids, so removing a
 * panel falls back to the most recently selected panel that remains. Event-manager events close
 * edit panes, tagging panels, or every panel on reset or logout, and show or hide the group; batch
 * closes ask for dirty-edit and media-upload confirmation first.
 */
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Editor.ViewModel.Services.TempEditAutoSaving;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Services.MediaUploadBatchClose;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Abstract
{
    public partial class PanelGroupViewModel : ReactiveViewModelWithEvents
    {
        private readonly ITempEditBatchCloseConfirmation _tempEditBatchCloseConfirmation;
        private readonly IMediaUploadBatchCloseConfirmation _mediaUploadBatchCloseConfirmation;
        private readonly ISchedulerProvider _schedulerProvider;

        /// <summary>
        /// This list is the source of truth for membership, and Panels is only its bound copy,
        /// updated through the main-thread scheduler.
        /// </summary>
        private readonly SourceList<PanelBaseViewModel> _panels = new SourceList<PanelBaseViewModel>();
        private PanelBaseViewModel _selectedPanel;
        /// <summary>
        /// Holds panel ids in the order they were selected, with the most recent last. Each id
        /// occurs at most once, because OnSelectedPanelChanged removes an id before appending it.
        /// </summary>
        private readonly List<Guid> _selectionStack = new List<Guid>();
        private ReadOnlyObservableCollection<PanelBaseViewModel> _activePanels;
        private bool _isVisibleAllowed = true;
        private bool _isEnabledByUser = true;

        public PanelPlacement Placement { get; }
        public DockGroupMenuViewModel MenuViewModel { get; }
        public PanelBaseViewModel SelectedPanel
        {
            get => _selectedPanel;
            set
            {
                // Ignores reassignment of the same panel and any panel not currently in Panels.
                // Null is accepted and clears the selection.
                if (ReferenceEquals(_selectedPanel, value) || (value != null && !Panels.Contains(value)))
                {
                    return;
                }

                // The old value is captured before the field changes, so OnSelectedPanelChanged
                // can deselect it.
                var oldValue = _selectedPanel;
                this.RaiseAndSetIfChanged(ref _selectedPanel, value);
                OnSelectedPanelChanged(oldValue, value);
            }
        }

        [Reactive]
        public partial bool IsEmpty { get; private set; } = true;

        [Reactive]
        public partial bool IsVisible { get; private set; }

        public bool IsVisibleAllowed
        {
            get => _isVisibleAllowed;
            set
            {
                // Visibility is recomputed on every assignment, even when the value is unchanged.
                _isVisibleAllowed = value;
                UpdateVisibility();
            }
        }

        public bool IsEnabledByUser
        {
            get => _isEnabledByUser;
            set
            {
                _isEnabledByUser = value;
                UpdateVisibility();
            }
        }

        [Reactive]
        public partial bool IsActive { get; private set; }

        [Reactive]
        public partial bool HasClosableTabs { get; private set; }

        public IObservableCollection<PanelBaseViewModel> Panels { get; } = new ObservableCollectionExtended<PanelBaseViewModel>();

        public IDelegateCommand CloseAllTabsCommand { get; }

        public PanelGroupViewModel(PanelPlacement placement, AppMenuViewModel appMenuViewModel, IEventManager eventManager, ITempEditBatchCloseConfirmation tempEditBatchCloseConfirmation, IMediaUploadBatchCloseConfirmation mediaUploadBatchCloseConfirmation, ISchedulerProvider schedulerProvider)
            : base(eventManager)
        {
            Placement = placement;
            _tempEditBatchCloseConfirmation = tempEditBatchCloseConfirmation ?? throw new ArgumentNullException(nameof(tempEditBatchCloseConfirmation));
            _mediaUploadBatchCloseConfirmation = mediaUploadBatchCloseConfirmation ?? throw new ArgumentNullException(nameof(mediaUploadBatchCloseConfirmation));
            _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));
            // The command closes only this group's closable tabs, and its can-execute reads
            // HasClosableTabs.
            CloseAllTabsCommand = new AsyncCommand(() => TryToCloseAllUserClosableTabs(Panels, MediaUploadBatchCloseKind.ClosePanels), () => HasClosableTabs);
            MenuViewModel = new DockGroupMenuViewModel(appMenuViewModel, Placement, CloseAllTabsCommand);

            // Subscribe to collection changes first
            Panels.CollectionChanged += OnPanelsCollectionChanged;

            _panels.Connect()
                .ObserveOnMainThread(_schedulerProvider)
                .Bind(Panels)
                .Subscribe()
                .DisposeWith(Disposables);

            // AutoRefresh re-runs the filter when a panel raises a property change, so IsActive
            // becomes true as soon as any panel in the group is the active panel.
            _panels.Connect()
                .AutoRefresh()
                .Filter(x => x.IsActivePanel)
                .Bind(out _activePanels)
                .Subscribe(x => IsActive = _activePanels.Count > 0)
                .DisposeWith(Disposables);

            eventManager.SubscribeSync<ApplicationResetEvent>(ApplicationResetHandler, ThreadOption.UIThread)
                .DisposeWith(Disposables);

            eventManager.GetEvent<ApplicationLogoutEvent>()
                .Subscribe(ApplicationLogoutHandler, ThreadOption.UIThread)
                .DisposeWith(Disposables);

            eventManager.GetEvent<CloseEditEvent>()
                .Subscribe(OnCloseEdit, ThreadOption.UIThread)
                .DisposeWith(Disposables);

            eventManager.GetEvent<CloseTaggingPaneEvent>()
                .Subscribe(OnCloseTaggingPanels, ThreadOption.UIThread)
                .DisposeWith(Disposables);

            eventManager.GetEvent<PanelOperationEvent>()
                .Subscribe(OnPanelOperation, ThreadOption.UIThread)
                .DisposeWith(Disposables);
        }

        protected virtual void OnPanelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateVisibility();

            // HasClosableTabs is refreshed here on collection changes, then the command is told to
            // re-query its can-execute.
            HasClosableTabs = Panels.Any(p => p.CanUserClose);
            CloseAllTabsCommand.RaiseCanExecuteChanged();
        }

        protected virtual void OnSelectedPanelChanged(PanelBaseViewModel oldValue, PanelBaseViewModel newValue)
        {
            if (oldValue != null)
            {
                oldValue.IsSelected = false;
            }

            if (newValue == null)
            {
                return;
            }

            newValue.IsSelected = true;
            // Removing and then re-adding the id moves it to the top of the stack. For example,
            // [A, B, C] with A selected becomes [B, C, A].
            _selectionStack.Remove(newValue.PanelId);
            _selectionStack.Add(newValue.PanelId);
            newValue.Activate();

            // Notify destination edit change only for DynamicPaneViewModel with an editable playlist
            if (newValue is DynamicPaneViewModel dynamicPane)
            {
                if (dynamicPane.PlaylistType.CanEdit)
                {
                    // Raised only for dynamic panes whose playlist type allows editing, and
                    // carries the pane's edit id.
                    EventManager.Raise<DestinationEditChangedEvent, EditIdEventArgs>(new EditIdEventArgs(dynamicPane.EditId));
                }
            }
        }

        public void AddPanel(PanelBaseViewModel panel, bool selectPanel = true)
        {
            if (panel == null)
            {
                return;
            }

            // The parent link is set before the panel is added, so it is already in place when the
            // bound collection sees the panel.
            panel.ParentGroup = this;
            _panels.Add(panel);

            if (selectPanel)
            {
                SelectedPanel = panel;
            }
        }

        public void RemovePanel(PanelBaseViewModel panel)
        {
            if (panel == null)
            {
                return;
            }

            panel.ParentGroup = null;
            _selectionStack.Remove(panel.PanelId);

            // LastOrDefault yields Guid.Empty on an empty stack, which skips the fallback and
            // leaves SelectedPanel unchanged. For example, with stack [A, B, C], removing C
            // selects B, while removing A when C is selected changes nothing.
            var previousId = _selectionStack.LastOrDefault();
            if (previousId != default)
            {
                var previous = Panels.FirstOrDefault(p => p.PanelId == previousId);
                if (previous != null && !ReferenceEquals(SelectedPanel, previous))
                {
                    SelectedPanel = previous;
                }
            }

            // The panel is taken out of the source list only after a fallback has been chosen,
            // while the fallback can still be found in Panels.
            _panels.Remove(panel);
        }


        public void OnActivated()
        {
            // Re-activates the current selection when the group itself becomes active.
            SelectedPanel?.Activate();
        }

        private void OnCloseEdit(CloseEditEventArgs args)
        {
            // Close pane tab with given editId and playlist
            var tabsToClose = Panels
                .OfType<DynamicPaneViewModel>()
                .ToList()
                .Where(p => p.CanUserClose)
                .Where(p => args.EditIds.Contains(p.EditId) && (args.PlaylistType == null || p.PlaylistType.Equals(args.PlaylistType)));

            // The placement restriction applies only when the event names a playlist type.
            if (args.PlaylistType != null)
            {
                tabsToClose = tabsToClose.Where(p => p.Placement == args.Placement.Value); // Specific pane placement is needed
            }

            // No need for confirmation here, as it belongs to different workflow - prepare for close or delete edit
            tabsToClose.ToList().ForEach(p => p.CloseCommand.ExecuteIfCanAsync());
        }

        private void OnCloseTaggingPanels(CloseTaggingPaneEventArgs args)
        {
            foreach (var templateId in args.TemplateIds)
            {
                // ToList takes a snapshot because closing a panel can remove it from Panels during
                // the loop.
                foreach (var panel in Panels.OfType<TaggingTemplateViewModel>().Where(x=>x.HasTemplateId(templateId)).ToList())
                {
                    panel.CloseCommand.ExecuteIfCanAsync();
                }
            }
        }

        private void OnPanelOperation(PanelOperationEventArgs args)
        {
            if (Placement != args.Placement)
            {
                return;
            }

            // Only Show and Hide are handled. The next UpdateVisibility call recomputes IsVisible
            // and replaces the value set here.
            switch (args.Type)
            {
                case PanelOperationEventArgs.ActionType.Show:
                    IsVisible = true;
                    break;
                case PanelOperationEventArgs.ActionType.Hide:
                    IsVisible = false;
                    break;
            }
        }

        /// <summary>
        /// Closes every panel in a snapshot one at a time, awaiting each before the next, without
        /// checking CanUserClose or asking for confirmation.
        /// </summary>
        private async Task CloseAllClosablePanelsAsync()
        {   
            foreach (var panel in Panels.ToList())
            {
               await panel.CloseCommand.ExecuteIfCanAsync();
            }
        }

        /// <summary>
        /// Closes the user-closable panels given (this group's, or every group's edit panes when the app
        /// quits or logs out) as one batch; false when a confirmation was refused or a panel stayed open.
        /// </summary>
        public async Task<bool> TryToCloseAllUserClosableTabs(IEnumerable<PanelBaseViewModel> panels, MediaUploadBatchCloseKind kind)
        {
            // Materialized once, so both confirmations and the close loop work on the same set of
            // panels.
            var closablePanels = panels
                .Where(x => x.CanUserClose)
                .ToList();

            try
            {
                var candidateEditIds = TempEditBatchCloseConfirmation.GetCandidateEditIds(closablePanels);

                var shouldContinue = await _tempEditBatchCloseConfirmation.ConfirmDirtyEditsIfNeeded(candidateEditIds);
                // A refusal here returns before any panel is closed.
                if (!shouldContinue)
                {
                    return false;
                }

                var mediaUploadOk = await _mediaUploadBatchCloseConfirmation.ConfirmIfNeededAsync(
                    closablePanels,
                    kind);
                if (!mediaUploadOk)
                {
                    return false;
                }

                // Panels close in order, and the loop stops at the first one whose ShouldClose
                // stays false. Panels before it are already closed, and those after it are left
                // open.
                foreach (var panel in closablePanels)
                {
                    await panel.CloseCommand.ExecuteIfCanAsync();
                    if (!panel.ShouldClose)
                    {
                        return false;
                    }
                }

                return true;
            }
            finally
            {
                // Both confirmation services are cleared on every exit path, including early
                // returns and exceptions.
                _tempEditBatchCloseConfirmation.Clear();
                _mediaUploadBatchCloseConfirmation.Clear();
            }
        }

        private void ApplicationResetHandler(EventArgs args)
        {
            // The returned task is not awaited, so the handler returns before the panels finish
            // closing.
            CloseAllClosablePanelsAsync();
        }

        private void ApplicationLogoutHandler(EventArgs args)
        {
            CloseAllClosablePanelsAsync();
        }

        private void UpdateVisibility()
        {
            // IsEmpty is set first because the IsVisible expression reads it.
            IsEmpty = Panels.Count == 0;
            IsVisible = IsVisibleAllowed && IsEnabledByUser && !IsEmpty;
        }
    }
}

/*
 * A panel row for a saved or unsaved edit (a CustomerEditState) that exposes the edit's data and
 * keeps its offline availability and sync progress up to date. The full constructor reads both
 * values once from the sync and offline services. It subscribes to their observables only when the
 * edit is offline-related or already syncing, or when the user runs the sync or cancel command.
 * Those subscriptions live in Disposables and end on Dispose. Auto-save, unseen and message-stats
 * flags are not tracked here; callers push them in through the Update methods.
 */
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Services.Media.Local;
using Pelberia.Editor.Data.Model;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Extensions;
using System.ComponentModel.DataAnnotations;
using ReactiveUI;
using Pelberia.Editor.ViewModel.Services.Messaging;
using System.Windows.Input;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Panels
{
    public abstract class EditRowBaseViewModel : RowBaseViewModel<CustomerEditState>, IOrdered, IDisposable
    {
        private readonly IEditLevelSyncService _editLevelSyncService;
        private readonly IEditAvailableOfflineService _editAvailableOfflineService;
        private readonly Pelberia.Data.IUserContext _userContext;
        /// <summary>
        /// Set on the first connect and never cleared, so each row subscribes to the live-state
        /// observables at most once.
        /// </summary>
        private bool _liveStateSubscriptionsConnected;

        public override string Id => Model.Data.Id;
        /// <summary>
        /// Same value as Id, so it is null or empty for a transient edit and the service lookups
        /// then use that key.
        /// </summary>
        public string EditId => Id;

        [Required]
        public string Title
        {
            get => Model.Data.Title;
            set
            {
                if (Model.Data.Title != value)
                {
                    Model.Data.Title = value;
                    // A title change reaches ModelChanged listeners through the base class; for a
                    // transient edit (empty Id) nothing is raised.
                    RaiseModelChanged();
                }
            }
        }

        public int Order
        {
            get => Model.Data.Order;
            set
            {
                if (Model.Data.Order != value)
                {
                    Model.Data.Order = value;
                    // Unlike Title, an order change raises only PropertyChanged and does not fire
                    // ModelChanged.
                    RaisePropertyChanged(nameof(Order));
                }
            }
        }

#pragma warning disable CA1065 // Do not raise exceptions in unexpected locations
        public virtual string Creator => Model.Data.Creator?.Name ?? Model.Data.User.ToUserFullName();
#pragma warning restore CA1065 // Do not raise exceptions in unexpected locations
        public DateTime Created => Model.Data.Created;
        public DateTime Updated => Model.Data.Updated;
        public int ClipCount => Model.Data.ClipCount;

        EditAvailableOfflineState _editAvailableOffline;
        public EditAvailableOfflineState EditAvailableOffline
        {
            get => _editAvailableOffline;
            set
            {
                if (_editAvailableOffline != value)
                {
                    _editAvailableOffline = value;
                    RaisePropertyChanged(nameof(EditAvailableOffline));
                    // CanSyncImmediately is derived from this state, so its notification is raised
                    // together with it.
                    RaisePropertyChanged(nameof(CanSyncImmediately));
                }
            }
        }

        /// <summary>
        /// True only in the Pending state, e.g. false once the edit is NotAvailableOffline.
        /// </summary>
        public bool CanSyncImmediately => EditAvailableOffline == EditAvailableOfflineState.Pending;

        public ICommand SyncImmediatelyCommand { get; }

        public ICommand CancelSyncEditCommand { get; }

        int? _editLevelSyncProgress;
        public int? EditLevelSyncProgress
        {
            get => _editLevelSyncProgress;
            set
            {
                if (_editLevelSyncProgress != value)
                {
                    _editLevelSyncProgress = value;
                    RaisePropertyChanged(nameof(EditLevelSyncProgress));
                }
            }
        }

        bool _wasAutoSavedFromTransient;
        public bool WasAutoSavedFromTransient
        {
            get => _wasAutoSavedFromTransient;
            private set
            {
                if (_wasAutoSavedFromTransient != value)
                {
                    _wasAutoSavedFromTransient = value;
                    RaisePropertyChanged(nameof(WasAutoSavedFromTransient));
                    RaisePropertyChanged(nameof(MarkAsTransient));
                }
            }
        }

        /// <summary>
        /// True for an unsaved edit (empty Id) and also for one that was auto-saved from a
        /// transient edit.
        /// </summary>
        public bool MarkAsTransient => IsTransient || WasAutoSavedFromTransient;

        
        bool _isPublishedToTeamSite;
        public bool IsPublishedToTeamSite
        {
            get => _isPublishedToTeamSite;
            set => Set(ref _isPublishedToTeamSite, value);
        }

        bool _isMarkedAsUnseen;
        public bool IsMarkedAsUnseen
        {
            get => _isMarkedAsUnseen;
            private set => Set(ref _isMarkedAsUnseen, value);
        }

        EditMessageStats _messageStats = EditMessageStats.Empty;
        public EditMessageStats MessageStats
        {
            get => _messageStats;
            private set => Set(ref _messageStats, value);
        }

        public string IconResourceName => Model.GetIconResourceName();
        internal virtual bool IsReadOnly(string userId) => Model.IsSharedAsReadOnlyFor(userId);
        /// <summary>
        /// Computed from the model for the current user on each read; OnEditChanged raises its
        /// notification after the model updates.
        /// </summary>
        public ShareStatus ShareStatus => Model.GetShareStatusFor(_userContext.Current.UserId);

        /// <summary>
        /// Holds the live-state subscriptions made in EnsureEditLiveStateSubscriptions;
        /// Dispose(true) disposes them.
        /// </summary>
        public System.Reactive.Disposables.CompositeDisposable Disposables { get; } = new();

        /// <summary>
        /// Leaves the services, user context and both commands unset and makes no subscriptions;
        /// the null checks in the sync methods let such a row run without services.
        /// </summary>
        [Pelberia.Client.Attributes.TestsDependencyConstructor]
        protected EditRowBaseViewModel(CustomerEditState model)
            : base(model)
        {
        }

        protected EditRowBaseViewModel(CustomerEditState model, Pelberia.Data.IUserContext userContext, IEditLevelSyncService editLevelSyncService, IEditAvailableOfflineService editAvailableOfflineService, ISchedulerProvider schedulerProvider) : base(model)
        {
            _editLevelSyncService = editLevelSyncService;
            _editAvailableOfflineService = editAvailableOfflineService;
            _userContext = userContext;
            CancelSyncEditCommand = new Command(DoCancelSyncEdit);
            SyncImmediatelyCommand = new AsyncCommand(DoSyncImmediately);

            // Must run after the services are assigned, since it reads the initial state from
            // them.
            InitializeEditLiveStateSubscriptions();
        }

        internal void RefreshEditAvailableOfflineState()
        {
            if (_editAvailableOfflineService == null)
            {
                return;
            }

            EditAvailableOffline = _editAvailableOfflineService.GetEditAvailableOfflineState(EditId);
            // Re-reads only the offline state; the sync progress keeps its last value and can
            // still trigger the connect.
            if (EditAvailableOffline != EditAvailableOfflineState.NotAvailableOffline || EditLevelSyncProgress.HasValue)
            {
                EnsureEditLiveStateSubscriptions();
            }
        }

        private void InitializeEditLiveStateSubscriptions()
        {
            // With neither service present, both properties keep their defaults and no
            // subscription is made.
            if (_editAvailableOfflineService == null && _editLevelSyncService == null)
            {
                return;
            }

            // With no offline service the state falls back to NotAvailableOffline, so the row still reads
            // as not offline.
            EditAvailableOffline = _editAvailableOfflineService?.GetEditAvailableOfflineState(EditId) ?? EditAvailableOfflineState.NotAvailableOffline;
            EditLevelSyncProgress = _editLevelSyncService?.GetEditSyncProgress(EditId);

            // Plain rows that are not offline and have no running sync (null progress) hold no
            // observables.
            if (EditAvailableOffline != EditAvailableOfflineState.NotAvailableOffline || EditLevelSyncProgress.HasValue)
            {
                EnsureEditLiveStateSubscriptions();
            }
        }

        private void EnsureEditLiveStateSubscriptions()
        {
            if (_liveStateSubscriptionsConnected)
            {
                return;
            }

            _liveStateSubscriptionsConnected = true;

            var editLevelSyncService = _editLevelSyncService;
            if (editLevelSyncService != null)
            {
                // Every emitted progress goes to EditLevelSyncProgress, whose setter raises a
                // notification only when the value differs.
                editLevelSyncService.GetEditSyncProgressObservable(EditId)
                    .Subscribe(progress => EditLevelSyncProgress = progress)
                    .DisposeWith(Disposables);
            }

            var editAvailableOfflineService = _editAvailableOfflineService;
            if (editAvailableOfflineService != null)
            {
                editAvailableOfflineService.GetEditAvailableOfflineStateObservable(EditId)
                    .Subscribe(state => EditAvailableOffline = state)
                    .DisposeWith(Disposables);
            }
        }

        private void DoCancelSyncEdit()
        {
            // Connects first so the row sees the state changes the cancel causes.
            EnsureEditLiveStateSubscriptions();
            _editLevelSyncService?.CancelEditSyncProcess(EditId);
        }

        private Task DoSyncImmediately()
        {
            EnsureEditLiveStateSubscriptions();
            // Returns a completed task when no offline service exists, so the async command always
            // has something to await.
            return _editAvailableOfflineService?.SetAvailableOffline(new[] { EditId }) ?? Task.CompletedTask;
        }

        public virtual void OnEditChanged(CustomerEditState model)
        {
            Model.Update(model);
            // Raises notifications for the properties read from the model, including derived ones
            // such as MarkAsTransient and ShareStatus.
            RaisePropertyChanged(
                nameof(Id),
                nameof(Title),
                nameof(IsTransient),
                nameof(ClipCount),
                nameof(Updated),
                nameof(MarkAsTransient),
                nameof(ShareStatus));
        }

        public void UpdateWasAutoSavedFromTransient(AutoSavedEditRegistrationEventArgs args)
        {
            // Events for other edits are ignored.
            if (EditId == args.EditId)
            {
                WasAutoSavedFromTransient = args.IsRegistered;
            }
        }

        public void UpdateWasAutoSavedFromTransient(Services.TempEditAutoSaving.IRegistryQuery registryQuery)
        {
            // A transient edit has no key in the registry, so it keeps its previous flag.
            if (!string.IsNullOrEmpty(EditId))
            {
                WasAutoSavedFromTransient = registryQuery.IsRegistered(EditId);
            }
        }

        public void UpdateIsMarkedAsUnseenFrom(IUnseenEditsQuery unseenEditsQuery)
        {
            IsMarkedAsUnseen = unseenEditsQuery.IsUnseen(EditId);
        }

        public void UpdateMessageStats(EditMessageStats editMessageStats)
        {
            MessageStats = editMessageStats;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disposables?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

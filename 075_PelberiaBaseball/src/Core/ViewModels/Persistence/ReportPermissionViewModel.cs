/*
 * Keeps the editable list of users allowed on a report, tracks which entries are selected, and
 * reports whether the list differs from the last saved snapshot. The constructor wraps the given
 * users, fills UserPermissions and builds a derived list of selected entries that feeds
 * IsAnyItemSelectedObservable. OnSelected creates a fresh multi-select SelectionModel and keeps it
 * and each item's IsSelected flag in step both ways; OnDeselected clears the flags and drops those
 * subscriptions, so the two calls form a pair. SaveState replaces the snapshot that IsChanged
 * compares against, and GetPermissions turns the current list into storage permission records.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Avalonia.Controls.Selection;
using ReactiveUI;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Common;
using Pelberia.Common.Equality;
using static Pelberia.Common.Extensions;

namespace Pelberia.Baseball.Core.ViewModels.Persistence
{
    public class ReportPermissionViewModel : ViewModelBase
    {
        private readonly IReactiveDerivedList<SelectableModel<User>> _selectedUsers;

        /// <summary>
        /// Snapshot that IsChanged compares against; set in the constructor and replaced by
        /// SaveState.
        /// </summary>
        private List<SelectableModel<User>> _userPermissionsOriginal;

        /// <summary>
        /// Matches entries by user Id only, so toggling IsSelected or swapping in a new wrapper for
        /// the same user does not make IsChanged true.
        /// </summary>
        private readonly FuncEqualityComparer<ISelectableModel<User>>
            _userPermissionComparer = new(
                (r1, r2) => r1.Model.Id == r2.Model.Id,
                t => t.Model.Id.GetHashCode()
            );

        /// <summary>
        /// Holds the two sync subscriptions made by OnSelected. OnDeselected swaps in a new
        /// instance after disposing it, because a disposed CompositeDisposable would dispose
        /// anything added later at once.
        /// </summary>
        private CompositeDisposable _compositeSelectionDisposable = new();

        public SelectionModel<SelectableModel<User>> SelectionModel { get; private set; } = new();

        /// <summary>
        /// Change tracking makes ItemChanged report IsSelected changes, which the OnSelected
        /// handler and the selected-users filter rely on.
        /// </summary>
        public ReactiveList<SelectableModel<User>> UserPermissions { get; } =
            new() { ChangeTrackingEnabled = true };

        internal ReportPermissionViewModel(Report report, User? user, IEnumerable<User> permissions)
        {
            Model = report;
            User = user;

            _userPermissionsOriginal = permissions
                .Select(p => new SelectableModel<User>(p))
                .ToList();

            UserPermissions.AddRange(_userPermissionsOriginal);

            // Holds only the entries whose IsSelected is true, in list order.
            _selectedUsers = UserPermissions.CreateDerivedCollection(
                dr => dr,
                dr => dr.IsSelected
            );

            // Emits true while at least one entry is selected, e.g. a count going from 0 to 2
            // gives true and back to 0 gives false.
            IsAnyItemSelectedObservable = _selectedUsers.CountChanged.Select(c => c > 0);

            _selectedUsers.DisposeWith(this);

            SelectDeselectAllCommand = ReactiveCommand.Create(SelectDeselectAll);
        }

        /// <summary>
        /// Order-sensitive: the same users in a different order count as changed, while adding and
        /// then removing one user returns to unchanged. Property change is only raised from
        /// SaveState.
        /// </summary>
        public bool IsChanged => !_userPermissionsOriginal.SequenceEqual(
            UserPermissions, _userPermissionComparer
        );

        internal IObservable<bool> IsAnyItemSelectedObservable { get; }

        public Report Model { get; }

        internal User? User { get; }

        public ICommand SelectDeselectAllCommand { get; }

        /// <summary>
        /// False on an empty list, so SelectDeselectAll on an empty list does nothing.
        /// </summary>
        public bool AreAllSelected => UserPermissions is { } && UserPermissions.Any() &&
                                        UserPermissions.All(u => u.IsSelected);

        internal IReactiveDerivedList<SelectableModel<User>> SelectedUsers => _selectedUsers;

        internal List<AppStoragePermission> GetPermissions()
        {
            // Builds one record per listed user whatever its selection state, casting the user Id
            // to string.
            var ret = UserPermissions
                .Select(s => new AppStoragePermission { UserId = (string)s.Model.Id })
                .ToList();

            return ret;
        }

        internal void AddPermission(User user)
        {
            // Checks the current list, so a user already present is not added twice.
            var original = UserPermissions.Select(s => s.Model.Id);

            if (!original.Contains(user.Id))
            {
                UserPermissions.Add(new SelectableModel<User>(user));
            }

            // Raised even when the user was already present and nothing was added.
            this.RaisePropertyChanged(nameof(AreAllSelected));
        }

        internal void RemovePermissionForCurrentSelection()
        {
            // Copies the selected entries to an array first, since removing them changes the
            // derived list being read.
            UserPermissions.Remove(_selectedUsers.ToArray());
        }

        internal void RemovePermissionForUsers(IEnumerable<EntityId> userIds)
        {
            // Matches by user Id; ids with no entry in the list are ignored.
            var selected = UserPermissions
                .Where(up => userIds.Contains(up.Model.Id))
                .ToArray();

            UserPermissions.Remove(selected);
        }

        internal void OnSelected()
        {
            // A new SelectionModel on each call; the property change lets the view bind to it.
            SelectionModel = new SelectionModel<SelectableModel<User>> { SingleSelect = false };
            this.RaisePropertyChanged(nameof(SelectionModel));
            this.RaisePropertyChanged(nameof(AreAllSelected));

            // Shared by both handlers: while view selection is being copied into IsSelected, the
            // ItemChanged handler skips, so it does not push the same change back into
            // SelectionModel.
            bool ignoreNextSelection = false;

            var subViewSelected =
                Observable.FromEventPattern<SelectionModelSelectionChangedEventArgs<SelectableModel<User>>>
                    (
                        SelectionModel, nameof(SelectionModel.SelectionChanged)
                    )
                    .Subscribe(
                        eventPattern =>
                        {
                            ignoreNextSelection = true;

                            eventPattern.EventArgs.SelectedItems.Where(i => i != null)
                                .DoNow(
                                    i => { i.IsSelected = true; }
                                );

                            eventPattern.EventArgs.DeselectedItems.Where(i => i != null)
                                .DoNow(
                                    i => { i.IsSelected = false; }
                                );

                            ignoreNextSelection = false;

                            this.RaisePropertyChanged(nameof(AreAllSelected));
                        }
                    );

            var parentViewModelSelected = UserPermissions.ItemChanged
                .Where(args => args.PropertyName == nameof(ISelectableModel.IsSelected))
                .Subscribe(
                    r =>
                    {
                        if (ignoreNextSelection)
                        {
                            return;
                        }

                        if (r.Sender.IsSelected)
                        {
                            // Selection is by position, so the index of the entry in
                            // UserPermissions must match the position shown in the view.
                            SelectionModel.Select(UserPermissions.IndexOf(r.Sender));
                        }
                        else
                        {
                            SelectionModel.Deselect(UserPermissions.IndexOf(r.Sender));
                        }

                        this.RaisePropertyChanged(nameof(AreAllSelected));
                    }
                );

            _compositeSelectionDisposable.Add(subViewSelected);
            _compositeSelectionDisposable.Add(parentViewModelSelected);
        }

        internal void OnDeselected()
        {
            // Flags are cleared before the subscriptions are disposed, so the ItemChanged handler
            // still deselects the matching rows in SelectionModel.
            UserPermissions.DoNow(u => u.IsSelected = false);

            _compositeSelectionDisposable.Dispose();
            _compositeSelectionDisposable = new CompositeDisposable();
        }

        internal void SaveState()
        {
            _userPermissionsOriginal = UserPermissions
                .ToList();

            this.RaisePropertyChanged(nameof(IsChanged));
        }

        /// <summary>
        /// Also clears all selection flags and drops the sync subscriptions.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            OnDeselected();
        }

        /// <summary>
        /// Deselects everything when all entries are selected, otherwise selects all, e.g. 2 of 3
        /// selected gives all 3 selected.
        /// </summary>
        private void SelectDeselectAll()
        {
            var allSelected = AreAllSelected;
            UserPermissions.DoNow(r => r.IsSelected = !allSelected);
        }
    }
}

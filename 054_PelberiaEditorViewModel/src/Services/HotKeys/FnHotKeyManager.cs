/*
 * Maps customer edits to the function keys F1 to F12, with one key per edit and one edit per key,
 * held in a DynamicData SourceCache keyed by edit id. An assignment is either manual, chosen for a
 * specific key, or automatic, taking the first free key on demand. After each cache change the
 * manual assignments are written to user configuration asynchronously, and automatic ones are not.
 * When configuration loads, or on Reset, the stored manual targets are snapshotted so
 * RestoreManualHotKey can reapply them later. The query and mutation methods take a single lock
 * around the cache.
 */
using System.Collections.Immutable;
using ReactiveUI;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Kernel;
using Pelberia.Client;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.HotKeys;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Abstract;
using System.Reactive.Disposables;

namespace Pelberia.Editor.ViewModel.Services.HotKeys;

public partial class FnHotKeyManager : ReactiveViewModel, IFnHotKeyManager, IFnHotKeyQuery
{
    private readonly IUserConfigurationService _userConfigurationService;
    /// <summary>
    /// Holds the snapshot of saved manual targets. It stays null until a configuration load or
    /// Reset, which RestoreManualHotKey tolerates through its null-conditional access.
    /// </summary>
    private List<CustomerEditCopyTarget> _previouslyStoredCustomerEditCopyTargets;
    /// <summary>
    /// Guards the read-then-edit sequences on the cache so the one-key-per-edit and
    /// one-edit-per-key rules hold when calls overlap.
    /// </summary>
    private readonly object _lock = new object();

    /// <summary>
    /// Because the cache is keyed by edit id, AddOrUpdate for an edit replaces its earlier
    /// assignment. Key uniqueness is kept by the methods below, not by the cache.
    /// </summary>
    private readonly SourceCache<ActionKeysAssignment, string> _cache = new(
        x => x.CustomerEditId);

    public FnHotKeyManager(IUserConfigurationService userConfigurationService, ISchedulerProvider schedulerProvider)
    {
        _userConfigurationService = userConfigurationService;

        // Refreshes the stored-targets snapshot each time user configuration finishes loading.
        Observable.FromEventPattern(
                h => _userConfigurationService.Loaded += h,
                h => _userConfigurationService.Loaded -= h)
            .Subscribe(_ => OnUserConfigurationServiceLoaded())
            .DisposeWith(Disposables);

        // commit changes to user configuration after action keys assignments have changed
        Connect()
            .SubscribeAsync(_ => SaveCustomActionKeyOptions())
            .DisposeWith(Disposables);

        // The cache is disposed together with the subscriptions above.
        Disposables.Add(_cache);
    }

    /// <summary>
    /// The function keys F1 to F12, in the order free keys are handed out.
    /// </summary>
    public IEnumerable<ActionKeys> ValidHotKeys { get; } =
    [
        ActionKeys.F1, ActionKeys.F2, ActionKeys.F3, ActionKeys.F4, ActionKeys.F5, ActionKeys.F6,
        ActionKeys.F7, ActionKeys.F8, ActionKeys.F9, ActionKeys.F10, ActionKeys.F11, ActionKeys.F12
    ];

    /// <summary>
    /// Exposes the underlying cache.
    /// </summary>
    public IObservable<IChangeSet<ActionKeysAssignment, string>> Connect()
        => _cache.Connect();

    /// <summary>
    /// Binds the edit to the key as a manual assignment and evicts any edit holding that key.
    /// Example: edit A is on F2 and edit B is on F5; calling SetManualHotKey(F5, A) removes B and
    /// moves A to F5, leaving F2 free.
    /// </summary>
    public void SetManualHotKey(ActionKeys key, string customerEditId)
    {
        if (customerEditId == null)
        {
            throw new ArgumentNullException(nameof(customerEditId));
        }

        if (!ValidHotKeys.Contains(key))
        {
            throw new ArgumentOutOfRangeException(nameof(key), "Invalid value, should be one of values returned from ValidHotKeys");
        }

        lock (_lock)
        {
            var assignmentForEdit = _cache.Items.FirstOrDefault(x => x.CustomerEditId == customerEditId);
            var assignmentForKey = _cache.Items.FirstOrDefault(x => x.Key == key);

            // The removal and the rebinding are published as one change set, so the save
            // subscription sees a consistent state.
            _cache.Edit(updater =>
            {
                if (assignmentForEdit != null && assignmentForEdit.Key == key)
                {
                    // Same edit, same key — nothing to do except clear an
                    // "automatic" flag if it was set.
                    if (assignmentForEdit.IsAutomatic)
                    {
                        // Clearing the flag makes the assignment manual, so the next save persists
                        // it.
                        updater.AddOrUpdate(assignmentForEdit with { IsAutomatic = false });
                    }

                    return;
                }

                // Otherwise we need to remove whatever was previously bound to
                // that key (if any) and rebind the edit to the requested key.
                if (assignmentForKey != null)
                {
                    updater.Remove(assignmentForKey);
                }

                if (assignmentForEdit == null)
                {
                    updater.AddOrUpdate(new ActionKeysAssignment(customerEditId, key, false));
                }
                else
                {
                    updater.AddOrUpdate(assignmentForEdit with { Key = key, IsAutomatic = false });
                }
            });
        }
    }

    /// <summary>
    /// Returns the edit's existing key, whether manual or automatic, if it has one. Otherwise it
    /// claims the first free key in ValidHotKeys order as an automatic assignment. It gives (false,
    /// 0) once all twelve keys are taken.
    /// </summary>
    public (bool, ActionKeys) TrySetNextAutomaticHotKey(string customerEditId)
    {
        if (customerEditId == null)
        {
            throw new ArgumentNullException(nameof(customerEditId));
        }

        lock (_lock)
        {
            // check if it already has a hotkey assigned
            var existingAssignment = _cache.Items.FirstOrDefault(x => x.CustomerEditId == customerEditId);
            if (existingAssignment != null)
            {
                return (true, existingAssignment.Key);
            }

            // Example: with F1 and F3 assigned, the free keys are F2 and F4 through F12, so F2 is
            // chosen.
            var allKeys = ValidHotKeys.Except(_cache.Items.Select(x => x.Key)).ToArray();
            if (allKeys.Any())
            {
                var key = allKeys.First();

                _cache.AddOrUpdate(new ActionKeysAssignment(customerEditId, key, true));

                return (true, key);
            }
            else
            {
                return (false, 0);
            }
        }
    }

    public void RemoveHotKey(string customerEditId)
    {
        if (customerEditId == null)
        {
            throw new ArgumentNullException(nameof(customerEditId));
        }

        lock (_lock)
        {
            var assignment = _cache.Items.FirstOrDefault(x => x.CustomerEditId == customerEditId);
            if (assignment != null)
            {
                _cache.Remove(assignment);
            }
        }
    }

    public void RemoveAllHotKeys()
    {
        lock (_lock)
        {
            _cache.Clear();
        }
    }

    /// <summary>
    /// Drops only automatic assignments; for a manual key the assignment stays and false is
    /// returned.
    /// </summary>
    public bool TryRemoveAutomaticHotKey(string customerEditId)
    {
        if (customerEditId == null)
        {
            throw new ArgumentNullException(nameof(customerEditId));
        }

        lock (_lock)
        {
            var assignment = _cache.Items.FirstOrDefault(x => x.CustomerEditId == customerEditId);
            if (assignment == null || !assignment.IsAutomatic)
            {
                return false;
            }

            _cache.Remove(assignment);

            return true;
        }
    }

    /// <summary>
    /// Reapplies the key the edit had in the last snapshot as a manual assignment, which may evict
    /// another edit holding that key. It does nothing if there is no snapshot or the edit had no
    /// saved key.
    /// </summary>
    public void RestoreManualHotKey(string customerEditId)
    {
        if (customerEditId == null)
        {
            throw new ArgumentNullException(nameof(customerEditId));
        }

        var savedTarget = _previouslyStoredCustomerEditCopyTargets?
            .FirstOrDefault(x => x.CustomerEditId == customerEditId);

        if (savedTarget != null)
        {
            SetManualHotKey(savedTarget.Key, customerEditId);
        }
    }

    /// <summary>
    /// The snapshot is taken before clearing because the clear can raise a change that saves an
    /// empty target list to configuration.
    /// </summary>
    public void Reset()
    {
        _previouslyStoredCustomerEditCopyTargets = _userConfigurationService.Options.Current.CustomActionKeyOptions?.CustomerEditCopyTargetList == null 
            ? new List<CustomerEditCopyTarget>() 
            : _userConfigurationService.Options.Current.CustomActionKeyOptions.CustomerEditCopyTargetList.ToList();
        lock (_lock)
        {
            _cache.Clear();
        }
    }

    public IEnumerable<ActionKeysAssignment> GetAutomaticHotKeyAssignments()
    {
        lock (_lock)
        {
            return _cache.Items.Where(x => x.IsAutomatic).ToList();
        }
    }

    /// <summary>
    /// Re-adds an assignment only when neither its key nor its edit is in use. Example: if the
    /// cache holds edit C on F2, a saved automatic A on F2 is skipped, and so is any other saved
    /// entry for C.
    /// </summary>
    public void TryRestoreAutomaticHotKeyAssignments(IEnumerable<ActionKeysAssignment> assignments)
    {
        lock (_lock)
        {
            foreach (var assignment in assignments)
            {
                if (_cache.Items.All(x => x.Key != assignment.Key && x.CustomerEditId != assignment.CustomerEditId))
                {
                    _cache.AddOrUpdate(assignment);
                }
            }
        }
    }
 
    public ActionKeys GetHotKey(string customerEditId)
    {
        lock (_lock)
        {
            var assignment = _cache.Items.FirstOrDefault(x => x.CustomerEditId == customerEditId);
            // A result of 0 means the edit has no key.
            return assignment == null ? 0 : assignment.Key;
        }
    }

    /// <summary>
    /// Returns one entry per valid key in ascending key order, carrying the holding edit's id or
    /// null when the key is free.
    /// </summary>
    public IEnumerable<EditHotKeyAssignment> GetHotKeyAssignmentStates()
    {
        ImmutableHashSet<ActionKeys> assigned;
        lock (_lock)
        {
            assigned = _cache.Items.Select(x => x.Key).ToImmutableHashSet();
            return ValidHotKeys.OrderBy(k => k).Select(key => new EditHotKeyAssignment(
                assigned.Contains(key) ? _cache.Items.First(x => x.Key == key).CustomerEditId : null, key)).ToList();
        }
    }

    public Optional<string> GetTargetCustomEditId(ActionKeys key)
    {
        lock (_lock)
        {
            return Optional<string>.Create(_cache.Items.FirstOrDefault(x => x.Key == key)?.CustomerEditId);
        }
    }

    private void OnUserConfigurationServiceLoaded()
    {
        _previouslyStoredCustomerEditCopyTargets = _userConfigurationService.Options.Current.CustomActionKeyOptions?.CustomerEditCopyTargetList == null 
            ? new List<CustomerEditCopyTarget>() 
            : _userConfigurationService.Options.Current.CustomActionKeyOptions.CustomerEditCopyTargetList.ToList();
    }

    private async Task SaveCustomActionKeyOptions()
    {
        // Nothing is saved when the options are not available.
        if (_userConfigurationService.Options == null)
        {
            return;
        }

        List<CustomerEditCopyTarget> copyTargetsToSave;

        // The targets are copied under the lock and saved outside it, because C# does not allow an
        // await inside a lock block.
        lock (_lock)
        {
            copyTargetsToSave = _cache.Items
                .Where(i => !i.IsAutomatic)
                .Select(i => new CustomerEditCopyTarget(i.Key, i.CustomerEditId))
                .ToList();
        }
        
        // Replaces the whole stored list with the current manual assignments, so removed or
        // automatic keys drop out of configuration.
        _userConfigurationService.Options.Current.Update(x => x.CustomerEditCopyTargetList = copyTargetsToSave);
        await _userConfigurationService.SaveCustomActionKeyOptions().ConfigureAwait(false);
    }
}

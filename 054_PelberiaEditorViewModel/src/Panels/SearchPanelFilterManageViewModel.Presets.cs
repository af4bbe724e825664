#nullable enable
namespace Pelberia.Editor.ViewModel.Panels;

using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Brokers;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services.SearchPanelFilters;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Serilog;

public sealed partial class SearchPanelFilterManageViewModel: ReactiveObject, IDisposable
{
    /// <summary>
    /// Owns the repository and filter-state subscriptions created in the constructor; Dispose
    /// releases them.
    /// </summary>
    private readonly CompositeDisposable _disposables = new CompositeDisposable();
    private readonly ISearchPanelFilterHost _host;
    private readonly ISearchPanelFilterPresetRepository _repository;
    private readonly IDialogService _dialogService;
    /// <summary>
    /// Null means no preset is selected. Then the panel is never considered dirty and Save prompts
    /// for a name.
    /// </summary>
    private Guid? _activePresetId;
    /// <summary>
    /// The filters the active preset was last applied or saved with. Dirty state compares the panel
    /// against this.
    /// </summary>
    private SearchPanelFilterSnapshot _baselineSnapshot = SearchPanelFilterSnapshot.Empty;
    private bool _isDirty;

    public SearchPanelFilterManageViewModel(
        ISearchPanelFilterHost host,
        ISearchPanelFilterPresetRepository repository,
        IDialogService dialogService,
        InfrastructureBroker infrastructureBroker)
    {
        _host = host;
        _repository = repository;
        _dialogService = dialogService;
        InfrastructureBroker = infrastructureBroker;

        // The menu closes before any dialog opens. Errors from the save are logged rather than
        // thrown back to the command.
        SaveFilterCommand = InfrastructureBroker.MvvmManager.CreateCommand(() =>
            {
                RequestCloseManageMenu();
                SaveFilterAsync().Forget((ex) =>
                {
                    Log.Error(ex, "Cannot save search panel filter preset");
                });
            }, CanSaveFilter);
        SaveFilterAsCommand = InfrastructureBroker.MvvmManager.CreateCommand(() =>
            {
                RequestCloseManageMenu();
                SaveFilterAsAsync().Forget((ex) =>
                {
                    Log.Error(ex, "Cannot save search panel filter preset");
                });
            }, CanSaveFilterAs);

        // Listen for changes in the repository, and update the presets collection
        // so that the UI reflects the current state.
        var changes = _repository
            .Connect(_host.SportScopeKey)
            .Transform((preset) => new SearchPanelFilterPresetListItemViewModel(this, preset))
            .Sort(SortExpressionComparer<SearchPanelFilterPresetListItemViewModel>.Ascending(x => x.Name))
            .ObserveOn(InfrastructureBroker.SchedulerProvider.MainThread)
            .Bind(out var items, 25);
        // Filled on the main thread, sorted by name. A batch of more than 25 changes arrives as a
        // single reset.
        PresetItems = items;

        // Keep the "active preset" flags in sync when items are updated/recycled
        changes.Subscribe(_ => RefreshPresetActiveStates()).DisposeWith(_disposables);

        // Recompute dirty state whenever parent's filters change
        _host.FilterStateChanged.ObserveOn(InfrastructureBroker.SchedulerProvider.MainThread)
            .Subscribe(_ => UpdateDirtyState()).DisposeWith(_disposables);
    }

    public InfrastructureBroker InfrastructureBroker { get; }

    public ReadOnlyObservableCollection<SearchPanelFilterPresetListItemViewModel> PresetItems { get; }

    [Reactive] public partial bool HasSavedPresets { get; private set; }

    public IDelegateCommand SaveFilterCommand { get; }

    public IDelegateCommand SaveFilterAsCommand { get; }

    [Reactive] public partial Action? CloseManageMenu { get; set; }

    /// <summary>
    /// Call when the menu is opened so the header can reflect current filter state.
    /// </summary>
    public void Refresh()
    {
        UpdateDirtyState();
        RefreshPresetActiveStates();
    }

    /// <summary>
    /// Apply the currently selected preset's filter values to the panel, update dirty state.
    /// </summary>
    internal Task ApplyPresetAsync(Guid presetId)
    {
        // Errors are returned as a faulted task, the same way the async members report them.
        try
        {
            RequestCloseManageMenu();

            // Get the preset to apply
            var preset = _repository.GetPreset(presetId);
            if (preset is null)
            {
                return Task.CompletedTask;
            }

            // Apply the saved filter snapshot to the shared filter state,
            // then remember it as the baseline if any filters are active.
            var snapshot = preset.ToSnapshot();
            _host.ApplySnapshot(snapshot);
            var current = _host.CaptureCurrent();
            // A preset that leaves the panel with no active filters is not selected.
            // UpdateDirtyState would clear the selection anyway.
            if (!current.IsEmpty)
            {
                _activePresetId = presetId;
                _baselineSnapshot = snapshot;
            }

            UpdateDirtyState();
            return Task.CompletedTask;
        }
        catch (Exception ex)
        {
            return Task.FromException(ex);
        }
    }

    /// <summary>
    /// Rename an existing saved preset.
    /// </summary>
    internal async Task RenamePresetAsync(Guid presetId)
    {
        RequestCloseManageMenu();

        var item = PresetItems.FirstOrDefault(x => x.PresetId == presetId);
        if (item is null)
            return;

        var newName = (await _dialogService
                .OpenEnterEditNameDialogAsync("Rename filter", item.Name).ConfigureAwait(true))
            ?.Trim();
        if (string.IsNullOrWhiteSpace(newName))
            return;
        // A new name that differs only in letter case is ignored, because names compare
        // case-insensitively everywhere here.
        if (string.Equals(newName, item.Name, StringComparison.OrdinalIgnoreCase))
            return;

        var exists = PresetItems.Any(x =>
            x.PresetId != presetId && string.Equals(x.Name, newName, StringComparison.OrdinalIgnoreCase));
        if (exists)
        {
            await _dialogService.MessageBoxAsync(
                "Rename filter",
                $"A filter with name {newName} already exists.",
                new[] { "OK" }).ConfigureAwait(true);
            return;
        }

        // Re-read from the repository so the `with` copy keeps the stored filters and scope; the
        // list item only supplies the name.
        var current = _repository.GetPreset(presetId);
        if (current is null)
            return;

        var updated = current with
        {
            Name = newName,
            ModifiedUtc = DateTimeOffset.UtcNow,
        };

        await _repository.SaveOrUpdateAsync(updated).ConfigureAwait(true);
    }

    /// <summary>
    /// Deletes a saved filter after the user confirms.
    /// </summary>
    internal async Task DeletePresetAsync(Guid presetId)
    {
        RequestCloseManageMenu();

        var item = PresetItems.FirstOrDefault(x => x.PresetId == presetId);
        if (item is null)
            return;

        var buttons = new[] { "OK", "Cancel" };
        var result = await _dialogService.MessageBoxAsync(
                "Delete filter",
                "Are you sure you want to delete saved filter?",
                buttons)
            .ConfigureAwait(true);

        // A null result means the box was dismissed, which counts as Cancel. The index selects
        // from the buttons array.
        if (!result.HasValue || buttons[result.Value] != "OK")
            return;

        await _repository.RemoveAsync(presetId).ConfigureAwait(true);

        // If this preset was active, drop back to unselected state.
        if (_activePresetId == presetId)
        {
            _activePresetId = null;
            _baselineSnapshot = SearchPanelFilterSnapshot.Empty;
            UpdateDirtyState();
        }
    }

    /// <summary>
    /// Persist the current filter snapshot.
    ///
    /// If a preset is active and dirty, overwrite that preset.
    /// Otherwise prompt for a name and ask for confirmation if that name is already taken.
    /// </summary>
    internal async Task SaveFilterAsync()
    {
        var snapshot = _host.CaptureCurrent();
        if (snapshot.IsEmpty)
            return;

        // If currently selected and dirty, overwrite
        if (_activePresetId is { } activeId)
        {
            // No changes → nothing to persist
            if (!_isDirty)
                return;

            // Preserve name
            var existing = PresetItems.FirstOrDefault(x => x.PresetId == activeId);
            if (existing is null)
                return;

            await PersistPresetAsync(activeId, existing.Name, snapshot).ConfigureAwait(true);
            return;
        }

        // Otherwise prompt for a name (supports overwrite)
        var result = await _dialogService.OpenEnterEditNameDialogAsync("Save filter").ConfigureAwait(true);
        if (string.IsNullOrWhiteSpace(result))
            return;

        await SavePresetByNameAsync(result.Trim(), snapshot).ConfigureAwait(true);
    }

    /// <summary>
    /// Always prompts for a name. If it already exists, OK overwrites.
    /// </summary>
    internal async Task SaveFilterAsAsync()
    {
        var snapshot = _host.CaptureCurrent();
        if (snapshot.IsEmpty)
            return;

        // Prefill with the currently active preset name
        var prefill = PresetItems.FirstOrDefault(x => x.PresetId == _activePresetId)?.Name;
        var result = await _dialogService.OpenEnterEditNameDialogAsync(
                "Save filter as",
                prefill)
            .ConfigureAwait(true);
        if (string.IsNullOrWhiteSpace(result))
            return;

        await SavePresetByNameAsync(result.Trim(), snapshot).ConfigureAwait(true);
    }

    private async Task SavePresetByNameAsync(string name, SearchPanelFilterSnapshot snapshot)
    {
        // If a preset with the same name exists, treat as overwrite
        var existingByName = PresetItems.FirstOrDefault(x =>
            string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

        if (existingByName is not null)
        {
            var buttons = new[] { "OK", "Cancel" };
            var overwrite = await _dialogService.MessageBoxAsync(
                    "Save filter",
                    $"A filter with the name {name} already exists. Do you want to replace it?",
                    buttons)
                .ConfigureAwait(true);

            if (!overwrite.HasValue || buttons[overwrite.Value] != "OK")
                return;

            // Replacing keeps the existing id but stores the newly typed casing of the name.
            await PersistPresetAsync(existingByName.PresetId, name, snapshot).ConfigureAwait(true);
            return;
        }

        await PersistPresetAsync(Guid.NewGuid(), name, snapshot).ConfigureAwait(true);
    }

    private async Task PersistPresetAsync(Guid presetId, string name, SearchPanelFilterSnapshot snapshot)
    {
        var item = new SearchPanelFilterPresetItem(
            presetId,
            name,
            _host.SportScopeKey ?? string.Empty,
            snapshot.FiltersByPropertyName,
            DateTimeOffset.UtcNow);

        await _repository.SaveOrUpdateAsync(item).ConfigureAwait(true);

        // Selection and baseline change only after the repository save succeeds, so a failed save
        // leaves the previous state.
        _activePresetId = presetId;
        _baselineSnapshot = snapshot;
        UpdateDirtyState();
    }

    private void UpdateDirtyState()
    {
        var current = _host.CaptureCurrent();

        // Clearing every filter also drops the selected preset, so reapplying filters by hand does
        // not make that preset dirty.
        if (current.IsEmpty)
        {
            // Filter panel has no active filters → nothing to save
            _activePresetId = null;
            _baselineSnapshot = SearchPanelFilterSnapshot.Empty;
            _isDirty = false;
        }
        else if (!_activePresetId.HasValue)
        {
            // Filters exist but user hasn't selected a preset.
            // Do NOT mark as dirty — "dirty" only applies after a preset is selected.
            _isDirty = false;
        }
        else
        {
            // A preset is selected → compare current filters with baseline snapshot
            _isDirty = !current.Equals(_baselineSnapshot);
        }

        RefreshPresetActiveStates();

        // Command availability depends on _activePresetId and _isDirty, so it is re-queried
        // whenever they may change.
        this.InvalidateCommand(SaveFilterCommand);
        this.InvalidateCommand(SaveFilterAsCommand);
    }

    private bool CanSaveFilter()
    {
        var current = _host.CaptureCurrent();
        if (current.IsEmpty)
        {
            return false; // nothing to save
        }

        // Must match UpdateDirtyState: with no preset selected, Save opens the name prompt and
        // does not overwrite.
        if (!_activePresetId.HasValue)
        {
            // If no preset is selected, allow saving new presets
            return true;
        }

        // If we're editing a preset, it must be dirty to save
        return _isDirty;
    }

    private bool CanSaveFilterAs()
    {
        var current = _host.CaptureCurrent();
        return !current.IsEmpty;
    }

    private void RequestCloseManageMenu()
    {
        CloseManageMenu?.Invoke();
    }

    private void RefreshPresetActiveStates()
    {
        var items = PresetItems;
        HasSavedPresets = items != null && items.Count > 0;

        foreach (var item in PresetItems)
        {
            item.RefreshActiveState(_activePresetId, _isDirty);
        }
    }

    public void Dispose()
    {
        _disposables.Dispose();
    }
}

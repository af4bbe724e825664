/*
 * Keeps saved search-panel filter presets in an observable in-memory list and mirrors them to user
 * configuration. The list is filled from configuration at construction and again on each Loaded
 * event, and each load replaces its contents entirely. Save and remove change the list first, then
 * write the whole list back sorted by name. Consumers observe presets for one sport scope through
 * Connect.
 */
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Interfaces;
using Serilog;
using DynamicData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Services.SearchPanelFilters;

public sealed class SearchPanelFilterPresetRepository : ISearchPanelFilterPresetRepository
{
    private readonly IUserConfigurationService _userConfiguration;
    private readonly ILogger _logger;
    /// <summary>
    /// Connect and GetPreset read only this list; configuration is read on load and written on
    /// save.
    /// </summary>
    private readonly SourceList<SearchPanelFilterPresetItem> _items = new();

    public SearchPanelFilterPresetRepository(IUserConfigurationService userConfiguration)
    {
        _userConfiguration = userConfiguration ?? throw new ArgumentNullException(nameof(userConfiguration));
        _logger = Log.ForContext<SearchPanelFilterPresetRepository>();

        _userConfiguration.Loaded += OnUserConfigurationLoaded;
        LoadFromOptions();
    }

    public IObservable<IChangeSet<SearchPanelFilterPresetItem>> Connect(string sportScopeKey)
    {
        // A null scope counts as empty, so it matches presets whose sport key is empty; matching
        // ignores case.
        return _items.Connect()
            .Filter(preset => string.Equals(preset.SportKey, sportScopeKey ?? string.Empty, StringComparison.OrdinalIgnoreCase));
    }

    public SearchPanelFilterPresetItem GetPreset(Guid id)
    {
        // Returns null when no preset has the id.
        return _items.Items.FirstOrDefault(x => x.Id == id) ?? null!;
    }

    public async Task SaveOrUpdateAsync(SearchPanelFilterPresetItem preset)
    {
        ArgumentNullException.ThrowIfNull(preset);

        // Replacement keeps the preset's position in the list; a new Id is appended.
        _items.Edit(list =>
        {
            var existing = list.FirstOrDefault(x => x.Id == preset.Id);
            if (existing != null)
            {
                list.Replace(existing, preset);
            }
            else
            {
                list.Add(preset);
            }
        });

        await SaveToOptionsAsync();
    }

    public async Task RemoveAsync(Guid id)
    {
        // Guid.Empty returns without saving, but an id not in the list still triggers a save of
        // the unchanged list.
        if (id == Guid.Empty)
        {
            return;
        }

        _items.Edit(list =>
        {
            var toRemove = list.FirstOrDefault(x => x.Id == id);
            if (toRemove != null)
            {
                list.Remove(toRemove);
            }
        });

        await SaveToOptionsAsync();
    }

    private void OnUserConfigurationLoaded(object? sender, EventArgs e)
    {
        LoadFromOptions();
    }

    private void LoadFromOptions()
    {
        try
        {
            // Entries with an empty Id or blank Name are dropped on load, and a null options list
            // counts as empty.
            var presets = (_userConfiguration.Options.Current.SearchPanelFilterOptions.EditViewClipsFilters
                ?? [])
                .Where(p => p.Id != Guid.Empty && !string.IsNullOrWhiteSpace(p.Name))
                .Select(ToItem)
                .ToArray();

            // Clearing and refilling inside one Edit publishes a single change set to subscribers.
            _items.Edit(list =>
            {
                list.Clear();
                list.AddRange(presets);
            });
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Cannot load search panel filter presets from user options");
            // On failure the list is emptied rather than left holding earlier presets.
            _items.Edit(list => list.Clear());
        }
    }

    private async Task SaveToOptionsAsync()
    {
        // Errors from updating or saving are logged and swallowed, so the in-memory list keeps the
        // change even if persisting fails.
        try
        {
            var presets = _items.Items
                .Select(ToConfigurationItem)
                .OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase)
                .ToList();

            _userConfiguration.Options.Current.Update(options =>
            {
                options.EditViewClipsFilters = presets;
            });

            await _userConfiguration.SaveSearchPanelFilterOptions();
        }
        catch (Exception ex)
        {
            _logger.Error(ex, "Cannot save search panel filter presets to user options");
        }
    }

    /// <summary>
    /// Null sport key and filters from configuration become empty values so the record's members
    /// are non-null.
    /// </summary>
    private static SearchPanelFilterPresetItem ToItem(SearchPanelFilterPresetConfigurationItem source)
    {
        return new SearchPanelFilterPresetItem(
            source.Id,
            source.Name,
            source.SportKey ?? string.Empty,
            source.FiltersByPropertyName ?? [],
            source.ModifiedUtc);
    }

    /// <summary>
    /// ToDictionary gives configuration its own dictionary, though the FilterModel values are the
    /// same instances.
    /// </summary>
    private static SearchPanelFilterPresetConfigurationItem ToConfigurationItem(SearchPanelFilterPresetItem source)
    {
        return new SearchPanelFilterPresetConfigurationItem
        {
            Id = source.Id,
            Name = source.Name,
            SportKey = source.SportKey ?? string.Empty,
            FiltersByPropertyName = source.FiltersByPropertyName.ToDictionary(pair => pair.Key, pair => pair.Value),
            ModifiedUtc = source.ModifiedUtc
        };
    }
}

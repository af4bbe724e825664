/*
 * Immutable saved filter preset, identified by Id and scoped to a sport key.
 */
using Pelberia.Controls.ViewModels;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.Services.SearchPanelFilters;

public sealed record SearchPanelFilterPresetItem(
    Guid Id,
    string Name,
    string SportKey,
    IReadOnlyDictionary<string, FilterModel> FiltersByPropertyName,
    DateTimeOffset ModifiedUtc)
{
    /// <summary>
    /// Carries only the filters; Id, name, sport key and timestamp are dropped.
    /// </summary>
    public SearchPanelFilterSnapshot ToSnapshot()
    {
        return new SearchPanelFilterSnapshot(FiltersByPropertyName);
    }
}

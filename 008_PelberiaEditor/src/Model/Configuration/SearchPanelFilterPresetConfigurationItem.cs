/*
 * Mutable data for one saved search filter preset. It holds an id, a name, a key, a modification
 * time and one filter per property name.
 */
using System;
using System.Collections.Generic;
using Pelberia.Controls.ViewModels;

namespace Pelberia.Editor.Model.Configuration;

public class SearchPanelFilterPresetConfigurationItem
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public string? SportKey { get; set; }
    public DateTimeOffset ModifiedUtc { get; set; }
    /// <summary>
    /// Starts empty, so callers can add filters without a null check.
    /// </summary>
    public Dictionary<string, FilterModel> FiltersByPropertyName { get; set; } = new Dictionary<string, FilterModel>();
}

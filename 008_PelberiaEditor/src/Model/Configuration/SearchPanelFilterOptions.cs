/*
 * Persisted list of search filter presets. Clone gives the copy its own list, so the two instances
 * can add or remove presets independently.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Pelberia.Editor.Model.Configuration;

public class SearchPanelFilterOptions : OptionsBase<SearchPanelFilterOptions>
{
    /// <summary>
    /// Replace makes the deserializer build a new list rather than appending stored items to the
    /// initializer's list.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, ObjectCreationHandling = ObjectCreationHandling.Replace)]
    public List<SearchPanelFilterPresetConfigurationItem>? EditViewClipsFilters { get; set; } = new List<SearchPanelFilterPresetConfigurationItem>();

    public override object Clone()
    {
        var newCopy = (SearchPanelFilterOptions)base.Clone();

        // A null list becomes an empty one on the copy. ToList copies only the list, so both
        // copies still share the same preset objects.
        newCopy.EditViewClipsFilters = EditViewClipsFilters == null
            ? new List<SearchPanelFilterPresetConfigurationItem>()
            : EditViewClipsFilters
                .ToList();

        return newCopy;
    }
}

/*
 * Converts saved legacy report filters, read with the legacy serializer, into the current
 * application state and its listing info. ConvertAppState splits the legacy filter into a filters
 * part and a tags part and hands each to its own converter. The tags converter takes the team from
 * the converted filters, so filters must be converted first. ConvertAppStateInfo copies name,
 * author and update time and turns the report's group chain into labels, root group first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters.Persistance;
using TelvaRia.Model.DataFilters.Persistance.Tags;
using AppStorageModel = TelvaRia.Model.AppStorage;
using LegacyDataFilterModel = TelvaRia.Model.Legacy.DataFilters.Persistance;

namespace TelvaRia.Data.Legacy.Services;

public class LegacyApplicationStateConverter : ILegacyApplicationStateConverter
{
    private readonly ILegacyDataProviderSerializer _legacySerializer;
    private readonly ILegacyFiltersStateConverter _filtersStateConverter;
    private readonly ILegacyTagsStateConverter _tagsStateConverter;

    public LegacyApplicationStateConverter(ILegacyDataProviderSerializer legacySerializer, ILegacyFiltersStateConverter filtersStateConverter,
        ILegacyTagsStateConverter tagsStateConverter)
    {
        _legacySerializer = legacySerializer;
        _filtersStateConverter = filtersStateConverter;
        _tagsStateConverter = tagsStateConverter;
    }

    public async Task<ApplicationState> ConvertAppState(string serializedData)
    {
        var sourceFilterState = _legacySerializer.Deserialize<LegacyDataFilterModel.SerializableReportFilter>(serializedData);
        // Defaults to an empty selection and an empty tag array, so a missing Filter or
        // Expressions leaves these defaults in the result rather than null.
        var resultFiltersState = new ApplicationState()
        {
            FiltersState = new DataFiltersSelectionState(),
            TagsState = Array.Empty<TagPlaceholderState>()
        };
        if (sourceFilterState.Filter != null)
        {
            resultFiltersState.FiltersState = await _filtersStateConverter.ConvertFiltersState(sourceFilterState.Filter);
        }
        if (sourceFilterState.Expressions != null)
        {
            // The null-conditional covers a filters converter that returned null; in that case no
            // team is passed on.
            resultFiltersState.TagsState = await _tagsStateConverter.ConvertTagsState(sourceFilterState.Expressions, resultFiltersState.FiltersState?.Team);
        }

        return resultFiltersState;
    }

    public ApplicationStateInfo ConvertAppStateInfo(string serializedData, Dictionary<string, AppStorageModel.AppStorageGroup> reportsGroupsDictionary)
    {
        var sourceFilterInfo = _legacySerializer.Deserialize<LegacyDataFilterModel.SerializableReportFilterInfo>(serializedData);

        // A null or empty GroupId gives null groups, which ConvertToLabels turns into an empty
        // label array.
        var reportGroups = string.IsNullOrEmpty(sourceFilterInfo.GroupId) ? null : GetReportGroupWithParents(reportsGroupsDictionary, sourceFilterInfo.GroupId);

        return new()
        {
            Name = sourceFilterInfo.Name,
            CreatedBy = sourceFilterInfo.CreatedBy,
            Updated = sourceFilterInfo.UpdatedOn,
            Labels = ConvertToLabels(reportGroups),
            IsLegacy = true,
        };
    }

    /// <summary>
    /// Follows ParentGroupId links upward from groupId and stops at a null parent or an id missing
    /// from the dictionary. For example, C with parent B with parent A is collected as C, B, A. An
    /// unknown starting id gives an empty result.
    /// </summary>
    private IReadOnlyCollection<AppStorageModel.AppStorageGroup> GetReportGroupWithParents(Dictionary<string, AppStorageModel.AppStorageGroup> reportsGroupsDictionary, string groupId)
    {
        var labels = new List<AppStorageModel.AppStorageGroup>();
        var currentGroupId = groupId;
        while (currentGroupId != null)
        {
            if (!reportsGroupsDictionary.TryGetValue(currentGroupId, out var group))
            {
                break;
            }
            currentGroupId = group.ParentGroupId;
            labels.Add(group);
        }
        // Reversal puts the root first, so C, B, A becomes A, B, C.
        labels.Reverse();
        return labels.ToArray();
    }

    private string[] ConvertToLabels(IReadOnlyCollection<AppStorageModel.AppStorageGroup> groups)
    {
        if (groups == null)
        {
            return Array.Empty<string>();
        }
        return groups.Select(g => g.Name).ToArray();
    }
}

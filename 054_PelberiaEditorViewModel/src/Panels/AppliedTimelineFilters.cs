/*
 * Holds the three filter models applied to the timeline grid, turns their selections into
 * read-only lists of tag values and tag-owner ids, and reports which filters have any selection.
 */
namespace Pelberia.Editor.ViewModel.Panels;

using System.Collections.ObjectModel;
using System.Linq;
using Pelberia.Controls.ViewModels;

/// <summary>
/// Represents the filters currently applied to the timeline grid
/// </summary>
public record AppliedTimelineFilters(
    FilterModel MainFilterModel,
    FilterModel TagOwnerFilterModel,
    FilterModel SegmentFilterModel)
{
    public static AppliedTimelineFilters Empty { get; } =
        new(FilterModel.Empty, FilterModel.Empty, FilterModel.Empty);
    
    /// <summary>
    /// Built once from the main filter's selection values as strings, leaving out the
    /// "_FlaggedClips_" entry; a null value gives a null entry.
    /// </summary>
    public readonly ReadOnlyCollection<string> Tags = new(
        MainFilterModel.Selections
            .Where(x => x.Value?.ToString() != "_FlaggedClips_")
            .Select(x => x.Value?.ToString())
            .ToList());
    
    public readonly ReadOnlyCollection<string> TagOwnerIds =
        new(TagOwnerFilterModel.Selections.Select(x => x.Value?.ToString()).ToList());
    
    /// <summary>
    /// Checks every main selection, including "_FlaggedClips_", so it can be true while Tags is
    /// empty.
    /// </summary>
    public bool IsFilteredByTags => MainFilterModel.Selections.Any();
    public bool IsFilteredByTagOwner => TagOwnerFilterModel.Selections.Any();
    public bool IsFilteredBySegment => SegmentFilterModel.Selections.Any();
    public bool IsFiltered => IsFilteredByTags || IsFilteredByTagOwner || IsFilteredBySegment;
}

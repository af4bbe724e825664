/*
 * Three variants of the event tag filter, each narrowing which tags of a clip become filter
 * values: team tags only, sport event tags outside the play-type and play-call hierarchies, or
 * play-type tags only. The first variant works through the base class's include switches. The
 * other two override GetTagsFromClip and fill their values in the constructor.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Panels.Rows.Filters;

/// <summary>
/// Lists and filters clips by their team tags only.
/// </summary>
public class TeamsOnlyFilterViewModel : EventTagFilterViewModel
{
    /// <summary>
    /// Only the team switch is on; player tags and all other tags are left out.
    /// </summary>
    protected override bool IncludePlayerTags => false;
    protected override bool IncludeTeamTags => true;
    protected override bool IncludeNonPlayerAndTeamTags => false;

    public TeamsOnlyFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider, ITagHierarchyRepository tagHierarchyRepository = null) : base(source, propertyName, filterOptionsProvider, tagHierarchyRepository)
    {
    }
}

/// <summary>
/// Lists and filters clips by their Pelberia sport event tags, leaving out play-type and play-call
/// hierarchy tags.
/// </summary>
public class PelberiaEventTagFilterViewModel : EventTagFilterViewModel
{
    public PelberiaEventTagFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider, ITagHierarchyRepository tagHierarchyRepository = null) : base(source, propertyName, filterOptionsProvider, tagHierarchyRepository)
    {
        // Fills the values at once, through the GetTagsFromClip override below.
        UpdateValues();
    }

    protected override IEnumerable<EventTag> GetTagsFromClip(CustomerClipRowBaseViewModel clip)
    {
        // Called first because the hierarchy id sets are read on the next line.
        EnsureHierarchyMetadata();
        // Example: a sport event tag in a play-call hierarchy is dropped, while one in any other
        // hierarchy is kept.
        return base.GetTagsFromClip(clip).GetSportEventTags()
            .Where(t => !PlayTypeHierarchyIds.Contains(t.TagHierarchyId) && !PlayCallHierarchyIds.Contains(t.TagHierarchyId));
    }
}

/// <summary>
/// Lists and filters clips by their play-type tags.
/// </summary>
public class PlayTypeFilterViewModel : EventTagFilterViewModel
{
    public PlayTypeFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider, ITagHierarchyRepository tagHierarchyRepository = null) : base(source, propertyName, filterOptionsProvider, tagHierarchyRepository)
    {
        UpdateValues();
    }

    protected override IEnumerable<EventTag> GetTagsFromClip(CustomerClipRowBaseViewModel clip)
    {
        EnsureHierarchyMetadata();
        // Keeps only the tags whose hierarchy id is one of the play-type hierarchies.
        return base.GetTagsFromClip(clip).InHierarchy(PlayTypeHierarchyIds);
    }
}

using System;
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
/// Lists only team tags, ordered by hierarchy position with the away/home team adjustment.
/// </summary>
public class TeamsOnlyFilterViewModel : EventTagFilterViewModel
{
    protected override bool IncludePlayerTags => false;
    protected override bool IncludeTeamTags => true;
    protected override bool IncludeNonPlayerAndTeamTags => false;

    public TeamsOnlyFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider, ITagHierarchyRepository tagHierarchyRepository = null) : base(source, propertyName, filterOptionsProvider, tagHierarchyRepository)
    {
    }
}

/// <summary>
/// Filters clips by the play types their tags name (the play-type hierarchies).
/// </summary>
public class PlayTypeFilterViewModel : EventTagFilterViewModel
{
    public PlayTypeFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider, ITagHierarchyRepository tagHierarchyRepository = null) : base(source, propertyName, filterOptionsProvider, tagHierarchyRepository)
    {
    }

    protected override object[] GetValuesForItem(object item)
    {
        EnsureHierarchyMetadata();
        var clip = item as CustomerClipRowBaseViewModel;
        return clip != null
            ? GetTagsFromClip(clip).GetPlayTypes(PlayTypeHierarchyIds ?? Array.Empty<string>())
            : Array.Empty<object>();
    }
}

/// <summary>
/// Lists and filters clips by their sport (Synergy) tags, leaving out play-type and play-call
/// hierarchy tags: the counterpart of <see cref="UserEventTagFilterViewModel"/>.
/// </summary>
public class SynergyEventTagFilterViewModel : EventTagFilterViewModel
{
    public SynergyEventTagFilterViewModel(IEnumerable source, string propertyName, IFilterOptionsProvider filterOptionsProvider, ITagHierarchyRepository tagHierarchyRepository = null) : base(source, propertyName, filterOptionsProvider, tagHierarchyRepository)
    {
        UpdateValues();
    }

    protected override IEnumerable<EventTag> GetTagsFromClip(CustomerClipRowBaseViewModel clip)
    {
        EnsureHierarchyMetadata();

        var sportTags = (clip?.GetSportEventTags() ?? Enumerable.Empty<SportEventTag>()).OfType<EventTag>().ToArray();
        IEnumerable<EventTag> tags = sportTags
            .Except(sportTags.InHierarchy(PlayTypeHierarchyIds ?? Array.Empty<string>()))
            .Except(sportTags.InHierarchy(PlayCallHierarchyIds ?? Array.Empty<string>()));

        if (TagsSelector != null)
        {
            tags = tags.Where(t => TagsSelector(t, clip));
        }

        return tags;
    }
}

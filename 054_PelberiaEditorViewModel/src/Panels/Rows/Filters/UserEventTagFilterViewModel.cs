/*
 * Offers the user (non-sport) event tags of clip rows as filter values, sorted by tag text and
 * numbered from 0. Each clip's tags start as its non-sport tags minus those in the play-type and
 * play-call hierarchies. They are then narrowed by TagsSelector and finally reduced to what the
 * Tags column shows.
 */
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Controls;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Model.Extensions;
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Tagging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Panels.Rows.Filters;

public class UserEventTagFilterViewModel : EventTagFilterViewModel
{
    public UserEventTagFilterViewModel(
        IEnumerable source,
        string propertyName,
        IFilterOptionsProvider filterOptionsProvider,
        ITagHierarchyRepository tagHierarchyRepository = null)
        : base(source, propertyName, filterOptionsProvider, tagHierarchyRepository)
    {
        // The options are built at construction, once the base constructor has set up the source
        // and the provider.
        UpdateValues();
    }

    protected override IEnumerable GetDistinctValues()
    {
        return GetDistinctRawValues()
            .OrderBy(x => x.Text, NaturalStringComparer.Instance)
            .Select((x, index) => new CollectionFilterValue(x.Text)
            {
                Order = index,
            });
    }

    protected IEnumerable<EventTag> GetUserEventTagsFromClip(CustomerClipRowBaseViewModel clip)
    {
        // Called before PlayTypeHierarchyIds and PlayCallHierarchyIds are read below.
        EnsureHierarchyMetadata();

        var userTags = clip.GetNonSportEventTags();

        if (PlayTypeHierarchyIds != null || PlayCallHierarchyIds != null)
        {
            // Materialized once because it is enumerated for both hierarchy lookups and again by
            // the Except chain.
            var filteredUserTags = userTags.ToArray();

            var tagsInPlayTypeHierarchy = PlayTypeHierarchyIds != null
                ? filteredUserTags.InHierarchy(PlayTypeHierarchyIds).ToArray()
                : Array.Empty<EventTag>();

            var tagsInPlayCallTypeHierarchy = PlayCallHierarchyIds != null
                ? filteredUserTags.InHierarchy(PlayCallHierarchyIds).ToArray()
                : Array.Empty<EventTag>();

            // Tags in either hierarchy are dropped; a null id set removes nothing.
            userTags = filteredUserTags
                .Except(tagsInPlayTypeHierarchy)
                .Except(tagsInPlayCallTypeHierarchy);
        }

        if (TagsSelector != null)
        {
            // The selector runs after the hierarchy removal, so it sees only the remaining tags.
            userTags = userTags.Where(t => TagsSelector(t, clip));
        }

        return userTags;
    }

    protected override IEnumerable<EventTag> GetTagsFromClip(CustomerClipRowBaseViewModel clip)
    {
        // The same tags the "Tags" column shows: categorized tags have their own category columns.
        return UserTagPlaylistTagsHelper.GetUserTagsColumnTags(GetUserEventTagsFromClip(clip), tagsInfoProvider: null,
            excludeCategorizedTags: true);
    }
}

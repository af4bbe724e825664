/*
 * Filters clip rows by a flagged-clips choice plus tag values, in a match-any (Or) or a match-all
 * (And) mode. GetDistinctValues builds the options: the flagged-clips entry first, then each
 * distinct tag text sorted by text. ItemConforms applies the flagged-clips state first and then
 * hands the clip to the tag check. In And mode that check scores non-sport and sport tags
 * separately as true, false or null (no verdict) and combines the two. Sport tags are further
 * split using TeamHierarchyIds and PlayerHierarchyIds, so both sets must be assigned before
 * And-mode filtering reaches a clip with sport tags.
 */
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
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

public class TeamSourceEditFilterViewModel : CustomerClipFilterViewModelBase
{
    /// <summary>
    /// Hierarchy ids whose tags count as player tags in the And-mode sport check; Contains is
    /// called on this set there, so a null set throws.
    /// </summary>
    public HashSet<string> PlayerHierarchyIds { get; set; }
    public HashSet<string> TeamHierarchyIds { get; set; }

    protected override bool IncludePlayerTags => true;
    protected override bool IncludeTeamTags => true;

    public TeamSourceEditFilterViewModel(
        IEnumerable source,
        string propertyName,
        IFilterOptionsProvider filterOptionsProvider)
        : base(source, propertyName, filterOptionsProvider)
    {
    }

    protected override IEnumerable GetDistinctValues()
    {
        // The flagged-clips entry is always the first option with Order 0, so tag values are
        // numbered from 1.
        yield return new FlaggedClipsValue { Order = 0 };

        var index = 1;
        foreach (var tag in GetDistinctRawValues().OrderBy(x => x.Text, NaturalStringComparer.Instance))
        {
            yield return new CollectionFilterValue(tag.Text)
            {
                Order = index++,
            };
        }
    }

    protected override IEnumerable<EventTag> GetTagsFromClip(CustomerClipRowBaseViewModel clip)
    {
        // A null clip or a null tag list yields no tags instead of throwing.
        var clipTags = clip?.Tags ?? Enumerable.Empty<EventTag>();

        if (TagsSelector != null)
        {
            clipTags = clipTags
                .Where(t => TagsSelector(t, clip))
                .ToList();

            // Play-type rewriting happens only when a TagsSelector is set; without one, the clip's
            // tags are returned unchanged.
            if (PlayTypeHierarchyIds != null)
            {
                var tagsInPlayTypeHierarchy = clipTags
                    .InHierarchy(PlayTypeHierarchyIds)
                    .ToArray();

                // Tags under the play-type hierarchy are swapped for the set
                // GetPlayTypeTagsSkipParents derives under FlattenPlayTypeHierarchy, and the other
                // tags keep their place ahead of them.
                var playTypeSubtagsWithSkippedParents = tagsInPlayTypeHierarchy
                    .GetPlayTypeTagsSkipParents(FlattenPlayTypeHierarchy);

                clipTags = clipTags
                    .Except(tagsInPlayTypeHierarchy)
                    .Concat(playTypeSubtagsWithSkippedParents);
            }
        }

        return clipTags;
    }

    protected override bool ItemConforms(
        object item, IList<CollectionFilterValue> filterValues, FilterOperatorOption option)
    {
        // The flagged-clips option is tri-state: None leaves flagging out of the decision,
        // Included requires a flagged clip and Excluded requires an unflagged one.
        var flaggedClipsSelectionState = GetFlaggedClipsSelectionState();
        if (flaggedClipsSelectionState != FilterSelectionState.None)
        {
            var clipIsFlagged = IsFlagged(item);
            var shouldBeFlagged = flaggedClipsSelectionState == FilterSelectionState.Included;

            // When tag values are selected as well, both the flag condition and the tag filters
            // must pass; when only the flagged option is selected, the flag alone decides.
            if (IsOtherThanFilterFlaggedClipsSelected)
            {
                if (clipIsFlagged != shouldBeFlagged)
                    return false;

                return GetIsClipIncludedByTagFilters(item as CustomerClipRowBaseViewModel, TeamHierarchyIds, PlayerHierarchyIds);
            }

            return clipIsFlagged == shouldBeFlagged;
        }

        return GetIsClipIncludedByTagFilters(item as CustomerClipRowBaseViewModel, TeamHierarchyIds, PlayerHierarchyIds);
    }

    private static bool IsFlagged(object item)
    {
        // Items that are not clip rows count as unflagged.
        return item is CustomerClipRowBaseViewModel clip && clip.IsFlagged;
    }

    public override bool CanSelectedFilterOperator => true;

    bool GetIsClipIncludedByTagFilters(CustomerClipRowBaseViewModel clip, HashSet<string> teamHierarchies, HashSet<string> playerHierarchies)
    {
        // With no value selected, the tag filters accept every item.
        if (!IsAnySelected)
            return true;

        switch (FilterOperatorOption)
        {
            // Or is the match-any mode: the clip needs one selected tag and no excluded tag,
            // compared by tag text.
            case FilterOperatorOption.Or:
                {
                    var includedTags = SelectableValues.Where(x => x.State == FilterSelectionState.Included).Select(x => x.Value?.ToString());
                    var excludedTags = SelectableValues.Where(x => x.State == FilterSelectionState.Excluded).Select(x => x.Value?.ToString());

                    return includedTags.AnyOrEmpty(t => clip.Tags.Any(ct => ct.Text == t))
                           && !excludedTags.Any(t => clip.Tags.Any(ct => ct.Text == t));
                }
            case FilterOperatorOption.And:
                {
                    // These lists are materialized because the helper methods search them again
                    // for each tag.
                    var includedTags = SelectableValues.Where(x => x.State == FilterSelectionState.Included).Select(x => x.Value?.ToString()).ToList();
                    var excludedTags = SelectableValues.Where(x => x.State == FilterSelectionState.Excluded).Select(x => x.Value?.ToString()).ToList();

                    var clipIncludedByNonSportTags = IsClipIncludedByNonSportTags(clip, includedTags, excludedTags);
                    var clipIncludedBySportTags = IsClipIncludedBySportTags(clip, teamHierarchies, playerHierarchies, includedTags, excludedTags);

                    // Each helper returns true, false or null (no verdict). A clip passes only if
                    // it has tags, at least one helper returns true and neither returns false. For
                    // example, sport true with non-sport null gives true, sport true with
                    // non-sport false gives false, and both null gives false.
                    if (clip.Tags.Any() && (clipIncludedBySportTags == true || clipIncludedByNonSportTags == true) && clipIncludedBySportTags != false && clipIncludedByNonSportTags != false)
                    {
                        return true;
                    }

                    return false;
                }
            default:
                throw new ArgumentOutOfRangeException($"Unhandled {FilterOperatorOption}");
        }
    }

    /// <summary>
    /// Returns null when the clip has no non-sport tags and false when any excluded text appears
    /// among them. It returns true when every included text appears, which also holds when nothing
    /// is included. Otherwise it returns null, so the sport check can still decide.
    /// </summary>
    private static bool? IsClipIncludedByNonSportTags(CustomerClipRowBaseViewModel clip, List<string> includedTags, List<string> excludedTags)
    {
        var clipNonSportTags = clip.GetNonSportEventTags().ToList();
        if (!clipNonSportTags.Any())
        {
            return null;
        }

        if (excludedTags.Any(t => clipNonSportTags.Any(ct => ct.Text == t)))
        {
            return false;
        }

        return !(includedTags.All(t => clipNonSportTags.Any(ct => ct.Text == t))) ? null : true;
    }

    /// <summary>
    /// Works like the non-sport check but splits sport tags into two groups. It returns true when
    /// all included texts are present within either group. Failing that, it tries to complete the
    /// match from the team and player texts carried on the remaining tags.
    /// </summary>
    private static bool? IsClipIncludedBySportTags(CustomerClipRowBaseViewModel clip, HashSet<string> teamHierarchies, HashSet<string> playerHierarchies, List<string> includedTags, List<string> excludedTags)
    {
        var clipSportTags = clip.Tags.GetSportEventTags().ToList();

        if (!clipSportTags.Any())
        {
            return null;
        }

        // First group: sport tags outside both the team and the player hierarchies.
        var clipSportTagsWithoutTeamAndPlayers = clipSportTags.Where(t => (!teamHierarchies.Contains(t.TagHierarchyId) && !playerHierarchies.Contains(t.TagHierarchyId))).ToList();
        // Second group: tags in the player hierarchy, plus tags in the team hierarchy whose
        // possession type is not Participant. By operator precedence, the Participant test applies
        // only to the team part.
        var clipSportTagsOnlyTeamAndPlayers = clipSportTags.Where(t => (!(t.PossessionType == PossessionType.Participant) && teamHierarchies.Contains(t.TagHierarchyId)) || playerHierarchies.Contains(t.TagHierarchyId)).ToList();

        if (excludedTags.Any(t => clipSportTagsOnlyTeamAndPlayers.Any(ct => ct?.Text == t)))
        {
            return false;
        }

        if (excludedTags.Any(t => clipSportTagsWithoutTeamAndPlayers.Any(ct => ct?.Text == t)))
        {
            return false;
        }

        // With no included texts, All is true for an empty list, so a clip that has sport tags and
        // no excluded text is accepted here.
        if (includedTags.All(t => clipSportTagsOnlyTeamAndPlayers.Any(ct => ct?.Text == t)))
        {
            return true;
        }

        if (includedTags.All(t => clipSportTagsWithoutTeamAndPlayers.Any(ct => ct?.Text == t)))
        {
            return true;
        }

        // Fallback: a single tag can satisfy several included texts at once through its own Text,
        // TeamTagText and PlayerTagText.
        var matchedFilters = GetMatchedFilters(clipSportTagsWithoutTeamAndPlayers, includedTags, excludedTags);

        if (includedTags.All(ft => matchedFilters.Contains(ft)))
        {
            return true;
        }

        return null;
    }

    /// <summary>
    /// Collects texts that are satisfied in pairs from each tag's Text, TeamTagText and
    /// PlayerTagText; a pair counts only if both texts are included and neither is excluded. For
    /// example, with included {"Pass", "Team A"}, a tag with Text "Pass" and TeamTagText "Team A"
    /// adds both texts, so the caller returns true. Duplicates may be added, and callers only test
    /// membership.
    /// </summary>
    private static List<string> GetMatchedFilters(List<SportEventTag> tags, List<string> includedTags, List<string> excludedTags)
    {
        var matchedFilters = new List<string>();

        foreach (var sportEventTag in tags)
        {
            if (includedTags.Contains(sportEventTag.Text)
                && !excludedTags.Contains(sportEventTag.Text)
                && includedTags.Contains(sportEventTag.TeamTagText)
                && !excludedTags.Contains(sportEventTag.TeamTagText))
            {
                matchedFilters.Add(sportEventTag.Text);
                matchedFilters.Add(sportEventTag.TeamTagText);

                // The player text joins the text-and-team pair only when it is also included and
                // not excluded; a lone text is never added.
                if (includedTags.Contains(sportEventTag.PlayerTagText) && !excludedTags.Contains(sportEventTag.PlayerTagText))
                {
                    matchedFilters.Add(sportEventTag.PlayerTagText);
                }
            }

            if (includedTags.Contains(sportEventTag.Text)
                && !excludedTags.Contains(sportEventTag.Text)
                && includedTags.Contains(sportEventTag.PlayerTagText)
                && !excludedTags.Contains(sportEventTag.PlayerTagText))
            {
                matchedFilters.Add(sportEventTag.Text);
                matchedFilters.Add(sportEventTag.PlayerTagText);
            }

            if (includedTags.Contains(sportEventTag.TeamTagText)
                && !excludedTags.Contains(sportEventTag.TeamTagText)
                && includedTags.Contains(sportEventTag.PlayerTagText)
                && !excludedTags.Contains(sportEventTag.PlayerTagText))
            {
                matchedFilters.Add(sportEventTag.TeamTagText);
                matchedFilters.Add(sportEventTag.PlayerTagText);
            }
        }
        return matchedFilters;
    }
}

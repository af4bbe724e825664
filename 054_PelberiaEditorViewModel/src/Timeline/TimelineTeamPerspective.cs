/*
 * Provides a perspective for one team, titled with the team name passed in. Init must run first.
 * It builds a set of player hierarchy Ids to hide and a separate set of team hierarchy Ids, both
 * seeded with the Pelberia filtered hierarchies and grown with referenced hierarchies that pass
 * the single-Pelberia-role test. GetIsTagIncludedInFilters then hides player tags, keeps sport
 * tags of this team, and keeps other tags only when their clip carries this team's tag. The team
 * name is also handed to the bridge assistant.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Timeline;

internal class TimelineTeamPerspective : TimelineSourceEditHierarchyFilteredPerspective
{
    private readonly string _teamName;
    /// <summary>
    /// Both sets stay null until Init assigns them.
    /// </summary>
    private HashSet<string> _teamHierarchyIds;
    private HashSet<string> _playerHierarchyIds;

    public override async Task Init()
    {
        // Builds two separate sets from the same Pelberia base: one of player hierarchies to hide
        // and one of team hierarchies used to match a clip to the team.
        await base.Init();
        var players = await _rootTags.Values.Where(h => h.IsPlayerRole()).ToArray();
        var teams = await _rootTags.Values.Where(h => h.IsTeamRole()).ToArray();
        var filteredHierarchies = await GetFilteredHierarchies(_filteredRoleNames);
        var filteredHierarchiesIds = new HashSet<string>(filteredHierarchies.Where(h => h.IsPelberia()).Select(h => h.Id));
        // The filtered player role may be null, hence the null filter after Append.
        foreach (var tag in players.Append(_filteredPlayerRole).Where(p => p is not null))
        {
            filteredHierarchiesIds.Add(tag.Id);
            await GetReferencedHierarchiesRecursive(tag)
                .ForEachAsync(async referenced =>
                {
                    var rareferenceHierarchies = (await GetRoleHierarchies(referenced.Role)).ToArray();
                    // Same rule as the Classic view: a reference counts only when its role maps to
                    // exactly one Pelberia hierarchy.
                    if (rareferenceHierarchies is [var hierarchy] && hierarchy.IsPelberia())
                    {
                        filteredHierarchiesIds.Add(referenced.Id);
                    }
                });
        }

        _playerHierarchyIds = filteredHierarchiesIds;
        // A fresh set is seeded rather than the first one reused, so player hierarchy Ids never
        // count as team hierarchies.
        filteredHierarchiesIds = new HashSet<string>(filteredHierarchies.Where(h => h.IsPelberia()).Select(h => h.Id));
        // This is the same walk as the player pass, run over the team roots plus the filtered team
        // role.
        foreach (var tag in teams.Append(_filteredTeamRole).Where(p => p is not null))
        {
            filteredHierarchiesIds.Add(tag.Id);
            await GetReferencedHierarchiesRecursive(tag)
                .ForEachAsync(async referenced =>
                {
                    var rareferenceHierarchies = (await GetRoleHierarchies(referenced.Role)).ToArray();
                    if (rareferenceHierarchies is [var hierarchy] && hierarchy.IsPelberia())
                    {
                        filteredHierarchiesIds.Add(referenced.Id);
                    }
                });
        }

        _teamHierarchyIds = filteredHierarchiesIds;
    }

    public TimelineTeamPerspective(ITagHierarchyRepository tagHierarchyRepository, string teamName)
        : base(teamName, tagHierarchyRepository)
    {
        _teamName = teamName;
    }

    public override bool GetIsTagIncludedInFilters(EventTag tag, CustomerClipRowBaseViewModel parentClip)
    {
        if (_playerHierarchyIds.Contains(tag.TagHierarchyId))
        {
            return false;
        }

        // Sport tags are matched by their own TeamTagText, using an exact, case-sensitive
        // comparison.
        if (tag is SportEventTag sportEventTag)
        {
            return sportEventTag.TeamTagText == _teamName;
        }

        // Other tags take their team from the clip. Example: for team Lions, a user tag on a clip
        // that also has a Lions tag from a team hierarchy is shown, while the same tag on a clip
        // tagged only Bears is hidden.
        return parentClip.GetNonSportEventTags()
            .Any(t => _teamHierarchyIds.Contains(t.TagHierarchyId) && t.Text == _teamName);
    }

    internal override HierarchyTimelineBridgeAssistantBase GetHierarchyAssistant(
        CreateIncidentViewModelDelegate createIncidentViewModelDelegate)
    {
        return new TeamHierarchyTimelineBridgeAssistant(_tagHierarchyRepository, createIncidentViewModelDelegate, _teamName);
    }
}

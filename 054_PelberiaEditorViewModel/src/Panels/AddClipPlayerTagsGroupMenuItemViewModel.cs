/*
 * Builds the player entries of a clip-tag context menu from tags already on the edited clips,
 * pairing each player tag with a team tag. The constructor collects the ids of the player and team
 * hierarchies. GetAllItems then walks every clip's sport and non-sport tags and keeps one item for
 * each distinct pair of player text and team text. On save, GetTagsToSave adds a new team tag next
 * to the base class's tags.
 */
using Pelberia.Editor.ViewModel.Extensions;
using LanvaLix.Tagging;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Panels;

public class AddClipPlayerTagsGroupMenuItemViewModel : AddClipTagsGroupMenuItemViewModel
{
    private readonly CustomerClipRowBaseViewModel[] _editClips;
    private HashSet<string> _playerHierarchyIds;
    private HashSet<string> _teamHierarchyIds;

    /// <summary>
    /// The player and team hierarchies are taken from all hierarchies of the menu.
    /// </summary>
    public AddClipPlayerTagsGroupMenuItemViewModel(
        EventTag[] existingTags,
        TagHierarchy hierarchy,
        IEnumerable<TagHierarchy> allHierarchies,
        List<TagDefinition> allTagDefinitions,
        ClipHierarchyContextMenuViewModel parentMenuItem,
        CustomerClipRowBaseViewModel[] parentClips)
        : base(existingTags, hierarchy, allHierarchies, allTagDefinitions, parentMenuItem, parentClips)
    {
        _editClips = parentClips;
        _playerHierarchyIds = allHierarchies.GetPlayerHierarchies().Select(h => h.Id).ToHashSet();
        _teamHierarchyIds = allHierarchies.GetTeamHierarchies().Select(h => h.Id).ToHashSet();
    }

    protected override List<AddClipTagContextMenuItemViewModel> GetAllItems()
    {
        var items = new List<AddPlayerClipTagContextMenuItemViewModel>();

        foreach (var clip in _editClips)
        {
            var sportTags = clip.GetSportEventTags();
            var nonSportTags = clip.GetNonSportEventTags();

            // For sport tags, the team is the first team-hierarchy tag on the same clip whose text
            // equals the player tag's TeamTagText, or null when none matches.
            foreach (var playerSportTag in sportTags.Where(t => _playerHierarchyIds.Contains(t.TagHierarchyId)))
            {
                var teamTag = sportTags.FirstOrDefault(t => _teamHierarchyIds.Contains(t.TagHierarchyId) && t.Text == playerSportTag.TeamTagText);
                // Two items are duplicates when both the player text and the team text match, and
                // two null team texts count as equal. A player seen on two clips with the same
                // team therefore gives one item.
                if (items.Any(i => i.SourceTag.Text == playerSportTag.Text && i.TeamTag?.Text == teamTag?.Text) == false)
                {
                    items.Add(new AddPlayerClipTagContextMenuItemViewModel(_hierarchy, playerSportTag, teamTag));
                }
            }

            // Non-sport player tags carry no team link, so each one is paired with every team tag
            // on the clip: a clip with player tags A and B and teams X and Y yields A-X, A-Y, B-X
            // and B-Y.
            var teamTagsOnClip = nonSportTags.Where(t => _teamHierarchyIds.Contains(t.TagHierarchyId)).ToArray();
            foreach (var playerTag in nonSportTags.Where(t => _playerHierarchyIds.Contains(t.TagHierarchyId)))
            {
                // A clip with no team tag gives each player a single item with no team.
                if (teamTagsOnClip.Length == 0)
                {
                    if (items.Any(i => i.SourceTag.Text == playerTag.Text && i.TeamTag == null) == false)
                    {
                        items.Add(new AddPlayerClipTagContextMenuItemViewModel(_hierarchy, playerTag, null));
                    }
                    continue;
                }

                foreach (var teamTag in teamTagsOnClip)
                {
                    if (items.Any(i => i.SourceTag.Text == playerTag.Text && i.TeamTag?.Text == teamTag.Text) == false)
                    {
                        items.Add(new AddPlayerClipTagContextMenuItemViewModel(_hierarchy, playerTag, teamTag));
                    }
                }
            }
        }

        return items.OfType<AddClipTagContextMenuItemViewModel>().ToList();
    }

    protected override List<EventTag> GetTagsToSave(AddClipTagContextMenuItemViewModel checkedItem, CustomerClipRowBaseViewModel clip)
    {
        var list = base.GetTagsToSave(checkedItem, clip);

        // The cast throws InvalidCastException unless the item is an
        // AddPlayerClipTagContextMenuItemViewModel, which is the type GetAllItems and
        // AddTagMenuItemForEditableTagsAddCheck create.
        var teamTag = ((AddPlayerClipTagContextMenuItemViewModel)checkedItem).TeamTag?.Text;
        if (teamTag != null)
        {
            // The new team tag goes into whichever team hierarchy id the set yields first, and it
            // gets a fresh Guid string.
            list.Add(_parentMenuItem.CreateNewTag(clip, teamTag, _teamHierarchyIds.First(), Guid.NewGuid().ToString(), true));
        }

        return list;
    }

    protected override void AddTagMenuItemForEditableTagsAddCheck(EventTag eventTag, global::Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy.TagDefinition tagDefinition = null)
    {
        var team = new AddPlayerClipTagContextMenuItemViewModel(_hierarchy, eventTag, null);
        TagMenuItems.Add(team);
        SubscribeToMenuItemEvents(team);
        // The item is checked only after subscribing, so any handler that
        // SubscribeToMenuItemEvents attaches receives the IsCheckedChangedByUser event that the
        // setter raises.
        team.IsChecked = true;
    }
}

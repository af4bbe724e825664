/*
 * Level-1 "Defense Category" group row for a player with no team, covering just the one given
 * defense hierarchy id.
 */
using System.Collections.Generic;

using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;

namespace Pelberia.Editor.ViewModel.Panels.Timeline
{
    internal class PlayerDefenseNoTeamRowViewModel : HierarchyGroupRowViewModel
    {
        public PlayerDefenseNoTeamRowViewModel(string playerName,
            string defenseHierarchyId,
            TimelineTeamType teamType) : base("Defense Category", null, playerName,
            new HashSet<string> { defenseHierarchyId }, level: 1, teamType)
        {
        }
    }
}

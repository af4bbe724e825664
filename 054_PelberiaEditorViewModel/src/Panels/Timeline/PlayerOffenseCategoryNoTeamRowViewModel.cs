/*
 * Level-1 "Offense Category" group row for a player with no team tag, covering the given set of
 * offense category hierarchies.
 */
using System.Collections.Generic;

using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;

namespace Pelberia.Editor.ViewModel.Panels.Timeline
{
    internal class PlayerOffenseCategoryNoTeamRowViewModel : HierarchyGroupRowViewModel
    {
        public PlayerOffenseCategoryNoTeamRowViewModel(string playerName,
            HashSet<string> offenseCategoryHierarchies,
            TimelineTeamType teamType) : base("Offense Category", null, playerName, offenseCategoryHierarchies,
            level: 1, teamType)
        {
        }
    }
}

/*
 * Level-1 "Play Types" group row for a player with no team tag, covering the given play type
 * hierarchies.
 */
using System.Collections.Generic;

using Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline.Perspectives;

namespace Pelberia.Editor.ViewModel.Panels.Timeline
{
    internal class PlayerPlayTypesNoTeamRowViewModel : HierarchyGroupRowViewModel
    {
        public PlayerPlayTypesNoTeamRowViewModel(string playerName,
            HashSet<string> playTypesHierarchies,
            TimelineTeamType teamType) : base("Play Types", null, playerName, playTypesHierarchies, level: 1, teamType)
        {
        }
    }
}

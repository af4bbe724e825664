/*
 * A node that gathers tags for one team. The team is identified by its header text and a set of
 * tag hierarchy ids.
 */
using System;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public class MatrixEditTeamPerspectiveNode : MatrixEditTagOrderedPerspectiveNode
    {

        public MatrixEditTeamPerspectiveNode(string header, string[] teamHierarchyIds, string index)
            : base(header, index, true)
        {
            TeamHierarchyIds = teamHierarchyIds;
        }

        public override bool MatchSingleSportTagPerClip => true;

        public string[] TeamHierarchyIds { get; }

        public override bool IsTagIncludedInThisNode(EventTag tag)
        {
            if (tag is SportEventTag sportTag)
            {
                // A sport tag matches in either of two cases. In the first, its hierarchy id is
                // among TeamHierarchyIds and its text equals the header. In the second, its team
                // tag text equals the header. Both text checks ignore case.
                return (Array.Exists(TeamHierarchyIds, id => id == sportTag.TagHierarchyId) &&
                           string.Compare(sportTag.Text, Header, StringComparison.OrdinalIgnoreCase) == 0) ||
                       string.Compare(sportTag.TeamTagText, Header, StringComparison.OrdinalIgnoreCase) == 0;
            }

            // Other tags can match only through the hierarchy id and header text test.
            return Array.Exists(TeamHierarchyIds, id => id == tag.TagHierarchyId) &&
                   string.Compare(tag.Text, Header, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}

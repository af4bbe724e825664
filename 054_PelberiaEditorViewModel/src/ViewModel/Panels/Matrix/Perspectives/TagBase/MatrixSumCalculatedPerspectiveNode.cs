/*
 * A computed, non-editable node whose value is a weighted count of non-user tags. Each sum part
 * links a source tag definition id to a multiplier. A tag counts as the multiplier of the part
 * whose id equals the tag's NodeId.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Controls.Tagging.ViewModels.Hierarchy;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public class MatrixSumCalculatedPerspectiveNode
        : MatrixEditTagOrderedPerspectiveNode
        , IMatrixTagPerspectiveNodeWithCustomCounting
    {
        private readonly SumNodeDefinitionPart[] _sumParts;

        private readonly HashSet<string> _allNodeIdsIncluded;

        public MatrixSumCalculatedPerspectiveNode(SumNodeDefinitionPart[] sumParts, string header, string textIndex,
            string tooltip)
            : base(header, textIndex, false, tooltip)
        {
            _sumParts = sumParts;
            // This set only answers which tags the node includes. The weights come from the parts
            // array.
            _allNodeIdsIncluded = new HashSet<string>(_sumParts.Select(p => p.SourceTagDefinitionId));
        }

        public bool DisplayClipsCountTooltip => true;

        public decimal? GetVisualCount(IEnumerable<EventTag> tags)
        {
            // Tags with no matching part add 0. When several parts share an id, Array.Find takes
            // the first. For example, tags matching parts with multipliers 2 and 3 give 5, and no
            // matching tags give 0 rather than null.
            return tags.Where(t => !t.IsUserTag).ToList().Sum(tag =>
            {
                var part = System.Array.Find(_sumParts, p => p.SourceTagDefinitionId == tag.NodeId);
                return part?.Multiplier ?? 0;
            });
        }

        public override bool IsTagIncludedInThisNode(EventTag tag)
        {
            if (tag.IsUserTag)
            {
                return false;
            }

            return _allNodeIdsIncluded.Contains(tag.NodeId);
        }
    }
}

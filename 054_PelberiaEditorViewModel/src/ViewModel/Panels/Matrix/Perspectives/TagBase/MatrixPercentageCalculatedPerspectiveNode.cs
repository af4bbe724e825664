/*
 * A computed, non-editable node that shows a percentage. The value is the count of non-user tags
 * whose NodeId is among the part ids, relative to those whose NodeId is among the sum ids. It is
 * shown in a medium-width column, is disabled, and is left out of total rows.
 */
using static Pelberia.Client.Controls.Timeline.Style;
using System.Collections.Generic;
using System.Linq;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public class MatrixPercentageCalculatedPerspectiveNode
        : MatrixEditTagOrderedPerspectiveNode,
            IMatrixTagPerspectiveNodeWithCustomCounting
    {
        protected HashSet<string> PartNodeIds { get; }
        protected HashSet<string> SumNodeIds { get; }

        protected HashSet<string> AllNodeIdsIncluded { get; }

        public MatrixPercentageCalculatedPerspectiveNode(string[] partNodeIds, string[] sumNodeIds,
            string percentageHeader, string textIndex, string tooltip)
            : base(percentageHeader, textIndex, false, tooltip)
        {
            PartNodeIds = new HashSet<string>(partNodeIds);
            SumNodeIds = new HashSet<string>(sumNodeIds);
            // The union of both id sets decides which tags this node includes.
            AllNodeIdsIncluded = new HashSet<string>(PartNodeIds.Concat(SumNodeIds));
            ColumnWidth = Sizing.Matrix.ColumnMediumWidth;
            IsEnabled = false;
        }

        public bool DisplayClipsCountTooltip => false;

        public decimal? GetVisualCount(IEnumerable<EventTag> tags)
        {
            var tagsNotUser = tags.Where(t => !t.IsUserTag).ToList();

            // A tag whose NodeId is in both sets is counted in both numbers.
            int partClipsCount = tagsNotUser.Count(t => PartNodeIds.Contains(t.NodeId));
            int sumClipsCount = tagsNotUser.Count(t => SumNodeIds.Contains(t.NodeId));

            // Without any sum tags there is no percentage, so the cell shows empty rather than
            // dividing by zero.
            if (sumClipsCount == 0)
            {
                return null;
            }

            // The cast to decimal keeps the fraction. For example, 3 part tags and 4 sum tags give
            // 3 / 4 * 100 = 75.
            return partClipsCount / (decimal)sumClipsCount * 100;
        }

        public override bool IsTagIncludedInThisNode(EventTag tag)
        {
            if (tag.IsUserTag)
            {
                return false;
            }

            if (AllNodeIdsIncluded.Contains(tag.NodeId))
            {
                return true;
            }

            return false;
        }

        public override string FormatAsString(decimal? value)
        {
            // Values of 100 or more are shown with no decimals, for example "100". Other values
            // get one decimal, for example 75 shown as "75.0". Null gives an empty string.
            return value switch
            {
                >= 100 => $"{value:0}",
                not null => $"{value:0.0}",
                _ => string.Empty
            };
        }

        public override bool IsIgnoredInTotalRow => true;
    }
}

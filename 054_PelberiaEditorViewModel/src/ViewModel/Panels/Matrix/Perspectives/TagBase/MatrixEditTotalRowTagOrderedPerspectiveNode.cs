/*
 * The ordered total row, titled "Total Clips", styled dark and bold, with the column header
 * "Total".
 */
using Pelberia.Client.Controls.Timeline.Primitives;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public class MatrixEditTotalRowTagOrderedPerspectiveNode
        : MatrixEditTagOrderedPerspectiveNode
    {
        public MatrixEditTotalRowTagOrderedPerspectiveNode(string textIndex, bool isEditableHierarchy,
            string columnTooltip = null)
            : base("Total Clips", textIndex, isEditableHierarchy, columnTooltip)
        {
            RowStyle = new MatrixRowStyleData(RowFillVariant.Dark, true);
            ColumnHeader = "Total";
        }

        public override bool IsTagIncludedInThisNode(EventTag tag)
        {
            // Every tag counts toward this row. Ordering always places it after the sorted rows of
            // its level.
            return true;
        }

        public override bool IsTotalRow => true;
    }
}

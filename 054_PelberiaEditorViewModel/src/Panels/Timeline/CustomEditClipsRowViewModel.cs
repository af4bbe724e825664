/*
 * Top-level "All Clips" aggregation row at level 0 with a bold title and outer fill; its identity
 * prefix is "CE".
 */
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.Primitives;

namespace Pelberia.Editor.ViewModel.Panels.Timeline
{
    internal sealed class CustomEditClipsRowViewModel : RowViewModel, IAggregationRow, IWholeClipSelectionRow
    {
        protected override string IdentityUniquePrefix => "CE";

        public override RowFillVariant FillVariant => RowFillVariant.OUTER;
        public override bool IsTitleBold => true;

        public CustomEditClipsRowViewModel()
        {
            Title = "All Clips";
            Level = 0;
        }
    }
}

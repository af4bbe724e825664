/*
 * An immutable pair of row fill variant and bold-title flag, which nodes assign as their row
 * style.
 */
using Pelberia.Client.Controls.Timeline.Primitives;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public class MatrixRowStyleData
    {
        public bool IsBoldTitle { get; }
        
        public RowFillVariant RowFillVariant { get; }

        public MatrixRowStyleData(RowFillVariant rowFillVariant, bool isBoldTitle)
        {
            RowFillVariant = rowFillVariant;
            IsBoldTitle = isBoldTitle;
        }
    }
}

/*
 * An unordered node headed "Total" that counts every tag.
 */
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{


    public class MatrixEditTotalTagPerspectiveNode : MatrixEditTagPerspectiveNode
    {
        public MatrixEditTotalTagPerspectiveNode() : base("Total")
        {
        }

        public override bool IsTagIncludedInThisNode(EventTag tag)
        {
            return true;
        }
    }
}

/*
 * A perspective that has a single Total node. It never adds or deletes nodes on tag changes, and
 * never reorders rows or columns.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Matrix;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public class MatrixEditTotalTagPerspective : MatrixEditTagPerspective
    {
        public MatrixEditTotalTagPerspective(string title, bool isRowSelectedByDefault, bool isColumnSelectedByDefault)
            : base(title, isRowSelectedByDefault, isColumnSelectedByDefault, -20)
        {
        }

        public override IEnumerable<MatrixEditTagPerspectiveNode> GetPerspectiveNodes(IEnumerable<EditorClip> clips,
            bool includeTotal)
        {
            // A new Total node is created on each call. The clips and includeTotal are not used.
            return Enumerable.Repeat(new MatrixEditTotalTagPerspectiveNode(), 1);
        }

        public override MatrixEditTagPerspectiveNode TryGetNodeToDeleteOnTagDeleted(EventTag deletedTag,
            List<EditorClip> allRemainingClips, IEnumerable<MatrixEditTagPerspectiveNode> existingNodes)
        {
            // Null means no node is removed when a tag is deleted.
            return null;
        }

        public override MatrixEditTagPerspectiveNode TryGetNodeToAddOnTagAdded(EventTag addedTag,
            List<EditorClip> allClips, IEnumerable<MatrixEditTagPerspectiveNode> existingNodes)
        {
            // Null means no node is added when a tag is added.
            return null;
        }

        private protected override IEnumerable<MatrixSortingDescriptor<MNodeRowViewModel>> GetOrderRowsDescriptors(
            List<MNodeRowViewModel> rows, List<MNodeColumnViewModel> columns)
        {
            // No descriptors means OrderTuplesByDescriptors yields nothing, so the rows keep their
            // current order.
            yield break;
        }

        private protected override IEnumerable<MatrixSortingDescriptor<MNodeColumnViewModel>>
            GetOrderColumnsDescriptors(List<MNodeColumnViewModel> columns, List<MNodeRowViewModel> rows)
        {
            // Likewise, the columns and the row cells stay where they are.
            yield break;
        }
    }
}

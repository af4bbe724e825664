/*
 * Base for perspectives that turn clips into matrix nodes and reorder the matrix's rows and
 * columns. A subclass supplies the nodes, the reaction to tags being added or deleted, and the
 * sort descriptors. OrderRows and OrderColumns wrap each row or column whose Data is an ordered
 * node in a tuple. They sort those tuples with the descriptors, then move the matching entries in
 * place so the list follows the sorted order. Column moves also shift every row's Incidents so
 * cells stay under their column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Matrix;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public abstract class MatrixEditTagPerspective
        : MatrixEditBasePerspective
    {
        protected MatrixEditTagPerspective(string text, bool isRowSelectedByDefault, bool isColumnSelectedByDefault, int index)
            : base(text, isRowSelectedByDefault, isColumnSelectedByDefault, index)
        {
        }

        /// <summary>
        /// Rows use the same nodes as the general perspective unless a subclass overrides this.
        /// </summary>
        public virtual IEnumerable<MatrixEditTagPerspectiveNode> GetRowPerspectiveNodes(IEnumerable<EditorClip> clips,
            bool includeTotal)
        {
            return GetPerspectiveNodes(clips, includeTotal);
        }

        public abstract IEnumerable<MatrixEditTagPerspectiveNode> GetPerspectiveNodes(IEnumerable<EditorClip> clips,
            bool includeTotal);

        public abstract MatrixEditTagPerspectiveNode TryGetNodeToDeleteOnTagDeleted(EventTag deletedTag,
            List<EditorClip> allRemainingClips, IEnumerable<MatrixEditTagPerspectiveNode> existingNodes);

        public abstract MatrixEditTagPerspectiveNode TryGetNodeToAddOnTagAdded(EventTag addedTag,
            List<EditorClip> allClips, IEnumerable<MatrixEditTagPerspectiveNode> existingNodes);

        internal void OrderRows(List<MNodeRowViewModel> rows, List<MNodeColumnViewModel> columns)
        {
            // Only rows whose Data is an ordered node take part. The loop fills positions 0 to
            // count-1 with them, so other rows end up after those positions.
            var tuplesToOrder = PrepareRowTuplesToOrder(rows, columns).ToList();

            // With nothing to order, the list is left untouched.
            if (!tuplesToOrder.Any())
            {
                return;
            }

            var descriptors = GetOrderRowsDescriptors(rows, columns);
            var orderedTuples = OrderTuplesByDescriptors(tuplesToOrder, descriptors).ToList();

            for (int i = 0; i < orderedTuples.Count; i++)
            {
                var orderedTuple = orderedTuples[i];
                // Rows are matched by reference, so each tuple moves exactly the row it was built
                // from.
                var row = rows.First(r => ReferenceEquals(orderedTuple.RowOrColumn, r));

                var assignedIndex = rows.IndexOf(row);

                // Each step fixes only position i. Later steps never disturb earlier positions,
                // because every moved row comes from index i or beyond.
                if (i != assignedIndex)
                {
                    rows.Remove(row);
                    rows.Insert(i, row);
                }
            }
        }

        internal void OrderColumns(List<MNodeColumnViewModel> columns, List<MNodeRowViewModel> rows)
        {
            // Ordering works like OrderRows, with one difference: each move of a column also moves
            // that column's cell in every row.
            var tuplesToOrder = PrepareColumnTuplesToOrder(columns, rows).ToList();

            if (!tuplesToOrder.Any())
            {
                return;
            }

            var descriptors = GetOrderColumnsDescriptors(columns, rows);
            var orderedTuples = OrderTuplesByDescriptors(tuplesToOrder, descriptors).ToList();

            for (int i = 0; i < orderedTuples.Count; i++)
            {
                var tuple = orderedTuples[i];
                // The column is found by its Data node, which is the node the tuple was built
                // from.
                var column = columns.First(c => c.Data == tuple.Node);
                var assignedIndex = columns.IndexOf(column);

                if (i != assignedIndex)
                {
                    columns.Remove(column);
                    columns.Insert(i, column);

                    // The old index is read before the move and reused here, so cells move in step
                    // with their column. For example, with columns [A,B,C] sorted to [C,A,B], at
                    // i=0 C moves from 2 to 0, and each row's Incidents entry at 2 also moves to
                    // 0.
                    foreach (var row in rows)
                    {
                        var incidentToMove = row.Incidents[assignedIndex];
                        row.Incidents.Remove(incidentToMove);
                        row.Incidents.Insert(i, incidentToMove);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the tuples in sorted order. Each tuple is followed directly by its sorted
        /// children (depth first), and total row tuples come last within each level.
        /// </summary>
        private static IEnumerable<MatrixRowOrColumnNodeTuple<TRowOrColumn>> OrderTuplesByDescriptors<TRowOrColumn>(
            IEnumerable<MatrixRowOrColumnNodeTuple<TRowOrColumn>> tuplesToOrder,
            IEnumerable<MatrixSortingDescriptor<TRowOrColumn>> descriptors)
        {
            var descriptorsList = descriptors.ToList();
            var firstDescriptor = descriptorsList.FirstOrDefault();

            // With no descriptors at all, nothing is yielded. The callers then move nothing, so
            // the order stays as it was.
            if (firstDescriptor == null)
            {
                yield break;
            }

            // Total row tuples are kept out of sorting and yielded after all the others, in their
            // incoming order.
            var (totalRows, withoutTotalRows) = tuplesToOrder.Partition(x => x.Node is MatrixEditTotalRowTagOrderedPerspectiveNode);

            // A null Comparer in a descriptor makes LINQ use the default comparer for the selected
            // values.
            var orderedTuples = firstDescriptor.IsAscending
                ? withoutTotalRows.OrderBy(firstDescriptor.ValueSelector, firstDescriptor.Comparer)
                : withoutTotalRows.OrderByDescending(firstDescriptor.ValueSelector, firstDescriptor.Comparer);

            // Each later descriptor only breaks ties left by the ones before it.
            foreach (var descriptor in descriptorsList.Skip(1))
            {
                orderedTuples = descriptor.IsAscending
                    ? orderedTuples.ThenBy(descriptor.ValueSelector, descriptor.Comparer)
                    : orderedTuples.ThenByDescending(descriptor.ValueSelector, descriptor.Comparer);
            }

            foreach (var tuple in orderedTuples)
            {
                yield return tuple;

                // Children are sorted with the same descriptors, recursively, and placed directly
                // after their parent.
                foreach (var child in OrderTuplesByDescriptors(tuple.Children, descriptorsList))
                {
                    yield return child;
                }
            }

            foreach (var totalRow in totalRows)
            {
                yield return totalRow;
            }
        }

        private protected abstract IEnumerable<MatrixSortingDescriptor<MNodeRowViewModel>> GetOrderRowsDescriptors(
            List<MNodeRowViewModel> rows, List<MNodeColumnViewModel> columns);

        private protected abstract IEnumerable<MatrixSortingDescriptor<MNodeColumnViewModel>>

            GetOrderColumnsDescriptors(List<MNodeColumnViewModel> columns, List<MNodeRowViewModel> rows);

        private protected virtual IEnumerable<MatrixRowNodeTuple> PrepareRowTuplesToOrder(List<MNodeRowViewModel> rows,
            List<MNodeColumnViewModel> columns)
        {
            // Rows whose Data is not an ordered node are dropped here. The as-cast gives null, and
            // the filter removes those tuples.
            return rows.Select(r => new MatrixRowNodeTuple(r, r.Data as MatrixEditTagOrderedPerspectiveNode))
                .Where(t => t.Node != null).ToList();
        }

        private protected virtual IEnumerable<MatrixColumnNodeTuple> PrepareColumnTuplesToOrder(
            List<MNodeColumnViewModel> columns, List<MNodeRowViewModel> rows)
        {
            return columns.Select(c => new MatrixColumnNodeTuple(c, c.Data as MatrixEditTagOrderedPerspectiveNode))
                .Where(t => t.Node != null).ToList();
        }
    }
}

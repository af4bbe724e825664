/*
 * Provides lazy LINQ filters that drop total entries from sequences of matrix rows, columns and
 * tag-perspective nodes, so callers work only with the ordinary entries.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline
{
    public static class MatrixExtensions
    {
        internal static IEnumerable<MNodeRowViewModel> ExceptTotal(this IEnumerable<MNodeRowViewModel> rows)
        {
            return rows.Where(r => !r.Data.IsTotalRow);
        }

        internal static IEnumerable<MNodeColumnViewModel> ExceptTotal(this IEnumerable<MNodeColumnViewModel> cols)
        {
            // Columns are flagged through the same IsTotalRow property on their Data that rows
            // use.
            return cols.Where(r => !r.Data.IsTotalRow);
        }

        internal static IEnumerable<MatrixEditTagPerspectiveNode> ExceptTotal(this IEnumerable<MatrixEditTagPerspectiveNode> nodes)
        {
            return nodes.Where(r => !r.IsTotalRow);
        }
    }
}

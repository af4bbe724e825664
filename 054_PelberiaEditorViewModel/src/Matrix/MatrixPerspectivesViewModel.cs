/*
 * Holds the row and column perspective lists for a matrix and the current choice on each axis, and
 * forwards every accepted change to a bridge. The constructor loads both lists from the provider
 * in Index order and picks a default for each axis. Each setter rejects values that are not in its
 * list. The two abstract classes carry the title and default flags that perspectives use, and the
 * row and column header text that nodes use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives;

namespace Pelberia.Editor.ViewModel.Matrix
{
    public class MatrixPerspectivesViewModel : ReactiveObject
    {
        private readonly IMatrixBridgeWithPerspectives _bridge;
        private MatrixEditBasePerspective _selectedRowPerspective;
        private MatrixEditBasePerspective _selectedColumnPerspective;

        /// <summary>
        /// Used by Empty, this constructor leaves both lists empty and _bridge null, so its setters
        /// reach no bridge.
        /// </summary>
        private MatrixPerspectivesViewModel()
        {
            RowPerspectives = Enumerable.Empty<MatrixEditBasePerspective>();
            ColumnPerspectives = Enumerable.Empty<MatrixEditBasePerspective>();
        }

        public MatrixPerspectivesViewModel(IMatrixBridgeWithPerspectives bridge, IMatrixPerspectivesProvider provider) : this()
        {
            _bridge = bridge ?? throw new ArgumentException(nameof(bridge));

            RowPerspectives = provider.GetPerspective(DefaultMemberPerspective.None).OrderBy(k => k.Index).ToList();
            ColumnPerspectives = provider.GetPerspective(DefaultMemberPerspective.None).OrderBy(k => k.Index).ToList();

            // The row default is the first perspective flagged for rows, or else the first by
            // Index. It is null when the list is empty. This runs before the column default, so
            // the bridge hears about the row first.
            SelectedRowPerspective =
                RowPerspectives.FirstOrDefault(k => k.IsRowSelectedByDefault) ??
                RowPerspectives.FirstOrDefault()
            ;

            // The column default is the first flagged for columns, or else the first whose Title
            // differs from the row choice. For example, with titles A (Index 0) and B (Index 1)
            // and no flags, the row gets A and the column gets B.
            SelectedColumnPerspective =
                ColumnPerspectives.FirstOrDefault(k => k.IsColumnSelectedByDefault) ??
                ColumnPerspectives.FirstOrDefault(k => k.Title != SelectedRowPerspective.Title)
            ;
        }

        public IEnumerable<MatrixEditBasePerspective> RowPerspectives { get; }
        public IEnumerable<MatrixEditBasePerspective> ColumnPerspectives { get; }

        public MatrixEditBasePerspective SelectedRowPerspective
        {
            get => _selectedRowPerspective;
            set
            {
                // Null is allowed, which clears the selection. A perspective that is not in
                // RowPerspectives is ignored silently, with no notice and no bridge call.
                if (RowPerspectives != null && value != null && RowPerspectives.Contains(value) is false) return;
                var oldValue = _selectedRowPerspective;
                if (this.TrySetAndRaiseIfChanged(ref _selectedRowPerspective, value))
                {
                    // The second argument is true when no row perspective was selected before, as
                    // with the constructor's first pick.
                    _bridge?.SetSelectedRowPerspective(value, oldValue == null);
                }
            }
        }

        public MatrixEditBasePerspective SelectedColumnPerspective
        {
            get => _selectedColumnPerspective;
            set
            {
                if (ColumnPerspectives != null && value != null && ColumnPerspectives.Contains(value) is false) return;
                var oldValue = _selectedColumnPerspective;
                if (this.TrySetAndRaiseIfChanged(ref _selectedColumnPerspective, value))
                {
                    _bridge?.SetSelectedColumnPerspective(value, oldValue == null);
                }
            }
        }

        /// <summary>
        /// A shared instance with no perspectives and no bridge.
        /// </summary>
        public static MatrixPerspectivesViewModel Empty = new();
    }

    public abstract class MatrixBasePerspectiveNode
    {
        public string Header { get; }

        public string ColumnHeader { get; protected set; }

        public string RowHeader { get; protected set; }

        public ViewModel.Panels.Matrix.Perspectives.TagBase.MatrixRowStyleData RowStyle { get; set; }

        /// <summary>
        /// All three headers start equal to header until SetDisplayHeaders replaces the row or
        /// column text.
        /// </summary>
        protected MatrixBasePerspectiveNode(string header)
        {
            Header = header;
            ColumnHeader = header;
            RowHeader = header;
        }

        internal void SetDisplayHeaders(string rowHeader, string columnHeader)
        {
            // A null argument keeps the current header, so a caller can update just one axis.
            RowHeader = rowHeader ?? RowHeader;
            ColumnHeader = columnHeader ?? ColumnHeader;
        }
    }

    public abstract class MatrixEditBasePerspective : ReactiveObject
    {
        public string Title { get; }
        public bool IsRowSelectedByDefault { get; }
        public bool IsColumnSelectedByDefault { get; }
        public int Index { get; }

        protected MatrixEditBasePerspective(string text, bool isRowSelectedByDefault, bool isColumnSelectedByDefault, int index)
        {
            Title = text;
            IsRowSelectedByDefault = isRowSelectedByDefault;
            Index = index;
            IsColumnSelectedByDefault = isColumnSelectedByDefault;
        }
    }

}

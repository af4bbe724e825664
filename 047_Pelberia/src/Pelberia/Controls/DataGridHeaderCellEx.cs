/*
 * Header cell positioned by a DataGridHeader descriptor, for headers laid out over several grid
 * rows and columns. The constructor stores the descriptor and places the cell from its Row, Column
 * and spans. Content comes from the descriptor rather than from the column.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Utilities;
using Avalonia.Data;
using System.Linq.Expressions;
using Avalonia.Media;
using Avalonia.Reactive;
using Avalonia.VisualTree;
using Avalonia.Media.Transformation;
using ReactiveUI;
using Avalonia.Controls.Shapes;

namespace Pelberia.Controls
{
    public class DataGridHeaderCellEx : DataGridHeaderCell
    {
        public DataGridHeader Header { get; }
        public DataGridHeaderCellEx(DataGrid owner, DataGridColumn column, DataGridHeader header, AvaloniaProperty cellTemplateProperty, AvaloniaProperty contentProperty = null)
            : base(owner, column, cellTemplateProperty, contentProperty)
        {
            Header = header;
            UpdateGridColRow();
        }

        internal void UpdateGridColRow()
        {

            var col = Header.Column;
            // Columns before FrozenColumnCount keep their index; later ones shift left by it. With
            // two frozen columns, header column 1 stays 1 and header column 3 becomes 1.
            this[Grid.ColumnProperty] = col < Owner.FrozenColumnCount ? col : col - Owner.FrozenColumnCount;
            this[Grid.ColumnSpanProperty] = Header.ColumnSpan > 0 ? Header.ColumnSpan : 1;
            this[Grid.RowSpanProperty] = Header.RowSpan > 0 ? Header.RowSpan : 1;
            this[Grid.RowProperty] = Header.Row;
        }

        protected override void InitContent()
        {

            // With no Header, nothing is set and the cell keeps its default content and template.
            if (Header != null)
            {
                ContentTemplate = Header.GetValue(_cellTemplateProperty) as IDataTemplate;

                if (_contentProperty is AvaloniaProperty)
                {
                    // A one-time copy of the header's value, not a binding, so later changes to
                    // that header property do not update the cell.
                    Content = Header.GetValue(_contentProperty as AvaloniaProperty);


                }
                else if (_contentProperty is IBinding)
                {
                    _contentB = Bind(ContentProperty, _contentProperty as IBinding);
                }
                else
                {
                    _contentB = Bind(ContentProperty, new Binding());
                }
            }
        }
    }
}

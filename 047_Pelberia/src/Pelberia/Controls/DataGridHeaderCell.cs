/*
 * Header cell for one column: it takes its template and content from the DataGridColumn rather
 * than from a data row. It also lets Auto-width columns measure wider than the space offered.
 */
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Reactive;
using Avalonia.Media;
using System.Linq.Expressions;
using Avalonia.Data.Core;
using Avalonia.VisualTree;
using Avalonia.Controls;
using Avalonia.Utilities;
using Avalonia.Media.Transformation;
using ReactiveUI;
using Avalonia.Controls.Shapes;
using Avalonia.Interactivity;
using System.Reactive;
using Avalonia.Animation;

namespace Pelberia.Controls
{
    public class DataGridHeaderCell : DataGridCell
    {
        public DataGridHeaderCell(DataGrid owner, DataGridColumn column, AvaloniaProperty cellTemplateProperty, AvaloniaProperty contentProperty = null)
            : base(owner, column, cellTemplateProperty, contentProperty, null)
        {
        }

        protected override void InitContent()
        {
            // The template is read once; later changes to the column's template property are not
            // reflected here.
            ContentTemplate = Column.GetValue(_cellTemplateProperty) as IDataTemplate;

            if (_contentProperty is AvaloniaProperty ap)
            {
                this[~ContentControl.ContentProperty] = Column[~ap];

            }
            else if (_contentProperty is IBinding b)
            {
                _contentB = Bind(ContentProperty, b);
            }
            else
            {
                // An empty Binding binds Content to the cell's DataContext itself.
                _contentB = Bind(ContentProperty, new Binding());
            }

        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (Column?.Width.IsAuto == true)
            {
                // Clamping infinity yields MaxWidth. With the default MaxWidth the header measures
                // unconstrained; with MaxWidth 200 it gets 200. Height is always unconstrained.
                availableSize = new Size(
                    MathUtilities.Clamp(double.PositiveInfinity, Column.MinWidth, Column.MaxWidth),
                    double.PositiveInfinity);
            }

            return base.MeasureOverride(availableSize);
        }
    }
}

/*
 * Builds control templates in code for Avalonia controls. One template wraps a control's content
 * in a border. The other assembles a full DataGrid visual tree with headers, a rows area,
 * scrollbars and corner fillers. Each factory returns a FuncControlTemplate whose lambda runs
 * every time the template is applied, so every templated control gets its own fresh tree. Named
 * parts are registered in the template's name scope so the control can look them up by name.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Pelberia.VideoExpress.Core;

namespace Pelberia.VideoExpress.App
{
    public partial class AvaloniaApp : Avalonia.Application
    {
        /// <summary>
        /// Returns a generic template for any TemplatedControl: a Border that takes thickness and
        /// background from the control and shows the control's content.
        /// </summary>
        internal static IControlTemplate CreateBorderedContentTemplate()
        {
            return new FuncControlTemplate<TemplatedControl>((parent, scope) =>
            {
                var border = new Border();
                border.Bind(Border.BorderThicknessProperty, (IBinding)new TemplateBinding(TemplatedControl.BorderThicknessProperty));
                border.Bind(Border.BackgroundProperty, (IBinding)new TemplateBinding(TemplatedControl.BackgroundProperty));

                // The border brush comes from the "dataGridBorders" resource, not from the
                // control's own BorderBrush. The resource is looked up from the templated control,
                // so the nearest definition in its tree or the application wins.
                var borderBrush = parent.FindResource("dataGridBorders");
                // The resource may hold a binding or a plain brush, and each is applied its own
                // way. If it is neither, or is missing, no border brush is set here.
                if (borderBrush is IBinding brushBinding)
                {
                    border.Bind(Border.BorderBrushProperty, brushBinding);
                }
                else if (borderBrush is IBrush brush)
                {
                    border.BorderBrush = brush;
                }

                var presenter = new ContentPresenter();
                // Bound by path with a TemplatedParent relative source instead of a
                // TemplateBinding, because TemplatedControl declares no Content property. The path
                // is resolved against whatever the actual templated control exposes.
                presenter.Bind(ContentPresenter.ContentProperty, new Binding("Content")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
                });
                border.Child = presenter;

                return border;
            });
        }

        /// <summary>
        /// Builds the DataGrid template on a 4-row by 3-column grid. Row 0 holds the headers, row 1
        /// the rows and the vertical scrollbar, and row 2 the horizontal scroll area and corner
        /// fillers.
        /// </summary>
        internal static IControlTemplate CreateDataGridTemplate()
        {
            return new FuncControlTemplate<DataGrid>((parent, scope) =>
            {
                var border = new Border();
                border.Bind(Border.BorderThicknessProperty, (IBinding)new TemplateBinding(TemplatedControl.BorderThicknessProperty));
                border.Bind(Border.BorderBrushProperty, (IBinding)new TemplateBinding(TemplatedControl.BorderBrushProperty));

                // Auto rows and columns size to their content, and the star row and column take
                // the remaining space. That space goes to the column headers and the rows
                // presenter.
                var grid = new Grid
                {
                    RowDefinitions = new RowDefinitions("Auto,*,Auto,Auto"),
                    ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto")
                };
                grid.Bind(Panel.BackgroundProperty, (IBinding)new TemplateBinding(TemplatedControl.BackgroundProperty));
                border.Child = grid;

                // The top-left corner header has a fixed width of 22 in the Auto column 0, so that
                // column is 22 wide above the rows.
                var topLeftCornerHeader = new DataGridColumnHeader
                {
                    Name = "PART_TopLeftCornerHeader",
                    Width = 22d
                };
                scope.Register("PART_TopLeftCornerHeader", topLeftCornerHeader);
                grid.Children.Add(topLeftCornerHeader);

                var columnHeadersPresenter = new DataGridColumnHeadersPresenter
                {
                    Name = "PART_ColumnHeadersPresenter"
                };
                scope.Register("PART_ColumnHeadersPresenter", columnHeadersPresenter);
                Grid.SetColumn(columnHeadersPresenter, 1);
                grid.Children.Add(columnHeadersPresenter);

                var topRightCornerHeader = new DataGridColumnHeader
                {
                    Name = "PART_TopRightCornerHeader"
                };
                scope.Register("PART_TopRightCornerHeader", topRightCornerHeader);
                Grid.SetColumn(topRightCornerHeader, 2);
                grid.Children.Add(topRightCornerHeader);

                // Sits in row 0 across all three columns and is aligned to the bottom. At 1 unit
                // high, it draws a line under the header row rather than filling the row.
                var separator = new Rectangle
                {
                    Name = "PART_ColumnHeadersAndRowsSeparator",
                    VerticalAlignment = VerticalAlignment.Bottom,
                    StrokeThickness = 1d,
                    Height = 1d,
                    Fill = Brush.Parse("#FFC9CACA")
                };
                scope.Register("PART_ColumnHeadersAndRowsSeparator", separator);
                Grid.SetColumnSpan(separator, 3);
                grid.Children.Add(separator);

                var rowsPresenter = new DataGridRowsPresenter
                {
                    Name = "PART_RowsPresenter"
                };
                scope.Register("PART_RowsPresenter", rowsPresenter);
                // Spans columns 0 and 1 so the rows cover the corner-header column and the headers
                // column. Column 2 is left for the vertical scrollbar.
                Grid.SetColumnSpan(rowsPresenter, 2);
                Grid.SetRow(rowsPresenter, 1);
                grid.Children.Add(rowsPresenter);

                // Fills row 2 under the vertical scrollbar, where the two scrollbars would
                // otherwise leave a gap.
                var bottomRightCorner = new Rectangle
                {
                    Name = "BottomRightCorner",
                    Fill = Brush.Parse("#FFE9EEF4")
                };
                scope.Register("BottomRightCorner", bottomRightCorner);
                Grid.SetColumn(bottomRightCorner, 2);
                Grid.SetRow(bottomRightCorner, 2);
                grid.Children.Add(bottomRightCorner);

                var bottomLeftCorner = new Rectangle
                {
                    Name = "BottomLeftCorner",
                    Fill = Brush.Parse("#FFE9EEF4")
                };
                scope.Register("BottomLeftCorner", bottomLeftCorner);
                Grid.SetRow(bottomLeftCorner, 2);
                Grid.SetColumnSpan(bottomLeftCorner, 2);
                grid.Children.Add(bottomLeftCorner);

                // The negative right and bottom margins push the scrollbar 1 unit past its cell,
                // overlapping the outer border.
                var verticalScrollbar = new ScrollBar
                {
                    Name = "PART_VerticalScrollbar",
                    Orientation = Orientation.Vertical,
                    Width = 18d,
                    Margin = new Thickness(0d, 0d, -1d, -1d),
                    HorizontalAlignment = HorizontalAlignment.Right
                };
                scope.Register("PART_VerticalScrollbar", verticalScrollbar);
                Grid.SetColumn(verticalScrollbar, 2);
                Grid.SetRow(verticalScrollbar, 1);
                grid.Children.Add(verticalScrollbar);

                // The nested grid holds the horizontal scrollbar in row 2, column 1, on top of the
                // bottom-left filler. Its Auto column sizes to the frozen-column spacer, so any
                // width the spacer takes moves the scrollbar right by that amount.
                var horizontalScrollArea = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("Auto,*")
                };
                Grid.SetColumn(horizontalScrollArea, 1);
                Grid.SetRow(horizontalScrollArea, 2);
                grid.Children.Add(horizontalScrollArea);

                var frozenColumnSpacer = new Rectangle
                {
                    Name = "PART_FrozenColumnScrollBarSpacer"
                };
                scope.Register("PART_FrozenColumnScrollBarSpacer", frozenColumnSpacer);
                horizontalScrollArea.Children.Add(frozenColumnSpacer);

                // Placed in the star column of the nested grid, so it spans whatever width the
                // spacer leaves. Like the vertical scrollbar, its negative margins extend it 1
                // unit past its cell.
                var horizontalScrollbar = new ScrollBar
                {
                    Name = "PART_HorizontalScrollbar",
                    Orientation = Orientation.Horizontal,
                    Height = 18d,
                    Margin = new Thickness(-1d, 0d, -1d, -1d)
                };
                scope.Register("PART_HorizontalScrollbar", horizontalScrollbar);
                Grid.SetColumn(horizontalScrollbar, 1);
                horizontalScrollArea.Children.Add(horizontalScrollbar);

                // The outer Border is the root of the template, and the grid with all its parts
                // hangs beneath it.
                return border;
            });
        }
    }
}

/*
 * Describes a header cell placed on a grid of rows and columns, so one header can span several
 * columns or rows. It carries grid position and spans, width, header content and templates, a
 * binding, alignment and a border thickness. DataGridHeaderCellEx reads these to place and fill
 * its cell. ActualWidth is not stored but read from Width.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using ReactiveUI;

namespace Pelberia.Controls
{
    public class DataGridHeader: AvaloniaObject
    {
        public static readonly StyledProperty<GridLength> WidthProperty =
            AvaloniaProperty.Register<DataGridHeader, GridLength>(nameof(Width), new GridLength());

        /// <summary>
        /// Column index counted across all data columns, frozen ones included; DataGridHeaderCellEx
        /// subtracts FrozenColumnCount for columns past the frozen ones.
        /// </summary>
        public static readonly StyledProperty<int> ColumnProperty =
            AvaloniaProperty.Register<DataGridHeader, int>(nameof(Column));
        /// <summary>
        /// ColumnSpan and RowSpan default to 0; DataGridHeaderCellEx treats any value of 0 or less
        /// as a span of 1.
        /// </summary>
        public static readonly StyledProperty<int> ColumnSpanProperty =
            AvaloniaProperty.Register<DataGridHeader, int>(nameof(ColumnSpan));
        /// <summary>
        /// Row is used as given, with no adjustment.
        /// </summary>
        public static readonly StyledProperty<int> RowProperty =
            AvaloniaProperty.Register<DataGridHeader, int>(nameof(Row));
        public static readonly StyledProperty<int> RowSpanProperty =
            AvaloniaProperty.Register<DataGridHeader, int>(nameof(RowSpan));


        /// <summary>
        /// Any of these styled properties can be the template or content property a
        /// DataGridHeaderCellEx is built with; the cell reads that property from this header.
        /// </summary>
        public static readonly StyledProperty<Avalonia.Controls.Templates.IDataTemplate> CellTemplateProperty =
            AvaloniaProperty.Register<DataGridHeader, Avalonia.Controls.Templates.IDataTemplate>(nameof(CellTemplate));

        public static readonly StyledProperty<object> HeaderProperty =
            AvaloniaProperty.Register<DataGridHeader, object>(nameof(Header));

        public static readonly StyledProperty<Avalonia.Controls.Templates.IDataTemplate> HeaderTemplateProperty =
            AvaloniaProperty.Register<DataGridHeader, Avalonia.Controls.Templates.IDataTemplate>(nameof(HeaderTemplate));

        public static readonly StyledProperty<HorizontalAlignment> HorizontalAlignmentProperty =
                    AvaloniaProperty.Register<DataGridHeader, HorizontalAlignment>(nameof(HorizontalAlignment));

        public static readonly DirectProperty<DataGridHeader, double> ActualWidthProperty =
            AvaloniaProperty.RegisterDirect<DataGridHeader, double>(nameof(ActualWidth),
                c => c.ActualWidth);

        public static readonly DirectProperty<DataGridHeader, Thickness> CellBorderThicknessProperty =
            AvaloniaProperty.RegisterDirect<DataGridHeader, Thickness>(nameof(CellBorderThickness),
                c => c.CellBorderThickness, (c, v) => c.CellBorderThickness = v);


        public GridLength Width
        {
            get { return GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }


        public int Column
        {
            get { return GetValue(ColumnProperty); }
            set { SetValue(ColumnProperty, value); }
        }

        public int ColumnSpan
        {
            get { return GetValue(ColumnSpanProperty); }
            set { SetValue(ColumnSpanProperty, value); }
        }

        public int Row
        {
            get { return GetValue(RowProperty); }
            set { SetValue(RowProperty, value); }
        }

        public int RowSpan
        {
            get { return GetValue(RowSpanProperty); }
            set { SetValue(RowSpanProperty, value); }
        }

        public Avalonia.Controls.Templates.IDataTemplate CellTemplate
        {
            get { return GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public Avalonia.Controls.Templates.IDataTemplate HeaderTemplate
        {
            get { return GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        /// <summary>
        /// AssignBinding makes markup store the binding object here instead of binding this
        /// property.
        /// </summary>
        [AssignBinding]
        public BindingBase Binding { get; set; }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return GetValue(HorizontalAlignmentProperty); }
            set { SetValue(HorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// Returns the number inside Width whatever its unit, so a width of 2* reports 2, not a
        /// pixel size.
        /// </summary>
        public double ActualWidth => Width.Value;

        /// <summary>
        /// Stored in a field and raised through SetAndRaise, so bindings to
        /// CellBorderThicknessProperty see changes.
        /// </summary>
        public Thickness CellBorderThickness
        {
            get => _cellBorderThickness;
            set => SetAndRaise(CellBorderThicknessProperty, ref _cellBorderThickness, value);
        }
        private Thickness _cellBorderThickness = new Thickness(0, 0, 0, 0);
    }
}

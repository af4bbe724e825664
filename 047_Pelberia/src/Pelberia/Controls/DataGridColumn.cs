/*
 * Describes one column of a DataGrid: its width settings, header and cell templates, data binding,
 * command bindings, styles and per-column layout state. A width change goes through
 * OnWidthChanged. That method copies an absolute width into ActualWidth, marks the layout of this
 * column and of the owner's column collection as invalid, and reports the change to the owning
 * DataGrid. Initialize must run before the column has an owner, an Index or a defaulted
 * DisplayIndex. The header and cell styles pass through Process, which adds a BorderThickness
 * setter bound to CellBorderThickness unless the style already sets BorderThickness.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Reactive;
using Avalonia.Styling;
using ReactiveUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Pelberia.Controls
{
    public class DataGridColumn : AvaloniaObject
    {
        public const string CellKey = "Cell";
        public const string HeaderCellKey = "HeaderCell";

        private readonly Style _headerStyle = new Style(s => s.OfType<DataGridHeaderCell>());
        private readonly Style _cellStyle = new Style(s => s.OfType<DataGridCell>());
        /// <summary>
        /// Setters that every processed style must carry; the constructor adds one BorderThickness
        /// setter bound to CellBorderThickness.
        /// </summary>
        private readonly List<Setter> _wellKnownSetters = new List<Setter>();
        private bool _isResizable = true;
        private double _actualWidth;
        private Thickness _cellBorderThickness = new Thickness(0, 0, 0, 0);
        private Styles _cellsStyles;

        public static readonly StyledProperty<GridLength> WidthProperty =
                AvaloniaProperty.Register<DataGridColumn, GridLength>(nameof(Width), new GridLength());

        public static readonly StyledProperty<IDataTemplate> CellTemplateProperty =
            AvaloniaProperty.Register<DataGridColumn, IDataTemplate>(nameof(CellTemplate));

        public static readonly StyledProperty<object> HeaderProperty =
            AvaloniaProperty.Register<DataGridColumn, object>(nameof(Header));

        public static readonly StyledProperty<IDataTemplate> HeaderTemplateProperty =
            AvaloniaProperty.Register<DataGridColumn, IDataTemplate>(nameof(HeaderTemplate));

        public static readonly DirectProperty<DataGridColumn, double> ActualWidthProperty =
            AvaloniaProperty.RegisterDirect<DataGridColumn, double>(nameof(ActualWidth),
                c => c.ActualWidth);

        public static readonly DirectProperty<DataGridColumn, Thickness> CellBorderThicknessProperty =
            AvaloniaProperty.RegisterDirect<DataGridColumn, Thickness>(nameof(CellBorderThickness),
                c => c.CellBorderThickness, (c, v) => c.CellBorderThickness = v);

        public static readonly DirectProperty<DataGridColumn, bool> IsResizableProperty =
            AvaloniaProperty.RegisterDirect<DataGridColumn, bool>(nameof(IsResizable),
                c => c.IsResizable, (c, v) => c.IsResizable = v);

        static DataGridColumn()
        {
            // Runs OnWidthChanged on the column whose Width changed, so widths from setters,
            // styles or bindings all take the same path.
            PerspexPropertyExtensionsEx.AddClassHandlerForPropertyValue<DataGridColumn>(WidthProperty.Changed, c => c.OnWidthChanged());
        }

        public DataGridColumn()
        {
            // A binding rather than a fixed value keeps cell borders in step with later changes to
            // CellBorderThickness.
            _wellKnownSetters.Add(new Setter(Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty,
                this.GetObservable(CellBorderThicknessProperty).ToBinding()));
        }

        /// <summary>
        /// -1 means unset; Initialize then replaces it with the column's position in the owner's
        /// collection.
        /// </summary>
        public int DisplayIndex { get; set; } = -1;

        public GridLength Width
        {
            get { return GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double MinWidth { get; set; } = 0;

        public double MaxWidth { get; set; } = double.PositiveInfinity;

        public IDataTemplate CellTemplate
        {
            get { return GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public IDataTemplate HeaderTemplate
        {
            get { return GetValue(HeaderTemplateProperty); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        /// <summary>
        /// The returned Style is always the same owned instance; assigning copies the given style's
        /// setters into it after Process has added the well-known setters.
        /// </summary>
        public Style HeaderStyle { get => _headerStyle; set => _headerStyle.SetSetters(Process(value.Setters)); }

        public Style CellStyle { get => _cellStyle; set => _cellStyle.SetSetters(Process(value.Setters)); }

        internal Styles CellStyles => _cellsStyles ??= new() { Process(_headerStyle), Process(_cellStyle) };

        private Style Process(Style style)
        {
            Process(style.Setters);

            return style;
        }

        /// <summary>
        /// Each well-known setter is first removed by reference, so processing twice does not add
        /// it twice. It is then re-added only when no other Setter targets the same property.
        /// Example: a style that sets BorderThickness to 2 keeps that setter and gets no binding.
        /// The list is changed in place and returned.
        /// </summary>
        private IList<SetterBase> Process(IList<SetterBase> setters)
        {
            foreach (var setter in _wellKnownSetters)
            {
                _ = setters.Remove(setter);

                if (!setters.OfType<Setter>().Any(s => setter.Property.Equals(s.Property)))
                    setters.Add(setter);
            }

            return setters;
        }

        /// <summary>
        /// AssignBinding makes markup store the binding object here instead of binding this
        /// property.
        /// </summary>
        [AssignBinding]
        public BindingBase Binding { get; set; }

        public double ActualWidth
        {
            get => _actualWidth;
            internal set => SetAndRaise(ActualWidthProperty, ref _actualWidth, value);
        }

        public Thickness CellBorderThickness
        {
            get => _cellBorderThickness;
            set => SetAndRaise(CellBorderThicknessProperty, ref _cellBorderThickness, value);
        }

        public bool IsResizable
        {
            get => _isResizable;
            set => SetAndRaise(IsResizableProperty, ref _isResizable, value);
        }

        public string CellClass { get; set; }

        [AssignBinding]
        public object CellCommandBinding { get; set; }

        [AssignBinding]
        public object CellCommandParameterBinding { get; set; }

        /// <summary>
        /// Only the key "Cell" yields the command binding; any other key, HeaderCellKey included,
        /// gives null.
        /// </summary>
        public object GetCellCommand(string key) => key == CellKey ? CellCommandBinding : null;

        public object GetCellCommandParameter(string key) => key == CellKey ? CellCommandParameterBinding : null;

        internal DataGridColumnState State { get; } = new DataGridColumnState();

        private DataGrid _owner;

        internal DataGrid Owner => _owner;

        /// <summary>
        /// Index is read from the owner's Columns at call time, so the column must already be in
        /// that collection; otherwise IndexOf gives -1.
        /// </summary>
        internal void Initialize(DataGrid owner, Panel panel, DataGridHeaderCell headerCell)
        {
            _owner = owner;
            Index = _owner.Columns.IndexOf(this);

            if (DisplayIndex == -1)
            {
                DisplayIndex = Index;
            }
        }

        private void OnWidthChanged()
        {
            // Only pixel widths are copied into ActualWidth here; Auto and Star widths leave it
            // unchanged.
            if (Width.IsAbsolute)
            {
                ActualWidth = Width.Value;
            }

            State.IsMeasureValid = false;
            State.IsArrangeValid = false;

            if (_owner is not null)
            {
                _owner.Columns.State.IsMeasureValid = false;
                _owner.Columns.State.IsArrangeValid = false;
                // The second argument is false while a splitter drag is running (IsResizing true).
                // DataGridColumnSplitter sends true once the drag completes.
                _owner.ColumnWidthChanged(this, !State.IsResizing);
            }
        }

        public int Index { get; private set; }

        /// <summary>
        /// Throws NotSupportedException for any object that is not an IControlWithDataGridColumn,
        /// rather than returning null.
        /// </summary>
        public static DataGridColumn GetColumn(AvaloniaObject obj) =>
            obj is IControlWithDataGridColumn c ? c.Column : throw new NotSupportedException();

        /// <summary>
        /// Always writes a pixel width, so the ColumnDefinition is fixed at the column's current
        /// ActualWidth even for Star or Auto columns.
        /// </summary>
        internal void SetColumnDefitionWidth(ColumnDefinition cd) => cd.Width = new GridLength(ActualWidth, GridUnitType.Pixel);
    }

    public class DataGridColumnsCollection : AvaloniaList<DataGridColumn>
    {
        public DataGridColumnsCollection() : base() { }

        internal DataGridColumnsState State { get; } = new DataGridColumnsState();

    }
}

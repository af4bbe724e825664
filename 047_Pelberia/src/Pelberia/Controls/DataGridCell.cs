/*
 * Shows one column's value within a row as a Button. The constructor stores the grid, the column,
 * the template property and the content source, and places the cell in its frozen or scrollable
 * panel. The rest of the setup runs once through EnsureInitialized. It fills the content and
 * template, applies the column's cell class and styles, and assigns the command and parameter the
 * column gives for this cell's key.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.VisualTree;
using System;

namespace Pelberia.Controls {
    public class DataGridCell : Button, IControlWithDataGridColumn {
        private readonly string _cellKey;

        protected AvaloniaProperty _cellTemplateProperty;
        protected object _contentProperty;
        protected IDisposable _contentB;

        static DataGridCell() {
            HorizontalAlignmentProperty.OverrideDefaultValue<DataGridCell>(HorizontalAlignment.Stretch);
            VerticalAlignmentProperty.OverrideDefaultValue<DataGridCell>(VerticalAlignment.Stretch);
            BackgroundProperty.OverrideDefaultValue<DataGridCell>(Brushes.Transparent);
        }

        public DataGridColumn Column { get; }
        public DataGrid Owner { get; }

        public DataGridCell(DataGrid owner, DataGridColumn column, AvaloniaProperty cellTemplateProperty,
            object contentProperty)
            : this(owner, column, cellTemplateProperty, contentProperty, "Cell") {
        }

        private bool _initialized = false;

        protected DataGridCell(DataGrid owner, DataGridColumn column, AvaloniaProperty cellTemplateProperty,
            object contentProperty, string cellKey) {
            Owner = owner;
            Column = column;
            _cellTemplateProperty = cellTemplateProperty;
            _contentProperty = contentProperty;
            _cellKey = cellKey;
            var index = owner.Columns.IndexOf(column);
            // This uses the same mapping as the grid's column sync: with FrozenColumnCount 2,
            // column 3 gets Grid.Column 1.
            this[Grid.ColumnProperty] = index < owner.FrozenColumnCount ? index : index - owner.FrozenColumnCount;
        }

        internal bool IsCellInitialized {
            get => _initialized;
        }

        public void EnsureInitialized() {
            if (!_initialized) {
                Init();
                _initialized = true;
            }
        }

        private void Init() {
            InitContent();
            InitStyles();
            InitCommands();
        }

        protected override void OnPointerPressed(
            PointerPressedEventArgs e) {
            if (!this.IsAttachedToVisualTree())
                return;
            base.OnPointerPressed(e);
            // Resetting Handled after the base Button handling lets the press keep routing to
            // ancestor elements.
            e.Handled = false;
        }

        protected override void OnPointerReleased(PointerReleasedEventArgs e) {
            if (!this.IsAttachedToVisualTree()) {
                // A release that arrives after the cell has left the visual tree clears IsPressed
                // before the base handling runs.
                SetValue(IsPressedProperty, false);
            }

            base.OnPointerReleased(e);
        }

        protected virtual void InitContent() {
            // The content template follows the column's template property through a binding, so
            // later changes on the column reach the cell.
            this[~ContentTemplateProperty] = Column[~_cellTemplateProperty];
            if (_contentProperty is AvaloniaProperty) {
                // An AvaloniaProperty source is read once from the column and not tracked. An
                // IBinding is bound to Content. Anything else gets an empty Binding, which binds
                // Content to the cell's DataContext.
                Content = Column.GetValue(_contentProperty as AvaloniaProperty);
            } else if (_contentProperty is IBinding) {
                _contentB = this.Bind(ContentProperty, _contentProperty as IBinding);
            } else {
                _contentB = this.Bind(ContentProperty, new Binding());
            }
        }

        protected void InitStyles() {
            if (!string.IsNullOrEmpty(Column.CellClass)) {
                // A non-empty CellClass replaces every class already on the cell.
                Classes.Clear();
                Classes.Add(Column.CellClass);
            }

            Styles.Add(Column.CellStyles);
            ((Avalonia.Controls.IResourceProvider)Column.CellStyles).RemoveOwner(this);
        }

        protected void InitCommands() {
            if (!string.IsNullOrEmpty(_cellKey)) {
                // The parameter is looked up only when the column has a command for this key. The
                // public constructor uses the key "Cell".
                var command = Column.GetCellCommand(_cellKey);
                if (command != null) {
                    AssignBindingOrSetValue(Button.CommandProperty, command);
                    command = Column.GetCellCommandParameter(_cellKey);
                    if (command != null) {
                        AssignBindingOrSetValue(Button.CommandParameterProperty, command);
                    }
                }
            }
        }

        protected void AssignBindingOrSetValue(AvaloniaProperty property, object value) {
            if (value is IBinding) {
                this.Bind(property, value as IBinding);
            } else if (!AvaloniaProperty.UnsetValue.Equals(value)) {
                this.SetValue(property, value);
            }
        }
    }
}

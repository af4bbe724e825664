/*
 * Lets a TextBox filter a DataGrid through two attached properties. Setting TargetDataGrid on a
 * box subscribes to its text, throttled by ThrottleOnUISmall. Each text change then replaces the
 * filter of the grid's collection view with a case-insensitive substring match on the dotted
 * property path stored in FilteredField. FilteredField is read again on each text change. Removing
 * the box from the visual tree clears its text, which re-runs the filter with an empty string.
 */
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using TelvaRia.Core.Utilities;
using Avalonia.Reactive;

namespace TelvaRia.App.Behaviors {
    public class SearchFilterHelper : AvaloniaObject {
        public static readonly AttachedProperty<DataGrid> TargetDataGridProperty =
            AvaloniaProperty.RegisterAttached<SearchFilterHelper, TextBox, DataGrid>(
                "TargetDataGrid");

        public static readonly AttachedProperty<string> FilteredFieldProperty =
            AvaloniaProperty.RegisterAttached<SearchFilterHelper, TextBox, string>(
                "FilteredField");
        /// <summary>
        /// Runs once per type and watches TargetDataGrid on every object. Changing only
        /// FilteredField starts no refilter until the text changes.
        /// </summary>
        static SearchFilterHelper() {
            TargetDataGridProperty.Changed.Subscribe(TargetDataGridPropertyChanged);
        }

        public static DataGrid GetTargetDataGrid(TextBox obj) {
            return obj.GetValue(TargetDataGridProperty);
        }

        public static void SetTargetDataGrid(TextBox obj, DataGrid value) {
            obj.SetValue(TargetDataGridProperty, value);
        }

        public static string GetFilteredField(TextBox obj) {
            return obj.GetValue(FilteredFieldProperty);
        }

        public static void SetFilteredField(TextBox obj, string value) {
            obj.SetValue(FilteredFieldProperty, value);
        }

        private static void TargetDataGridPropertyChanged(AvaloniaPropertyChangedEventArgs obj) {
            if (obj.Sender is not TextBox textBox) {
                return;
            }

            // Removing the handler before adding it keeps it attached once, however often the grid
            // is set.
            textBox.DetachedFromVisualTree -= OnTextBoxDetachedFromVisualTree;
            textBox.DetachedFromVisualTree += OnTextBoxDetachedFromVisualTree;
            // A null or non-grid value stops here, so no text subscription is made.
            if (obj.NewValue is not DataGrid dataGrid) {
                return;
            }

            textBox.GetObservable(TextBox.TextProperty)
                .ThrottleOnUISmall()
                .Subscribe(text => {
                // FilteredField is read on each emission, so a new path takes effect with the next
                // text change.
                FilterDataGrid(dataGrid, text, textBox.GetValue(FilteredFieldProperty));
            });
        }

        private static void OnTextBoxDetachedFromVisualTree(object? sender, VisualTreeAttachmentEventArgs e) {
            // The box leaving the visual tree clears its text, which lets every row through again.
            ((TextBox)sender!).Text = string.Empty;
        }

        private static void FilterDataGrid(DataGrid dataGrid, string text, string compoundProperty) {
            // A null text becomes empty. IndexOf of an empty string returns 0, so every row
            // passes.
            text = text ?? string.Empty;
            if (dataGrid == null) {
                return;
            }

            // Only grids whose ItemsSource is a DataGridCollectionView are filtered. Others are left as
            // they are.
            if (dataGrid.ItemsSource is Avalonia.Collections.DataGridCollectionView view) {
                // Each call installs a new predicate that captures this text and path, for example
                // "jo": "John" gives 0 and is shown, while "Smith" gives -1 and is hidden.
                view.Filter = item => {
                    string value = GetPropertyValueOrDefault(compoundProperty, item);
                    // Rows whose path gives null are always shown.
                    if (value == null) {
                        return true;
                    }

                    return value.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
                };
            }
        }

        private static string GetPropertyValueOrDefault(string compoundProperty, object target) {
            string[] properties = compoundProperty.Split('.');
            if (properties.Length == 0) {
                throw new InvalidOperationException("FilteredField property not set");
            }

            // Reads one public property per segment, so "Model.Name" reads item.Model and then its
            // Name. A null on the way, or a segment naming no public property, gives null.
            foreach (string property in properties) {
                target = target?.GetType()
                    .GetProperty(property)
                    ?.GetValue(target, new object[] { });
            }

            // The path must end at a string-typed property. The cast fails for any other non-null
            // value.
            return target != null ? (string)target : null;
        }
    }
}

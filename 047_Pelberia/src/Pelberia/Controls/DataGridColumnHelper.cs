/*
 * Mirrors an attached BindHeader value onto a DataGrid column's Header whenever it changes, so the
 * header can come from a binding.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Pelberia.Controls
{
    public class DataGridColumnHelper : AvaloniaObject
    {
        public static readonly AttachedProperty<object> BindHeaderProperty =
           AvaloniaProperty.RegisterAttached<DataGridColumnHelper, DataGridColumn, object>("BindHeader");

        public static object GetBindHeader(DataGridColumn column)
        {
            return column.GetValue(BindHeaderProperty);
        }

        public static void SetBindHeader(DataGridColumn column, object value)
        {
            column.SetValue(BindHeaderProperty, value);
        }

        /// <summary>
        /// The handler runs for every BindHeader change on any column and overwrites Header,
        /// including with null; a direct Header assignment lasts only until the next change.
        /// </summary>
        static DataGridColumnHelper()
        {
            BindHeaderProperty.Changed.AddClassHandler<DataGridColumn>(
                (s, v) =>
                {
                    s.Header = v.NewValue;
                });
        }
    }
}

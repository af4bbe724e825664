/*
 * Declares the CellsMetadata attached property through which any Avalonia object carries a rule
 * collection. Reading it through the public getter creates and stores an empty collection on
 * demand. Each change of value detaches the old collection and attaches the new one to the owning
 * control.
 */
using Avalonia;
using Avalonia.Controls;

namespace TelvaRia.Controls.HeatMap.Metadata
{
    public class CellsMetadataExtensions : AvaloniaObject
    {
        public static readonly AttachedProperty<CellsMetadataCollection> CellsMetadataProperty =
            AvaloniaProperty.RegisterAttached<CellsMetadataExtensions, AvaloniaObject, CellsMetadataCollection>(
                "CellsMetadata");

        static CellsMetadataExtensions()
        {
            // The class handler fires for every AvaloniaObject type, including the on-demand
            // creation in GetCellsMetadataInternal, because that also goes through SetValue.
            CellsMetadataProperty.Changed.AddClassHandler<AvaloniaObject>(OnCellsMetadataChanged);
        }

        public static CellsMetadataCollection GetCellsMetadata(AvaloniaObject obj)
        {
            return GetCellsMetadataInternal(obj, true);
        }

        public static void SetCellsMetadata(AvaloniaObject obj, CellsMetadataCollection value)
        {
            obj.SetValue(CellsMetadataProperty, value);
        }

        internal static CellsMetadataCollection GetCellsMetadataInternal(AvaloniaObject obj, bool autoCreate)
        {
            var val = obj.GetValue(CellsMetadataProperty);
            // With autoCreate false, a missing value stays null. The public getter passes true, so
            // its callers never receive null.
            if (val == null && autoCreate)
            {
                val = new CellsMetadataCollection();
                obj.SetValue(CellsMetadataProperty, val);
            }

            return val;
        }

        private static void OnCellsMetadataChanged(AvaloniaObject d, AvaloniaPropertyChangedEventArgs e)
        {
            var newValue = e.NewValue as CellsMetadataCollection;
            var oldValue = e.OldValue as CellsMetadataCollection;
            // If d is not a Control, the attach and detach hooks receive null.
            var shape = d as Control;

            if (oldValue != null)
            {
                oldValue.OnDetached(shape);
            }

            if (newValue != null)
            {
                newValue.OnAttached(shape);
            }
        }
    }
}

/*
 * Flags a control while something is dragged over it by storing a boolean attached property and
 * adding or removing a matching style class, so styles can highlight the target. The row setter
 * uses the DragOverRow class and the other uses DragOver, but both write the same property.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Media;

namespace Pelberia.Editor.View
{
    public class DraggedOverElement
    {
        public static readonly AvaloniaProperty<bool> IsDraggedOverProperty =
                AvaloniaProperty.RegisterAttached<Control, bool>(
                    "IsDraggedOver",
                    typeof(DraggedOverElement),
                    false);

        public static void SetIsDraggedOverRow(Control element, bool value)
        {
            element.SetValue(IsDraggedOverProperty, value);
            if (value)
            {
                element.Classes.Add("DragOverRow");
            }
            else
            {
                element.Classes.Remove("DragOverRow");
            }
        }

        public static void SetIsDraggedOver(Control element, bool value)
        {
            element.SetValue(IsDraggedOverProperty, value);
            if (value)
            {
                element.Classes.Add("DragOver");
            }
            else
            {
                element.Classes.Remove("DragOver");
            }
        }

        public static bool GetIsDraggedOver(Control element)
        {
            // Reads only the property, so it cannot tell which of the two setters set it.
            return (bool)element.GetValue(IsDraggedOverProperty);
        }
    }
}

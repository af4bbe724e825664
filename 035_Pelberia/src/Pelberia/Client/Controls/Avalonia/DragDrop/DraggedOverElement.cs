/*
 * Maintains an attached IsDraggedOver flag together with style classes that templates can target:
 * DragOverRow, DragOver, or one of DragOverBefore, DragOverInside and DragOverAfter. Each setter
 * writes the flag and adds or removes its matching class.
 */
using Avalonia;
using Avalonia.Controls;

namespace Pelberia.Client.Controls.Avalonia.DragDrop;

#nullable enable

public static class DraggedOverElement
{
    public static readonly AvaloniaProperty<bool> IsDraggedOverProperty = AvaloniaProperty.RegisterAttached<Control, bool>(
        "IsDraggedOver", typeof(DraggedOverElement), defaultValue: false, inherits: false, defaultBindingMode: global::Avalonia.Data.BindingMode.OneWay
    );

    /// <summary>
    /// Uses the DragOverRow class instead of DragOver. Both setters write the same property, so the
    /// flag shows whichever call came last.
    /// </summary>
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
    
    public static void SetIsDraggedOverWithPosition(Control element, DropPosition position)
    {
        // All three position classes are removed first so at most one remains. Undefined clears
        // the flag and adds no class.
        element.SetValue(IsDraggedOverProperty, position != DropPosition.Undefined);
        element.Classes.Remove("DragOverBefore");
        element.Classes.Remove("DragOverInside");
        element.Classes.Remove("DragOverAfter");
        switch (position)
        {
            case DropPosition.Before:
                element.Classes.Add("DragOverBefore");
                break;
            case DropPosition.Inside:
                element.Classes.Add("DragOverInside");
                break;
            case DropPosition.After:
                element.Classes.Add("DragOverAfter");
                break;
        }
    }

    public static bool GetIsDraggedOver(Control element)
    {
        return (bool)(element.GetValue(IsDraggedOverProperty) ?? false);
    }
}

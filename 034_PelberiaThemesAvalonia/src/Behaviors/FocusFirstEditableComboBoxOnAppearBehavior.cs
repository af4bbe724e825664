/*
 * Puts keyboard focus into the text box of the first enabled, editable ComboBox under a control
 * once that control enters the visual tree. The handler is static and works only from the sender,
 * so the behavior holds no per-instance state.
 */
using Avalonia;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;

namespace Pelberia.Themes.Avalonia.Behaviors;

public class FocusFirstEditableComboBoxOnAppearBehavior : Behavior<Control>
{
    private const string EditableTextBoxPartName = "PART_EditableTextBox";

    protected override void OnAttached()
    {
        base.OnAttached();
        if (AssociatedObject == null) return;
        AssociatedObject.AttachedToVisualTree += OnAssociatedObjectAttachedToVisualTree;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        if (AssociatedObject == null) return;
        AssociatedObject.AttachedToVisualTree -= OnAssociatedObjectAttachedToVisualTree;
    }

    private static void OnAssociatedObjectAttachedToVisualTree(object? sender, VisualTreeAttachmentEventArgs e)
    {
        // Posting at Loaded priority defers the search until layout and templates have been
        // applied, because before that the ComboBox's template part may not exist yet.
        Dispatcher.UIThread.Post(() =>
        {
            if (sender is Control control)
            {
                FocusFirstEditableComboBox(control);
            }
        }, DispatcherPriority.Loaded);
    }
    
    private static void FocusFirstEditableComboBox(Control root)
    {
        var comboBox = root
            .GetVisualDescendants()
            .OfType<ComboBox>()
            .FirstOrDefault(cb => cb.IsEditable && cb.IsEnabled);

        // If there is no matching ComboBox, or it has no TextBox with the part name, nothing gets
        // focus.
        var editableTextBox = comboBox?
            .GetVisualDescendants()
            .OfType<TextBox>()
            .FirstOrDefault(tb => tb.Name == EditableTextBoxPartName);

        editableTextBox?.Focus();
    }
}

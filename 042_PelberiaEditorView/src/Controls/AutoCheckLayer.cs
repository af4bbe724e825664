/*
 * Places a transparent layer over its child that ticks a linked checkbox when a control is
 * pressed: inner controls are marked with the attached AssociatedCheckBox property, and the press
 * handler finds the nearest marked one.
 */
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.VisualTree;

namespace Pelberia.Editor.View.Controls;

public class AutoCheckLayer : Border
{
    public static readonly AttachedProperty<CheckBox?> AssociatedCheckBoxProperty =
        AvaloniaProperty.RegisterAttached<AutoCheckLayer, AutoCheckLayer, CheckBox?>(
            "AssociatedCheckBox");

    public AutoCheckLayer()
    {
        IsHitTestVisible = true;
        // A transparent brush, unlike a null one, makes the whole layer hit-testable, so every
        // press reaches the handler.
        Background = Brushes.Transparent;
        ZIndex = 100;
        this.PointerPressed += OnPointerPressed;
    }

    public CheckBox? AssociatedCheckBox
    {
        get => GetAssociatedCheckBox(this);
        set => SetAssociatedCheckBox(this, value);
    }

    public static void SetAssociatedCheckBox(AvaloniaObject element, CheckBox? value)
    {
        element.SetValue(AssociatedCheckBoxProperty, value);
    }

    public static CheckBox? GetAssociatedCheckBox(AvaloniaObject element)
    {
        return element.GetValue(AssociatedCheckBoxProperty);
    }

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        var position = e.GetPosition(Child);
        var target = (Child?.InputHitTest(position, false)) as Visual;

        // Searches the hit element and its ancestors, so a press anywhere inside a marked control
        // counts.
        var assoc = target?
            .GetSelfAndVisualAncestors()
            .OfType<Control>()
            .FirstOrDefault(c => c.GetValue(AssociatedCheckBoxProperty) != null);

        if (assoc != null)
        {
            var checkBox = assoc.GetValue(AssociatedCheckBoxProperty)!;
            // An already checked box leaves the press unhandled so it reaches the control;
            // otherwise, even when nothing marked was hit, the press is swallowed.
            if (checkBox.IsChecked == true)
                return;
            
            checkBox.IsChecked = true;
            assoc.Focus(NavigationMethod.Unspecified);
        }
        e.Handled = true;
    }
}

/*
 * Moves keyboard focus to the control that follows a CheckBox among its parent's logical children
 * whenever the box becomes checked. Attaching subscribes to Checked and detaching unsubscribes.
 * The handler looks up the sibling on every check, so it follows later changes to the parent's
 * children.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Xaml.Interactivity;
using DynamicData;
using System;
using System.Linq;

namespace Pelberia.Editor.View.Behaviors
{
    /// <summary>
    ///     Auto focus the next control when the attached check box is checked
    /// </summary>
    public class CheckBoxFocusNextControlOnCheckedBehavior : Behavior<CheckBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.Checked += OnAssociatedObjectChecked;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.Checked -= OnAssociatedObjectChecked;
        }

        private void OnAssociatedObjectChecked(object? sender, RoutedEventArgs e)
        {
            if (sender is not CheckBox { IsChecked: true } checkBox)
            {
                return;
            }

            // Nothing is focused when the next sibling is missing, is not a Control, or is
            // disabled.
            if (FindNextSibling(checkBox) is Control nextControl && nextControl.IsEnabled)
            {
                nextControl.Focus();
            }
        }

        private static ILogical? FindNextSibling(Control control)
        {
            var parent = control.Parent;
            if (parent == null)
            {
                return null;
            }

            var children = parent.GetLogicalChildren().ToArray();
            var index = children.IndexOf(control);
            // When the check box is the last child, index + 1 equals the length and there is no
            // sibling to return; for example, with three children and the box at index 2.
            if (index + 1 >= children.Length)
            {
                return null;
            }

            return children[index + 1];
        }
    }
}

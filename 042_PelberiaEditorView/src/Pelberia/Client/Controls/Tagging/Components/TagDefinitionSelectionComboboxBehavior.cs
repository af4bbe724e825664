/*
 * Behavior that turns a combo box into a picker of tag definitions: choosing an item clears the
 * selection and marks the chosen view model as selected instead.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client.Controls.Tagging.ViewModels;

namespace Pelberia.Client.Controls.Tagging.Components
{
    public class TagDefinitionSelectionComboboxBehavior : Behavior<ComboBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TagDefinitionViewModel? viewModel = null;
            if (AssociatedObject.SelectedItem is TagDefinitionViewModel vm)
            {
                viewModel = vm;
            }
            // Clearing raises SelectionChanged again with no item, and that second pass finds
            // nothing to mark; the box stays empty, so the same definition can be picked again.
            AssociatedObject.SelectedItem = null;

            if (viewModel != null)
            {
                viewModel.IsSelected = true;
            }
        }
    }
}

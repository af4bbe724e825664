using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client.Controls.Tagging.ViewModels;

namespace Pelberia.Client.Controls.Tagging.Editors
{
    /// <summary>
    /// Makes a link list of the Links editor a multi-choice list: picking a row toggles that shape's
    /// link instead of selecting it, and the list stays open for the next pick.
    /// </summary>
    public class LinkSelectionComboBoxBehavior : Behavior<ComboBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject!.SelectionChanged += OnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            AssociatedObject!.SelectionChanged -= OnSelectionChanged;
            base.OnDetaching();
        }

        private void OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            if (sender is not ComboBox comboBox || comboBox.SelectedItem is not ShapeLinkItemViewModel item)
                return;

            item.IsChecked = !item.IsChecked;
            comboBox.SelectedItem = null;
            comboBox.IsDropDownOpen = true;
        }
    }
}

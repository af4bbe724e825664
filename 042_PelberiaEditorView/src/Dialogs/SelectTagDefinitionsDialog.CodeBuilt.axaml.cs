/*
 * Builds in code a two-pane picker: tag hierarchies from the data context are listed on the left,
 * and the selected one's detail is shown on the right through a resource template.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class SelectTagDefinitionsDialog : DialogBase
    {
        public SelectTagDefinitionsDialog()
        {
            InitializeComponent();
        }

        private Control BuildHierarchySelector()
        {
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                Margin = new Thickness(0, 15, 0, 0)
            };

            // Two-way selection binding keeps SelectedHierarchy and the highlighted row in step;
            // each row shows only the item's Name.
            var hierarchiesListBox = new ListBox
            {
                Name = "HierarchiesListBox",
                [!ItemsControl.ItemsSourceProperty] = new Binding("AvailableTagHierarchies"),
                [!ListBox.SelectedItemProperty] = new Binding("SelectedHierarchy") { Mode = BindingMode.TwoWay },
                ItemTemplate = new FuncDataTemplate<object>((item, scope) => new TextBlock
                {
                    [!TextBlock.TextProperty] = new Binding("Name")
                })
            };
            hierarchiesListBox.Classes.Add("ListBoxGridStyle");
            grid.Children.Add(hierarchiesListBox);

            // Content binds to the list box's SelectedItem, not the view model, so the right pane
            // follows the selection directly; the as-cast yields null if the resource isn't an
            // IDataTemplate.
            var hierarchyContent = new ContentControl
            {
                [!ContentControl.ContentProperty] = new Binding("SelectedItem") { Source = hierarchiesListBox },
                ContentTemplate = this.FindResource("HierarchyGroupItemTemplate") as IDataTemplate
            };
            Grid.SetColumn(hierarchyContent, 1);
            grid.Children.Add(hierarchyContent);

            return grid;
        }
    }
}

/*
 * Builds the content tree of the team-member selection dialog in code. The tree is a grid holding
 * a search box, an Add button, a header with select-all and group picking, and an editable list of
 * available items shown inside a busy indicator. Every control is wired to the inherited data
 * context through path-string bindings, so that context must expose members such as
 * AllAvailableItems, AddNewItemCommand, TeamMemberLabelPick and IsInitializing. The service
 * provider is used three ways: it supplies the name scope for registering named controls, it
 * resolves static resources, and it feeds the deferred factories that build template content
 * later.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Xaml.Interactivity;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class SelectTeamMembersDialog : DialogBase
    {
        private partial class XamlClosure_48
        {
            /// <summary>
            /// Creates the controls top to bottom, adds each one to the root grid, and returns the
            /// root. The single service provider it receives is reused for the name scope, the
            /// resource lookups and the template factories.
            /// </summary>
            public static object Build_13(IServiceProvider serviceProvider)
            {
                // The as-cast gives null when the provider has no INameScope, and every later
                // registration uses ?. so that case skips registration instead of throwing.
                var nameScope = serviceProvider.GetService(typeof(INameScope)) as INameScope;

                // Four auto rows size to their content and the final star row takes the rest of
                // the height, so the list in row 4 fills whatever space the dialog has.
                var root = new Grid
                {
                    RowDefinitions = new RowDefinitions("Auto,Auto,Auto,Auto,*")
                };

                // Search row
                var searchGrid = new Grid
                {
                    Margin = new Thickness(2, 4, 2, 2)
                };
                Grid.SetRow(searchGrid, 1);

                // Matches only single-line, writable TextBoxes that lack the :empty pseudo-class,
                // so the right-side content appears only while there is text. Because it sits in
                // searchGrid's styles, it reaches only the search box.
                var clearButtonStyle = new Style
                {
                    Selector = Selectors.Is<TextBox>(null)
                        .PropertyEquals(TextBox.AcceptsReturnProperty, false)
                        .PropertyEquals(TextBox.IsReadOnlyProperty, false)
                        .Not(Selectors.Is<TextBox>(null).Class(":empty"))
                };
                // The setter value is a Template whose content comes from Build_14 through a
                // deferred factory, so that control is built when the template is applied rather
                // than here.
                clearButtonStyle.Setters.Add(new Setter(
                    TextBox.InnerRightContentProperty,
                    new Template
                    {
                        Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(Build_14, serviceProvider)
                    }));
                searchGrid.Styles.Add(clearButtonStyle);

                var searchTextBox = new TextBox
                {
                    Name = "SearchTextBox"
                };
                // Registered under the same string as Name, so a lookup by "SearchTextBox" in this
                // scope finds this instance.
                nameScope?.Register("SearchTextBox", searchTextBox);
                searchTextBox.Classes.Add("clearButton");
                searchTextBox.Classes.Add("searchIcon");
                // TextBox.Text binds two-way by default, so typing writes the search text back
                // into AllAvailableItems.
                searchTextBox.Bind(TextBox.TextProperty, new Binding("AllAvailableItems.SearchText"));
                searchTextBox.Watermark = "Search";
                Interaction.GetBehaviors(searchTextBox).Add(new TextBoxSelectAllOnFocusBehavior());
                searchGrid.Children.Add(searchTextBox);

                root.Children.Add(searchGrid);

                // Add button
                var addButton = new Button();
                addButton.Classes.Add("DialogButtonStyle");
                // The root has no column definitions, so column 0 is its only column; the left
                // alignment keeps the button from stretching across it.
                Grid.SetRow(addButton, 2);
                Grid.SetColumn(addButton, 0);
                addButton.Margin = new Thickness(2, 2, 2, 2);
                addButton.HorizontalAlignment = HorizontalAlignment.Left;
                addButton.Bind(Button.CommandProperty, new Binding("AddNewItemCommand"));
                addButton.Content = "Add";
                // When CanAddNewItems is false the button is removed from view entirely,
                // independent of whether the bound command can execute.
                addButton.Bind(Visual.IsVisibleProperty, new Binding("CanAddNewItems"));

                root.Children.Add(addButton);

                // Selection header
                var headerGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("Auto,*")
                };
                Grid.SetRow(headerGrid, 3);
                // Hiding this grid hides both the select-all box and the groups button together.
                headerGrid.Bind(Visual.IsVisibleProperty, new Binding("IsSelectionHeaderVisible"));

                var selectAllCheckBox = new CheckBox
                {
                    Margin = new Thickness(12.5, 5, 5, 2),
                    Content = "Select All"
                };
                // ToggleButton.IsChecked binds two-way by default, so clicking the box writes
                // AreAllAvailableItemsChecked as well as reflecting it.
                selectAllCheckBox.Bind(ToggleButton.IsCheckedProperty, new Binding("AreAllAvailableItemsChecked"));
                headerGrid.Children.Add(selectAllCheckBox);

                var groupsButton = new ImageToggleButton();
                Grid.SetColumn(groupsButton, 1);
                groupsButton.Margin = new Thickness(2, 2, 2, 2);
                groupsButton.HorizontalAlignment = HorizontalAlignment.Right;
                groupsButton.Classes.Add("PaneHeaderImageButtonStyle");
                groupsButton.Classes.Add("PaneHeaderImageButtonWithPopupStyle");
                // Adds the popupIsOpen class while TeamMemberLabelPick.IsOpen is true and removes
                // it when false, letting button styles show the open state.
                groupsButton.BindClass("popupIsOpen", new Binding("TeamMemberLabelPick.IsOpen"), null);
                groupsButton.Content = "Groups";
                // The image data is resolved once from the "UserList" resource at build time, not
                // tracked afterwards.
                groupsButton.SetValue(ImageButton.DataProperty, new StaticResourceExtension("UserList").ProvideValue(serviceProvider));
                groupsButton.ImageHeight = 16;
                groupsButton.ImageStretch = Stretch.Uniform;
                groupsButton.ImageWidth = 20;
                ToolTip.SetTip(groupsButton, "Pick from Groups");

                var labelSelection = new TeamMemberLabelSelection();
                // Gives the flyout content the TeamMemberLabelPick object as its own data context,
                // so bindings inside it resolve against that object.
                labelSelection.Bind(StyledElement.DataContextProperty, new Binding("TeamMemberLabelPick"));

                var groupsFlyout = new Flyout
                {
                    Placement = PlacementMode.BottomEdgeAlignedLeft,
                    Content = labelSelection
                };
                // The class goes on the flyout's presenter rather than on the flyout itself, which
                // is where presenter styles look for it.
                groupsFlyout.FlyoutPresenterClasses.Add("NoPaddingFlyout");
                groupsButton.Flyout = groupsFlyout;

                headerGrid.Children.Add(groupsButton);

                root.Children.Add(headerGrid);

                // Available items
                var busyIndicator = new BusyIndicator();
                Grid.SetRow(busyIndicator, 4);
                // The busy state follows IsInitializing, and the list becomes this indicator's
                // content below.
                busyIndicator.Bind(BusyIndicator.IsBusyProperty, new Binding("IsInitializing"));

                var availableItemsListBox = new EditableListBox
                {
                    Name = "availableItemsListBox"
                };
                nameScope?.Register("availableItemsListBox", availableItemsListBox);
                availableItemsListBox.Margin = new Thickness(2, 2, 2, 2);
                availableItemsListBox.Bind(EditableListBox.BeginningEditCommandProperty, new Binding("BeginningEditCommand"));
                availableItemsListBox.SetValue(Control.ContextMenuProperty, new StaticResourceExtension("SelectionDialogContextMenu").ProvideValue(serviceProvider));
                availableItemsListBox.Bind(EditableListBox.EditCanceledCommandProperty, new Binding("EditCanceledCommand"));
                availableItemsListBox.Bind(EditableListBox.EditEndedCommandProperty, new Binding("EditEndedCommand"));
                availableItemsListBox.Bind(EditableListBox.EditingItemProperty, new Binding("EditingItem"));
                availableItemsListBox.Bind(EditableListBox.IsEditableProperty, new Binding("IsEditable"));
                // ItemsSource and SelectedItems both come from AllAvailableItems, so the filtered
                // items and the selection share the same object the search box writes to.
                availableItemsListBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("AllAvailableItems.ItemsProxy"));
                ScrollViewer.SetHorizontalScrollBarVisibility(availableItemsListBox, ScrollBarVisibility.Disabled);
                availableItemsListBox.Bind(ListBox.SelectedItemsProperty, new Binding("AllAvailableItems.SelectedItems"));
                // SelectionMode passes through the CommonToAvaloniaSelectionModeConverter resource
                // before it reaches the Avalonia list's SelectionMode property.
                availableItemsListBox.Bind(ListBox.SelectionModeProperty, new Binding("SelectionMode")
                {
                    Converter = (IValueConverter?)new StaticResourceExtension("CommonToAvaloniaSelectionModeConverter").ProvideValue(serviceProvider)
                });
                availableItemsListBox.Classes.Add("ItemsListBoxStyle");
                availableItemsListBox.Classes.Add("ListBoxGridStyle");
                availableItemsListBox.BindClass("NoSelection", new Binding("NoSelectionStyle"), null);

                // Applies only to items of type TeamMemberViewModel; their visuals come from
                // Build_15 each time the template is used.
                availableItemsListBox.DataTemplates.Add(new DataTemplate
                {
                    DataType = typeof(TeamMemberViewModel),
                    Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV2<Control>(Build_15, serviceProvider)
                });

                var restoreScrollBehavior = new RestoreVerticalScrollDataGridBehavior();
                // The binding is two-way so the scroll offset is both written to
                // VerticalScrollValue and fed back from it.
                restoreScrollBehavior.Bind(
                    RestoreVerticalScrollDataGridBehavior.VerticalScrollValueProperty,
                    new Binding("VerticalScrollValue") { Mode = BindingMode.TwoWay });
                Interaction.GetBehaviors(availableItemsListBox).Add(restoreScrollBehavior);

                // Pressing Space in the list invokes ToggleSelectionCommand.
                // UseSourceDataContextForCommandParameter is set, so the command parameter is
                // taken from the source element's data context.
                var toggleSelectionBehavior = new InvokeCommandOnElementKeyDownTappedBehavior
                {
                    Key = Key.Space
                };
                toggleSelectionBehavior.Bind(InvokeCommandOnElementKeyDownTappedBehavior.CommandProperty, new Binding("ToggleSelectionCommand"));
                toggleSelectionBehavior.UseSourceDataContextForCommandParameter = true;
                Interaction.GetBehaviors(availableItemsListBox).Add(toggleSelectionBehavior);

                busyIndicator.Content = availableItemsListBox;

                root.Children.Add(busyIndicator);

                return root;
            }
        }
    }
}

/*
 * Builds in code the visual tree for a team-member selection panel: a text line with the selected
 * count above a bordered area that holds a bulk permission row, a thin separator and a list of
 * selected member entries. Every binding is a path on the inherited DataContext, most of them
 * under TeamMembersTab, so the returned tree only shows data once it sits under a context exposing
 * those properties. Both bulk buttons invoke the same command and differ only in their
 * CommandParameter value, while the view model alone decides which one appears checked. Each list
 * item of type SelectedTeamMemberEntryViewModel is rendered by calling Build_17 with the same
 * service provider.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class SelectTeamMembersDialog : DialogBase
    {
        private partial class XamlClosure_48
        {
            /// <summary>
            /// Returns the root Grid typed as object; serviceProvider is not used directly here and
            /// is only forwarded to Build_17 from the item template.
            /// </summary>
            public static object Build_16(IServiceProvider serviceProvider)
            {
                // The Auto row takes the height of the count text and the Star row gives all
                // remaining height to the bordered list area.
                var rootGrid = new Grid
                {
                    RowDefinitions = new RowDefinitions
                    {
                        new RowDefinition(new GridLength(0.0, GridUnitType.Auto)),
                        new RowDefinition(new GridLength(1.0, GridUnitType.Star))
                    }
                };

                // No Grid.SetRow call, so this text stays in row 0 by default.
                var selectedCountText = new TextBlock();
                rootGrid.Children.Add(selectedCountText);
                selectedCountText.Margin = new Thickness(2.0, 2.0, 2.0, 2.0);
                // StringFormat wraps the bound value, so a TotalItemsSelected of 3 displays as
                // "Selected (3)".
                selectedCountText.Bind(TextBlock.TextProperty, new Binding("TotalItemsSelected")
                {
                    StringFormat = "Selected ({0})"
                });

                var listBorder = new Border();
                rootGrid.Children.Add(listBorder);
                Grid.SetRow(listBorder, 1);
                // Brushes are bound through resource observables, so they update whenever the P10
                // and P6 resources change instead of being read once.
                listBorder.Bind(Border.BackgroundProperty, listBorder.GetResourceObservable("P10"));
                listBorder.Bind(Border.BorderBrushProperty, listBorder.GetResourceObservable("P6"));
                listBorder.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);

                // Rows are bulk row, separator and list; the two Auto rows shrink to zero height
                // when their content is hidden.
                var contentGrid = new Grid
                {
                    RowDefinitions = new RowDefinitions
                    {
                        new RowDefinition(new GridLength(0.0, GridUnitType.Auto)),
                        new RowDefinition(new GridLength(0.0, GridUnitType.Auto)),
                        new RowDefinition(new GridLength(1.0, GridUnitType.Star))
                    }
                };
                listBorder.Child = contentGrid;

                var bulkPermissionGrid = new Grid();
                contentGrid.Children.Add(bulkPermissionGrid);
                bulkPermissionGrid.Classes.Add("GridItemHolderStyle");
                Grid.SetRow(bulkPermissionGrid, 0);
                // Three columns are defined but only columns 0 and 1 receive children, so the
                // toggle sits left and the label fills the rest.
                bulkPermissionGrid.ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)),
                    new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto))
                };
                bulkPermissionGrid.Margin = new Thickness(11.0, 11.0, 11.0, 11.0);
                // The same path also drives headerSeparator's visibility, so the bulk row and its
                // separator appear and disappear together.
                bulkPermissionGrid.Bind(Visual.IsVisibleProperty, new Binding("TeamMembersTab.IsBulkSharePermissionVisible"));

                var permissionToggleBorder = new Border();
                bulkPermissionGrid.Children.Add(permissionToggleBorder);
                permissionToggleBorder.Classes.Add("SharePermissionToggle");
                Grid.SetColumn(permissionToggleBorder, 0);

                var permissionPanel = new StackPanel();
                permissionToggleBorder.Child = permissionPanel;
                permissionPanel.Orientation = Orientation.Horizontal;

                var viewerButton = new ImageRadioButton();
                permissionPanel.Children.Add(viewerButton);
                viewerButton.Classes.Add("SharePermission");
                viewerButton.Classes.Add("Viewer");
                // One shared command; the CommandParameter on the next line tells it which
                // permission to apply to all entries.
                viewerButton.Bind(Button.CommandProperty, new Binding("TeamMembersTab.SetAllSharePermissionCommand"));
                viewerButton.CommandParameter = TeamMemberSharePermission.Viewer;
                // OneWay means the checked state is pushed from IsBulkSharePermissionViewer and is
                // never written back to the view model by the button.
                viewerButton.Bind(ToggleButton.IsCheckedProperty, new Binding("TeamMembersTab.IsBulkSharePermissionViewer")
                {
                    Mode = BindingMode.OneWay
                });
                ToolTip.SetTip(viewerButton, "Viewer");

                var permissionSeparator = new Rectangle();
                permissionPanel.Children.Add(permissionSeparator);
                permissionSeparator.Width = 1.0;
                permissionSeparator.Height = 20.0;
                permissionSeparator.Bind(Shape.FillProperty, permissionSeparator.GetResourceObservable("P6"));

                // Mirrors the viewer button, using the Editor parameter and
                // IsBulkSharePermissionEditor for its checked state.
                var editorButton = new ImageRadioButton();
                permissionPanel.Children.Add(editorButton);
                editorButton.Classes.Add("SharePermission");
                editorButton.Classes.Add("Editor");
                editorButton.Bind(Button.CommandProperty, new Binding("TeamMembersTab.SetAllSharePermissionCommand"));
                editorButton.CommandParameter = TeamMemberSharePermission.Editor;
                editorButton.Bind(ToggleButton.IsCheckedProperty, new Binding("TeamMembersTab.IsBulkSharePermissionEditor")
                {
                    Mode = BindingMode.OneWay
                });
                ToolTip.SetTip(editorButton, "Editor");

                // Placed in the Star column and vertically centred against the taller toggle
                // buttons.
                var selectAllText = new TextBlock();
                bulkPermissionGrid.Children.Add(selectAllText);
                Grid.SetColumn(selectAllText, 1);
                selectAllText.VerticalAlignment = VerticalAlignment.Center;
                selectAllText.FontStyle = FontStyle.Italic;
                selectAllText.Text = "Select All";

                // A one-pixel line inset by 10 on the left and right.
                var headerSeparator = new Border();
                contentGrid.Children.Add(headerSeparator);
                Grid.SetRow(headerSeparator, 1);
                headerSeparator.Height = 1.0;
                headerSeparator.Margin = new Thickness(10.0, 0.0, 10.0, 0.0);
                headerSeparator.Bind(Border.BackgroundProperty, headerSeparator.GetResourceObservable("P5"));
                headerSeparator.Bind(Visual.IsVisibleProperty, new Binding("TeamMembersTab.IsBulkSharePermissionVisible"));

                // Placed in row 2, the Star row, so the list takes whatever height the bulk row
                // and separator leave.
                var membersListBox = new ListBox();
                contentGrid.Children.Add(membersListBox);
                membersListBox.Classes.Add("ItemsListBoxStyle");
                membersListBox.Classes.Add("ListBoxGridStyle");
                membersListBox.Classes.Add("NoSelection");
                Grid.SetRow(membersListBox, 2);
                membersListBox.Margin = new Thickness(2.0, 2.0, 2.0, 2.0);
                membersListBox.BorderThickness = new Thickness(0.0, 0.0, 0.0, 0.0);
                membersListBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("TeamMembersTab.SelectedMemberEntries"));
                // With horizontal scrolling disabled, items are measured against the list's width
                // instead of an unbounded width.
                ScrollViewer.SetHorizontalScrollBarVisibility(membersListBox, ScrollBarVisibility.Disabled);
                // Both template arguments are ignored; each item gets a new control built by
                // Build_17 and cast to Control.
                membersListBox.DataTemplates.Add(new FuncDataTemplate<SelectedTeamMemberEntryViewModel>(
                    (_, _) => (Control)Build_17(serviceProvider)));

                // All children are already attached, so returning the root hands back the complete
                // tree.
                return rootGrid;
            }
        }
    }
}

/*
 * Builds in code the visual tree for one category section of the tag definition selection dialog:
 * a header with an optional icon and the category name, a "(None)" hint, a list of the selected
 * tag definitions, and a separator line. Every binding resolves against the section's data
 * context, reading IconResourceName, TabsCount, Name, IsResultsEmpty, Results, SelectedResults,
 * RemoveFromResultCommand and IsLast. Brushes and converters come from static resources looked up
 * through the service provider given to Build_12. That same provider is passed on to Build_13,
 * which builds each list item.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Editor.View.Behaviors;

namespace Pelberia.Editor.View.Dialogs {
    
    
    /// <summary>
    /// SelectTagDefinitionsDialog
    /// </summary>
    public partial class SelectTagDefinitionsDialog : global::Pelberia.Editor.View.Dialogs.DialogBase {
        private partial class XamlClosure_47 {
            /// <summary>
            /// Returns a four-row Grid holding header, hint, result list and separator, typed as
            /// object, so callers must cast it to use it as a control.
            /// </summary>
            public static object Build_12(IServiceProvider b) {
                // Each call creates a new StaticResourceExtension for the key and resolves it
                // through b; the casts at the call sites throw if a resource has a different type.
                object Resource(string key) => new StaticResourceExtension(key).ProvideValue(b);

                var root = new Grid();
                // Only the third row is star-sized, so the result list takes all leftover height
                // while the other rows size to their content.
                root.RowDefinitions = new RowDefinitions {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(1D, GridUnitType.Star),
                    new RowDefinition(GridLength.Auto),
                };

                // Header: optional icon followed by the category name
                var headerPanel = new StackPanel();
                // No Grid.SetRow call is made for the header, so it stays in the default row 0.
                root.Children.Add(headerPanel);
                headerPanel.Margin = new Thickness(10D, 10D, 10D, 5D);
                headerPanel.Orientation = Orientation.Horizontal;
                headerPanel.Spacing = 5D;

                var iconBox = new Viewbox();
                headerPanel.Children.Add(iconBox);
                iconBox.Width = 16D;
                iconBox.Height = 16D;
                // Icon visibility follows IconResourceName through the ValueNotNullToBoolConverter
                // resource.
                iconBox.Bind(Visual.IsVisibleProperty, new Binding("IconResourceName") {
                    Converter = (IValueConverter)Resource("ValueNotNullToBoolConverter")
                });
                iconBox.Stretch = Stretch.Uniform;

                var iconPath = new Path();
                iconBox.Child = iconPath;
                // The path geometry is produced from IconResourceName by the
                // StringToDynamicResourceConverter resource.
                iconPath.Bind(Path.DataProperty, new Binding("IconResourceName") {
                    Converter = (IValueConverter)Resource("StringToDynamicResourceConverter")
                });
                iconPath.Fill = (IBrush)Resource("P9T1");
                // With hit testing off, pointer input on the icon reaches the elements beneath it.
                iconPath.IsHitTestVisible = false;

                var titleText = new TextBlock();
                headerPanel.Children.Add(titleText);
                titleText.VerticalAlignment = VerticalAlignment.Center;
                titleText.Foreground = (IBrush)Resource("P9T1");
                // Title visibility comes from comparing TabsCount with the IntOne resource through
                // NotMatchingObjectToBoolConverter.
                titleText.Bind(Visual.IsVisibleProperty, new Binding("TabsCount") {
                    Converter = (IValueConverter)Resource("NotMatchingObjectToBoolConverter"),
                    ConverterParameter = Resource("IntOne")
                });
                // The format appends a colon, so a Name of "Colors" shows as "Colors:".
                titleText.Bind(TextBlock.TextProperty, new Binding("Name") {
                    StringFormat = "{0}:"
                });

                // Hint shown while nothing is selected
                var noneText = new TextBlock();
                root.Children.Add(noneText);
                Grid.SetRow(noneText, 1);
                noneText.Margin = new Thickness(10D, 14D, 10D, 2D);
                noneText.FontStyle = FontStyle.Italic;
                noneText.Foreground = new ImmutableSolidColorBrush(4286611584U);
                // The hint's visibility is bound directly to the boolean IsResultsEmpty, with no
                // converter.
                noneText.Bind(Visual.IsVisibleProperty, new Binding("IsResultsEmpty"));
                noneText.Text = "(None)";

                // Selected tag definitions
                var resultsList = new ListBox();
                root.Children.Add(resultsList);
                resultsList.Classes.Add("ItemsListBoxStyle");
                resultsList.Classes.Add("ListBoxGridStyle");
                resultsList.Classes.Add("NoSelection");
                Grid.SetRow(resultsList, 2);
                resultsList.Margin = new Thickness(2D, 2D, 2D, 2D);
                resultsList.BorderThickness = new Thickness(0D, 0D, 0D, 0D);
                resultsList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Results"));
                // Both scroll bars are disabled, so the list is laid out at its full content
                // height, and its width is constrained to the available space.
                ScrollViewer.SetHorizontalScrollBarVisibility(resultsList, ScrollBarVisibility.Disabled);
                ScrollViewer.SetVerticalScrollBarVisibility(resultsList, ScrollBarVisibility.Disabled);
                // SelectedItems is bound to SelectedResults even though SelectionMode is Single.
                resultsList.Bind(ListBox.SelectedItemsProperty, new Binding("SelectedResults"));
                resultsList.SelectionMode = SelectionMode.Single;

                // A double tap on an element runs RemoveFromResultCommand, passing that element's
                // own data context (the tapped item) as the parameter.
                var doubleTappedBehavior = new InvokeCommandOnElementDoubleTappedBehavior();
                doubleTappedBehavior.Bind(InvokeCommandOnElementDoubleTappedBehavior.CommandProperty, new Binding("RemoveFromResultCommand"));
                doubleTappedBehavior.UseSourceDataContextForCommandParameter = true;
                Interaction.GetBehaviors(resultsList).Add(doubleTappedBehavior);

                // The Delete key runs the same command with the same parameter rule, so both
                // gestures lead to one removal path.
                var keyDownBehavior = new InvokeCommandOnElementKeyDownTappedBehavior();
                keyDownBehavior.Key = Key.Delete;
                keyDownBehavior.Bind(InvokeCommandOnElementKeyDownTappedBehavior.CommandProperty, new Binding("RemoveFromResultCommand"));
                keyDownBehavior.UseSourceDataContextForCommandParameter = true;
                Interaction.GetBehaviors(resultsList).Add(keyDownBehavior);

                // Every TagDefinitionViewModel item is built by Build_13 with the outer provider
                // b; the item and scope arguments are not used.
                resultsList.DataTemplates.Add(new FuncDataTemplate<TagDefinitionViewModel>(
                    (item, scope) => (Control)Build_13(b)));

                // Separator between categories
                var separator = new Rectangle();
                root.Children.Add(separator);
                Grid.SetRow(separator, 3);
                separator.Height = 1D;
                separator.Margin = new Thickness(10D, 5D, 10D, 10D);
                separator.HorizontalAlignment = HorizontalAlignment.Stretch;
                separator.VerticalAlignment = VerticalAlignment.Center;
                separator.Fill = (IBrush)Resource("P6");
                // The "!" prefix negates IsLast, hiding the separator in the last category so no
                // line trails the final section.
                separator.Bind(Visual.IsVisibleProperty, new Binding("!IsLast"));

                return root;
            }
        }
    }
}

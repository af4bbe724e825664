/*
 * Builds the control trees for two data templates in the import dialog: a file row with a
 * "playing" marker, an error marker, the file name and a remove button, and a cell showing an
 * import action as text. Both builders resolve named geometries, brushes and converters through
 * the given service provider, so they must run where those static resources can be found. Each
 * call creates new controls. Bindings with no element name, ancestor or relative path read from
 * the data context the template is applied to.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class CreateImportEditDialog : DialogBase
    {
        private partial class XamlClosure_13
        {
            /// <summary>
            /// Four grid columns: the two Auto columns hold the icons, the star column gives the
            /// file name all remaining width, and the last Auto column holds the remove button.
            /// </summary>
            public static object Build_16(IServiceProvider serviceProvider)
            {
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto")
                };

                var playingIcon = new Path
                {
                    Width = 15d,
                    Height = 15d,
                    Margin = new Thickness(0d, 0d, 5d, 0d),
                    Data = (Geometry)new StaticResourceExtension("VideoPlaying").ProvideValue(serviceProvider),
                    Fill = (IBrush)new StaticResourceExtension("ButtonForegroundColor").ProvideValue(serviceProvider),
                    IsHitTestVisible = false
                };
                playingIcon.Classes.Add("JumpInWhenVisible");
                // The icon shows only when both inner values are true: the row item equals
                // FilesGridView's selected item, and the item has no error. For example, a
                // selected item with HasError true yields (true, false), so the icon stays hidden.
                playingIcon.Bind(Visual.IsVisibleProperty, new MultiBinding
                {
                    Converter = (IMultiValueConverter)new StaticResourceExtension("BooleanAndConverter").ProvideValue(serviceProvider),
                    Bindings =
                    {
                        new MultiBinding
                        {
                            // The path-less Binding() supplies the whole row item, which the
                            // equality converter compares with the grid's current selection.
                            Converter = (IMultiValueConverter)new StaticResourceExtension("EqualityToBoolMultiConverter").ProvideValue(serviceProvider),
                            Bindings =
                            {
                                new Binding(),
                                new ReflectionBindingExtension("SelectedItem")
                                {
                                    ElementName = "FilesGridView"
                                }.ProvideValue(serviceProvider)
                            }
                        },
                        new Binding("!HasError")
                    }
                });
                grid.Children.Add(playingIcon);

                var statePanel = new Panel
                {
                    Background = new ImmutableSolidColorBrush(0x00FFFFFFu)
                };
                // The panel sits in column 1, and hovering it shows the item's FilePath as a
                // tooltip.
                Grid.SetColumn(statePanel, 1);
                statePanel.Bind(ToolTip.TipProperty, new Binding("FilePath"));

                var errorIcon = new Path
                {
                    Width = 16d,
                    Height = 16d,
                    Margin = new Thickness(0d, 0d, 5d, 0d),
                    Data = (Geometry)new StaticResourceExtension("ErrorIndicator").ProvideValue(serviceProvider),
                    Fill = (IBrush)new StaticResourceExtension("ErrorColor").ProvideValue(serviceProvider)
                };
                // The fallback value is used when HasError cannot be resolved on the current data
                // context.
                errorIcon.Bind(Visual.IsVisibleProperty, new Binding("HasError")
                {
                    FallbackValue = "False"
                });
                statePanel.Children.Add(errorIcon);
                grid.Children.Add(statePanel);

                var fileNameText = new TextBlock();
                Grid.SetColumn(fileNameText, 2);
                fileNameText.Bind(TextBlock.TextProperty, new Binding("FileName"));
                grid.Children.Add(fileNameText);

                var removeButton = new Button
                {
                    Width = 20d,
                    Height = 20d,
                    Margin = new Thickness(5d, 0d, 0d, 0d),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                Grid.SetColumn(removeButton, 3);
                // The command comes from the data context of the nearest GridView ancestor, not
                // from the row item. The row item itself is bound as the parameter, so the command
                // receives the file to remove.
                removeButton.Bind(Button.CommandProperty,
                    new ReflectionBindingExtension("$parent[GridView].DataContext.RemoveFileViewModelCommand").ProvideValue(serviceProvider));
                removeButton.Bind(Button.CommandParameterProperty, new Binding());
                // The button is visible only while the pointer is over the DataGridRow that
                // contains this template.
                removeButton.Bind(Visual.IsVisibleProperty, new Binding("IsPointerOver")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                    {
                        AncestorType = typeof(DataGridRow)
                    }
                });
                ToolTip.SetTip(removeButton, "Remove");

                var removeIcon = new Path
                {
                    Data = (Geometry)new StaticResourceExtension("GenericRemove").ProvideValue(serviceProvider),
                    Fill = (IBrush)new StaticResourceExtension("P5").ProvideValue(serviceProvider)
                };
                // The icon is drawn on a 24×24 canvas, and the Viewbox scales it to fit the 20×20
                // button.
                var canvas = new Canvas
                {
                    Width = 24d,
                    Height = 24d
                };
                canvas.Children.Add(removeIcon);
                removeButton.Content = new Viewbox
                {
                    Child = canvas
                };
                grid.Children.Add(removeButton);

                return grid;
            }

            /// <summary>
            /// The binding has no path, so the converter receives the cell's entire data context,
            /// which is expected to be the import action value itself.
            /// </summary>
            public static object Build_17(IServiceProvider serviceProvider)
            {
                var textBlock = new TextBlock();
                textBlock.Bind(TextBlock.TextProperty, new Binding
                {
                    Converter = (IValueConverter)new StaticResourceExtension("ImportActionEnumToStringConverter").ProvideValue(serviceProvider)
                });
                return textBlock;
            }
        }
    }
}

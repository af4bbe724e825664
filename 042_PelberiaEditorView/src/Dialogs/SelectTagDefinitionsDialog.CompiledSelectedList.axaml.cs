/*
 * Builds a two-row Avalonia layout in code: a header showing the selected count, and below it a
 * bordered, scrolling list of result groups. Build_30 creates the controls, binds them to the
 * inherited data context, and fetches brushes and the item template through ProvideResource, which
 * resolves them from the given service provider.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Pelberia.Editor.Infrastructure.Mvvm;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class SelectTagDefinitionsDialog : DialogBase
    {
        private partial class XamlClosure_47
        {
            public static object Build_30(System.IServiceProvider serviceProvider)
            {
                // The Auto row fits the header text, and the Star row gives the list all the
                // remaining height.
                var grid = new Grid
                {
                    RowDefinitions = new RowDefinitions
                    {
                        new RowDefinition(new GridLength(0d, GridUnitType.Auto)),
                        new RowDefinition(new GridLength(1d, GridUnitType.Star))
                    }
                };

                var selectedText = new TextBlock
                {
                    Margin = new Thickness(2d, 2d, 2d, 2d)
                };
                grid.Children.Add(selectedText);
                // With TotalItemsSelected equal to 3, the header shows "Selected (3)".
                selectedText.Bind(TextBlock.TextProperty, new Binding("TotalItemsSelected")
                {
                    StringFormat = "Selected ({0})"
                });

                var border = new Border();
                grid.Children.Add(border);
                // Without this call the border stays in row 0 and overlaps the header.
                Grid.SetRow(border, 1);
                // If a resource is not a brush, the "as" cast leaves the property null.
                border.Background = ProvideResource(serviceProvider, "P10") as IBrush;
                border.BorderBrush = ProvideResource(serviceProvider, "P6") as IBrush;
                border.BorderThickness = new Thickness(1d, 1d, 1d, 1d);

                var scrollViewer = new ScrollViewer();
                border.Child = scrollViewer;

                var itemsControl = new ItemsControl();
                scrollViewer.Content = itemsControl;
                itemsControl.ItemTemplate = ProvideResource(serviceProvider, "ResultTabItemTemplate") as IDataTemplate;
                itemsControl.Bind(ItemsControl.ItemsSourceProperty, new Binding("TabsResultGroups"));

                return grid;
            }

            private static object ProvideResource(System.IServiceProvider serviceProvider, string key)
            {
                // A static resource is looked up once when this runs, so later changes to it are
                // not picked up.
                return new StaticResourceExtension(key).ProvideValue(serviceProvider);
            }
        }
    }
}

using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Pelberia.Controls;

namespace Pelberia.VideoExpress.App
{
    public partial class AvaloniaApp : Application
    {
        private class XamlClosure_9
        {
            public static object Build(IServiceProvider serviceProvider)
            {
                var nameScope = serviceProvider?.GetService(typeof(INameScope)) as INameScope;
                var comboBackground = Application.Current?.FindResource("comboBackground") as IBrush;

                var root = new Border();
                BindTo(root, Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                BindTo(root, Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                BindTo(root, Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));

                var grid = new Grid();
                root.Child = grid;
                var columns = new ColumnDefinitions();
                columns.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
                columns.Add(new ColumnDefinition(new GridLength(0, GridUnitType.Auto)));
                columns.Add(new ColumnDefinition(new GridLength(0, GridUnitType.Auto)));
                grid.ColumnDefinitions = columns;

                // Current selection
                var selection = new ContentControl();
                grid.Children.Add(selection);
                BindTo(selection, ContentControl.ContentProperty, new TemplateBinding(ComboBox.SelectionBoxItemProperty));
                BindTo(selection, ContentControl.ContentTemplateProperty, new TemplateBinding(ItemsControl.ItemTemplateProperty));
                BindTo(selection, Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                BindTo(selection, Layoutable.HorizontalAlignmentProperty, new TemplateBinding(Layoutable.HorizontalAlignmentProperty));
                BindTo(selection, Layoutable.VerticalAlignmentProperty, new TemplateBinding(Layoutable.VerticalAlignmentProperty));
                selection.HorizontalContentAlignment = HorizontalAlignment.Left;
                selection.VerticalContentAlignment = VerticalAlignment.Center;
                BindTo(selection, Visual.IsVisibleProperty, new Binding("!IsSearchVisible")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
                });

                // Watermark shown while nothing is selected
                var watermark = new TextBlock();
                grid.Children.Add(watermark);
                watermark.Name = "watermark";
                nameScope?.Register("watermark", watermark);
                BindTo(watermark, TextBlock.TextProperty, new TemplateBinding(WatermarkDropDown.WatermarkProperty));
                BindTo(watermark, Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                watermark.VerticalAlignment = VerticalAlignment.Center;
                watermark.HorizontalAlignment = HorizontalAlignment.Left;
                BindTo(watermark, Visual.IsVisibleProperty, new TemplateBinding(SelectingItemsControl.SelectedItemProperty)
                {
                    Mode = BindingMode.OneWay,
                    Converter = WatermarkDropDown.NullToTrueBool as IValueConverter
                });
                watermark.Opacity = 0.5;

                // Search box
                var search = new TextBox();
                grid.Children.Add(search);
                BindTo(search, TextBox.TextProperty, new TemplateBinding(SearchDropDown.TextProperty) { Mode = BindingMode.TwoWay });
                search.Name = "PART_Search";
                nameScope?.Register("PART_Search", search);
                BindTo(search, Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
                search.BorderThickness = new Thickness(0, 0, 0, 0);
                search.Padding = new Thickness(0, 0, 0, 0);
                search.VerticalAlignment = VerticalAlignment.Center;
                search.HorizontalAlignment = HorizontalAlignment.Stretch;
                search.AcceptsReturn = false;
                object typeToSearch = Pelberia.VideoExpress.Core.Resources.Master.TypeToSearch;
                if (typeToSearch is IBinding typeToSearchBinding)
                {
                    BindTo(search, TextBox.WatermarkProperty, typeToSearchBinding);
                }
                else if (typeToSearch is string typeToSearchText)
                {
                    search.Watermark = typeToSearchText;
                }
                else if (!(typeToSearch is UnsetValueType))
                {
                    throw new InvalidCastException();
                }
                BindTo(search, Visual.IsVisibleProperty, new TemplateBinding(SearchDropDown.IsSearchVisibleProperty));
                BindTo(search, TemplatedControl.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
                BindTo(search, TemplatedControl.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty));

                // Loading indicator
                var loading = new TextBlock();
                grid.Children.Add(loading);
                Grid.SetColumn(loading, 1);
                loading.Text = "...";
                loading.VerticalAlignment = VerticalAlignment.Center;
                loading.HorizontalAlignment = HorizontalAlignment.Left;
                BindTo(loading, Visual.IsVisibleProperty, new TemplateBinding(WatermarkDropDown.IsLoadingProperty));

                // Drop-down arrow
                var toggle = new ToggleButton();
                grid.Children.Add(toggle);
                toggle.Name = "toggle";
                nameScope?.Register("toggle", toggle);
                toggle.BorderThickness = new Thickness(0, 0, 0, 0);
                toggle.Background = Brush.Parse("Transparent");
                toggle.ClickMode = ClickMode.Press;
                toggle.Focusable = false;
                BindTo(toggle, ToggleButton.IsCheckedProperty, new TemplateBinding(ComboBox.IsDropDownOpenProperty) { Mode = BindingMode.TwoWay });
                toggle.IsHitTestVisible = false;
                Grid.SetColumn(toggle, 2);

                var arrow = new Avalonia.Controls.Shapes.Path();
                toggle.Content = arrow;
                BindTo(arrow, Shape.FillProperty, new TemplateBinding(TemplatedControl.ForegroundProperty));
                arrow.Width = 8;
                arrow.Height = 4;
                arrow.Stretch = Stretch.Uniform;
                arrow.HorizontalAlignment = HorizontalAlignment.Center;
                arrow.VerticalAlignment = VerticalAlignment.Center;
                arrow.Data = Geometry.Parse("F1 M 301.14,-189.041L 311.57,-189.041L 306.355,-182.942L 301.14,-189.041 Z");

                // Items popup
                var popup = new Popup();
                grid.Children.Add(popup);
                popup.Name = "PART_Popup";
                nameScope?.Register("PART_Popup", popup);
                BindTo(popup, Popup.IsOpenProperty, new TemplateBinding(ComboBox.IsDropDownOpenProperty) { Mode = BindingMode.TwoWay });
                BindTo(popup, Layoutable.MinWidthProperty, new Binding("Bounds.Width")
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
                });
                BindTo(popup, Popup.PlacementTargetProperty, new TemplateBinding());
                popup.IsLightDismissEnabled = true;

                var popupBorder = new Border();
                popup.Child = popupBorder;
                BindTo(popupBorder, Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
                BindTo(popupBorder, Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
                if (comboBackground != null)
                {
                    popupBorder.Background = comboBackground;
                }

                var layerManager = new VisualLayerManager();
                popupBorder.Child = layerManager;
                layerManager.IsPopup = true;
                layerManager.Margin = new Thickness(-1, -1, 0, 0);

                var scrollViewer = new ScrollViewer();
                layerManager.Child = scrollViewer;
                if (comboBackground != null)
                {
                    scrollViewer.Background = comboBackground;
                }

                var itemsPresenter = new ItemsPresenter();
                scrollViewer.Content = itemsPresenter;
                itemsPresenter.Name = "PART_ItemsPresenter";
                nameScope?.Register("PART_ItemsPresenter", itemsPresenter);
                BindTo(itemsPresenter, ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty));
                itemsPresenter.MaxHeight = 600;

                return root;
            }

            private static void BindTo(AvaloniaObject target, AvaloniaProperty property, IBinding binding)
            {
                AvaloniaObjectExtensions.Bind(target, property, binding);
            }
        }
    }
}

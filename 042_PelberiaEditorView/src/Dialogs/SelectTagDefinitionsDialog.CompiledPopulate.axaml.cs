/*
 * Builds the whole visual setup of the tag definition selection dialog in code: window sizing,
 * lazily created converters and templates, styles, and a three-column grid with a tab control on
 * the left and a summary area on the right. Resources are registered first so that the style
 * setters and controls built later can look them up on the dialog. Every control is wrapped in a
 * BeginInit/EndInit pair. Named controls go into one NameScope, which is attached to the dialog
 * and completed only at the very end.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Avalonia.Xaml.Interactivity;
using Pelberia.Editor.ViewModel.Dialogs;
using ImageButton = Pelberia.Themes.Avalonia.Controls.ImageButton;

namespace Pelberia.Editor.View.Dialogs
{
    public partial class SelectTagDefinitionsDialog : DialogBase
    {
        private static void Populate(IServiceProvider serviceProvider, SelectTagDefinitionsDialog dialog)
        {
            // The scope collects each named control as it is created. It is attached to the dialog
            // only after the whole tree exists.
            var nameScope = new NameScope();
            dialog.BeginInit();

            // Width, MinWidth and MaxWidth are bound to the DataContext, so the view model decides
            // them. Height and MinHeight are fixed here.
            dialog.Bind(WidthProperty, new Binding("Width"));
            dialog.Height = 733D;
            dialog.Bind(MinWidthProperty, new Binding("MinWidth"));
            dialog.MinHeight = 490D;
            dialog.Bind(MaxWidthProperty, new Binding("MaxWidth"));
            dialog.CanResize = true;
            // Manual sizing keeps the window from shrinking or growing to fit its content, so the
            // bound and fixed sizes stay in force while the user resizes.
            dialog.SizeToContent = SizeToContent.Manual;

            var resources = (ResourceDictionary)dialog.Resources;
            // Each deferred entry runs its factory only when the key is first looked up, so unused
            // converters and templates are never built. All factories share the same
            // serviceProvider.
            resources.AddDeferred("StringToDynamicResourceConverter", _ => XamlClosure_47.Build_1(serviceProvider));
            resources.AddDeferred("SelectionDialogTagDefinitionMarginByLevelConverter", _ => XamlClosure_47.Build_2(serviceProvider));
            resources.AddDeferred("SelectionDialogItemDisplayNameConverter", _ => XamlClosure_47.Build_3(serviceProvider));
            resources.AddDeferred("SelectionDialogItemFontStyleConverter", _ => XamlClosure_47.Build_4(serviceProvider));
            resources.AddDeferred("SelectionDialogItemIsSelectedConverter", _ => XamlClosure_47.Build_5(serviceProvider));
            resources.AddDeferred("BoolToFontStyleConverter", _ => XamlClosure_47.Build_6(serviceProvider));
            resources.AddDeferred("NotMatchingObjectToBoolConverter", _ => XamlClosure_47.Build_7(serviceProvider));
            resources.AddDeferred("CommonToAvaloniaSelectionModeConverter", _ => XamlClosure_47.Build_8(serviceProvider));
            // A boxed int rather than text, used later as the converter parameter that is compared
            // against Tabs.Count.
            resources.Add("IntOne", 1);
            resources.AddDeferred("ValueGreaterThanParameterToBoolConverter", _ => XamlClosure_47.Build_9(serviceProvider));
            resources.AddDeferred("IsCheckedToForegroundConverter", _ => XamlClosure_47.Build_10(serviceProvider));
            resources.AddDeferred("ResultTabItemTemplate", _ => XamlClosure_47.Build_11(serviceProvider));
            resources.AddDeferred("ContentTemplate", _ => XamlClosure_47.Build_14(serviceProvider));
            resources.AddDeferred("TagDefinitionItemTemplate", _ => XamlClosure_47.Build_16(serviceProvider));
            resources.AddDeferred("HierarchyGroupItemTemplate", _ => XamlClosure_47.Build_18(serviceProvider));
            resources.AddDeferred("HierarchyGroupHeaderTemplate", _ => XamlClosure_47.Build_20(serviceProvider));

            // These styles must be added after the resources above, because several setters call
            // FindResource for converters registered there. Values fetched with FindResource are
            // captured once, at this point.
            var styles = dialog.Styles;
            styles.Add(new Style(x => x.OfType<TextBlock>().Class("Visible"))
            {
                Setters = { new Setter(IsVisibleProperty, true) }
            });
            styles.Add(new Style(x => x.OfType<TextBlock>().Class("NotVisible"))
            {
                Setters = { new Setter(IsVisibleProperty, false) }
            });
            styles.Add(new Style(x => x.OfType<CheckBox>().Class("Unselectable"))
            {
                Setters = { new Setter(IsVisibleProperty, false) }
            });
            // Unlike the FindResource setters, these DynamicResourceExtension values are resolved
            // through the resource system rather than copied once here.
            styles.Add(new Style(x => x.OfType<TextBlock>().Class("UnselectableTagText"))
            {
                Setters =
                {
                    new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("P7T2")),
                    new Setter(TextBlock.FontWeightProperty, new DynamicResourceExtension("H3Weight")),
                    new Setter(TextBlock.FontSizeProperty, new DynamicResourceExtension("H3Size")),
                }
            });
            styles.Add(new Style(x => x.OfType<ScrollBar>())
            {
                Setters = { new Setter(TemplatedControl.BackgroundProperty, dialog.FindResource("P8")) }
            });
            styles.Add(new Style(x => x.Class("CustomTabControl").Descendant().OfType<TabItem>())
            {
                Setters = { new Setter(TemplatedControl.PaddingProperty, new Thickness(8D, 8D, 8D, 8D)) }
            });
            // Targets the UniformGrid inside the tab strip part named PART_ItemsBar. Its
            // visibility follows Tabs.Count run through the converter with the integer 1, so the
            // strip's state depends on whether exactly one tab exists.
            styles.Add(new Style(x => x.OfType<TabControl>().Descendant().OfType<Grid>().Name("PART_ItemsBar").Descendant().OfType<UniformGrid>())
            {
                Setters =
                {
                    new Setter(IsVisibleProperty, new Binding("Tabs.Count")
                    {
                        Converter = (IValueConverter?)dialog.FindResource("NotMatchingObjectToBoolConverter"),
                        ConverterParameter = dialog.FindResource("IntOne"),
                    }),
                }
            });
            styles.Add(new Style(x => x.OfType<TextBlock>().Class("ItemDisplayLabelStyleChecked"))
            {
                Setters = { new Setter(TextBlock.ForegroundProperty, dialog.FindResource("EntryFieldSelectedForegroundBrush")) }
            });
            styles.Add(new Style(x => x.Is<ImageButton>().Class("ItemButtonStyle"))
            {
                Setters =
                {
                    new Setter(WidthProperty, 20D),
                    new Setter(HeightProperty, 20D),
                    new Setter(ImageButton.ImageWidthProperty, 13D),
                    new Setter(ImageButton.ImageHeightProperty, 13D),
                    new Setter(ImageButton.ImageStretchProperty, Stretch.Uniform),
                    new Setter(ImageButton.ImageForegroundProperty, dialog.FindResource("P9T2")),
                    new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center),
                    new Setter(VerticalAlignmentProperty, VerticalAlignment.Center),
                }
            });
            // Added after the base ItemButtonStyle so that, at equal priority, this hover setter
            // wins and swaps the image foreground while the pointer is over the button.
            styles.Add(new Style(x => x.Is<ImageButton>().Class("ItemButtonStyle").PropertyEquals(IsPointerOverProperty, true))
            {
                Setters = { new Setter(ImageButton.ImageForegroundProperty, dialog.FindResource("P9T1")) }
            });
            styles.Add(new Style(x => x.OfType<Grid>().Class("GridItemHolderStyle"))
            {
                Setters = { new Setter(MinHeightProperty, 20D) }
            });
            styles.Add(new Style(x => x.OfType<ListBox>().Class("ItemsListBoxStyle"))
            {
                Setters = { new Setter(VerticalAlignmentProperty, VerticalAlignment.Stretch) }
            });
            // The template predicate accepts any content, so every ToolTip under the dialog uses
            // the control built by Build_22.
            styles.Add(new Style(x => x.OfType<ToolTip>())
            {
                Setters =
                {
                    new Setter(ContentControl.ContentTemplateProperty,
                        new FuncDataTemplate(_ => true, (_, _) => (Control)XamlClosure_47.Build_22(serviceProvider))),
                }
            });
            // The three NoSelection styles act on the ListBoxItem's template ContentPresenter.
            // Focus, and selection without hover, both get the same fixed brush. The hover style
            // comes last, so a focused or selected item under the pointer still shows
            // RowActiveBackgroundBrush.
            styles.Add(new Style(x => x.Class("NoSelection").Descendant().OfType<ListBoxItem>()
                .PropertyEquals(IsFocusedProperty, true).Template().OfType<ContentPresenter>())
            {
                Setters = { new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)) }
            });
            styles.Add(new Style(x => x.Class("NoSelection").Descendant().OfType<ListBoxItem>()
                .PropertyEquals(ListBoxItem.IsSelectedProperty, true).PropertyEquals(IsPointerOverProperty, false)
                .Template().OfType<ContentPresenter>())
            {
                Setters = { new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)) }
            });
            styles.Add(new Style(x => x.Class("NoSelection").Descendant().OfType<ListBoxItem>()
                .PropertyEquals(IsPointerOverProperty, true).Template().OfType<ContentPresenter>())
            {
                Setters = { new Setter(ContentPresenter.BackgroundProperty, dialog.FindResource("RowActiveBackgroundBrush")) }
            });
            styles.Add(new Style(x => x.OfType<Button>().Class("RemoveButtonStyle"))
            {
                Setters =
                {
                    new Setter(WidthProperty, 20D),
                    new Setter(HeightProperty, 20D),
                }
            });

            var mainContentGrid = new Grid();
            mainContentGrid.BeginInit();
            dialog.Content = mainContentGrid;
            mainContentGrid.Name = "MainContentGrid";
            nameScope.Register("MainContentGrid", mainContentGrid);
            // Star columns split whatever the fixed middle 50 px leaves. For example, at 1050 px
            // total, 1000 px remain: 520 go to the left column and 480 to the right.
            mainContentGrid.ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(52D, GridUnitType.Star),
                new ColumnDefinition(50D, GridUnitType.Pixel),
                new ColumnDefinition(48D, GridUnitType.Star),
            };

            // Gets no explicit Grid position, so it sits in row 0, column 0.
            var tabControl = new TabControl();
            tabControl.BeginInit();
            mainContentGrid.Children.Add(tabControl);
            tabControl.Name = "availableItemsTabControl";
            nameScope.Register("availableItemsTabControl", tabControl);
            tabControl.Classes.Add("CustomTabControl");
            tabControl.Padding = new Thickness(0D, 0D, 0D, 0D);
            // ContentTemplate renders each tab's header. The DataTemplates added below render the
            // selected tab's body.
            tabControl.ItemTemplate = (IDataTemplate?)dialog.FindResource("ContentTemplate");
            tabControl.Bind(ItemsControl.ItemsSourceProperty, new Binding("Tabs"));
            tabControl.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedTab") { Mode = BindingMode.TwoWay });
            // Data templates are matched in the order they are added, so the
            // HierarchicalTagsSelectionTabViewModel template is tried before the general
            // ISelectionTabViewModel one. A view model matching both gets the first.
            tabControl.DataTemplates.Add(new FuncDataTemplate<HierarchicalTagsSelectionTabViewModel>(
                (_, _) => (Control)XamlClosure_47.Build_23(serviceProvider)));
            tabControl.DataTemplates.Add(new FuncDataTemplate<ISelectionTabViewModel>(
                (_, _) => (Control)XamlClosure_47.Build_25(serviceProvider)));
            // Attached as an Interactivity behavior on the tab control; its effect lives in
            // ChangePaddingOnSingleTabBehavior.
            Interaction.GetBehaviors(tabControl).Add(new ChangePaddingOnSingleTabBehavior());
            tabControl.EndInit();

            var contentControl = new ContentControl();
            contentControl.BeginInit();
            mainContentGrid.Children.Add(contentControl);
            Grid.SetRow(contentControl, 0);
            Grid.SetColumn(contentControl, 2);
            contentControl.Margin = new Thickness(0D, 0D, 0D, 2D);
            // A Binding with no path binds Content to the dialog's DataContext itself. The
            // SelectionDialogViewModel template below then decides how that object is shown in the
            // right-hand column.
            contentControl.Bind(ContentControl.ContentProperty, new Binding());
            contentControl.DataTemplates.Add(new FuncDataTemplate<SelectionDialogViewModel>(
                (_, _) => (Control)XamlClosure_47.Build_30(serviceProvider)));
            contentControl.EndInit();

            // Children are ended before their parents and the dialog last, matching the order in
            // which BeginInit was called.
            mainContentGrid.EndInit();
            dialog.EndInit();

            // Registration is finished at this point, so Complete is called only after every named
            // control has been added.
            NameScope.SetNameScope(dialog, nameScope);
            nameScope.Complete();
        }
    }
}

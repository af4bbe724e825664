/*
 * Builds the team-member selection dialog in code. It binds the window's size and info-button
 * settings to the view model, registers converters and a content template as resources, and adds
 * styles for tabs, list rows, permission radio buttons and item buttons. It then fills a
 * three-column grid with the tab control on the left and the team-members view in the right
 * column.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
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
using Avalonia.Styling;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client.Controls.Avalonia.Converters;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.View.Converters;
using Pelberia.Editor.View.Infrastructure.ValueConverters;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Controls;
using Path = Avalonia.Controls.Shapes.Path;
using InfoDialogKindDictionaryToBoolConverter = Pelberia.Client.Controls.Tagging.Converters.InfoDialogKindDictionaryToBoolConverter;
using StringToDynamicResourceConverter = Pelberia.Themes.Avalonia.ValueConverters.StringToDynamicResourceConverter;
using SelectionDialogItemIsSelectedConverter = Pelberia.Editor.View.ValueConverters.SelectionDialogItemIsSelectedConverter;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectTeamMembersDialog : DialogBase
{
    /// <summary>
    /// StaticResource resolves keys through rootInstance at the moment it is called, so the style
    /// and tab-control lookups only work because the Resources.Add calls run before them.
    /// </summary>
    private static void InitializeComponent(IServiceProvider sp, SelectTeamMembersDialog rootInstance)
    {
        object StaticResource(string key) => rootInstance.FindResource(key);

        rootInstance.Bind(Layoutable.WidthProperty, new Binding("Width"));
        rootInstance.Height = 733;
        rootInstance.Bind(Layoutable.MinWidthProperty, new Binding("MinWidth"));
        rootInstance.MinHeight = 490;
        rootInstance.Bind(Layoutable.MaxWidthProperty, new Binding("MaxWidth"));
        rootInstance.CanResize = true;
        rootInstance.Bind(CustomWindow.IsInfoButtonVisibleProperty, new Binding("InfoDialogProvider.InfoButtonVisibilities")
        {
            Converter = InfoDialogKindDictionaryToBoolConverter.Instance,
            ConverterParameter = InfoDialogKind.ShareEdit
        });
        rootInstance.Bind(CustomWindow.ShowInfoDialogCommandProperty, new Binding("InfoDialogProvider.ShowInfoDialogCommand"));
        rootInstance.ShowInfoDialogCommandParameter = InfoDialogKind.ShareEdit;
        rootInstance.SizeToContent = SizeToContent.Manual;

        rootInstance.Resources.Add("StringToDynamicResourceConverter", new StringToDynamicResourceConverter());
        rootInstance.Resources.Add("SelectionDialogItemDisplayNameConverter", new SelectionDialogItemDisplayNameConverter());
        rootInstance.Resources.Add("SelectionDialogItemFontStyleConverter", new SelectionDialogItemFontStyleConverter());
        rootInstance.Resources.Add("SelectionDialogItemIsSelectedConverter", new SelectionDialogItemIsSelectedConverter());
        rootInstance.Resources.Add("NotMatchingObjectToBoolConverter", new NotMatchingObjectToBoolConverter());
        rootInstance.Resources.Add("CommonToAvaloniaSelectionModeConverter", new CommonToAvaloniaSelectionModeConverter());
        rootInstance.Resources.Add("IntOne", 1);
        rootInstance.Resources.Add("IsCheckedToForegroundConverter", new IsCheckedToPermissionForegroundConverter());
        rootInstance.Resources.Add("MatchingEnumToBoolConverter", new MatchingEnumToBoolConverter());
        rootInstance.Resources.Add("ValueNotNullToBoolConverter", new Pelberia.Themes.Avalonia.ValueConverters.ValueNotNullToBoolConverter());
        rootInstance.Resources.Add("ContentTemplate", new FuncDataTemplate<ISelectionTabViewModel>(
            (_, _) => new ContentControl { Content = new SelectionDialogContentView(rootInstance.BuildTeamMemberItem, rootInstance.BuildGroupsButton) },
            supportsRecycling: false));

        rootInstance.Styles.Add(new Style(x => x.OfType<TextBlock>().Class("Visible"))
        {
            Setters = { new Setter(Visual.IsVisibleProperty, true) }
        });
        rootInstance.Styles.Add(new Style(x => x.OfType<TextBlock>().Class("NotVisible"))
        {
            Setters = { new Setter(Visual.IsVisibleProperty, false) }
        });
        rootInstance.Styles.Add(new Style(x => x.OfType<CheckBox>().Class("Unselectable"))
        {
            Setters = { new Setter(Visual.IsVisibleProperty, false) }
        });
        rootInstance.Styles.Add(new Style(x => x.OfType<TextBlock>().Class("UnselectableTagText"))
        {
            Setters =
            {
                new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("P7T2")),
                new Setter(TextBlock.FontWeightProperty, new DynamicResourceExtension("H3Weight")),
                new Setter(TextBlock.FontSizeProperty, new DynamicResourceExtension("H3Size"))
            }
        });
        rootInstance.Styles.Add(new Style(x => x.OfType<ScrollBar>())
        {
            Setters = { new Setter(TemplatedControl.BackgroundProperty, StaticResource("P8")) }
        });
        rootInstance.Styles.Add(new Style(x => x.Class("CustomTabControl").Descendant().OfType<TabItem>())
        {
            Setters = { new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 8, 8, 8)) }
        });
        rootInstance.Styles.Add(new Style(x => x.OfType<TabControl>().Class("CustomTabControl").Template().OfType<ItemsPresenter>().Name("PART_ItemsPresenter"))
        {
            Setters =
            {
                new Setter(Visual.IsVisibleProperty, new Binding("Tabs.Count")
                {
                    Converter = (IValueConverter)StaticResource("NotMatchingObjectToBoolConverter"),
                    ConverterParameter = StaticResource("IntOne")
                })
            }
        });
        rootInstance.Styles.Add(new Style(x => x.OfType<TextBlock>().Class("ItemDisplayLabelStyleChecked"))
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, StaticResource("EntryFieldSelectedForegroundBrush")) }
        });
        rootInstance.Styles.Add(new Style(x => x.Is<ImageButton>().Class("ItemButtonStyle"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 20.0),
                new Setter(Layoutable.HeightProperty, 20.0),
                new Setter(ImageButton.ImageWidthProperty, 13.0),
                new Setter(ImageButton.ImageHeightProperty, 13.0),
                new Setter(ImageButton.ImageStretchProperty, Stretch.Uniform),
                new Setter(ImageButton.ImageForegroundProperty, StaticResource("P9T2")),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)
            }
        });
        rootInstance.Styles.Add(new Style(x => x.Is<ImageButton>().Class("ItemButtonStyle").PropertyEquals(InputElement.IsPointerOverProperty, true))
        {
            Setters = { new Setter(ImageButton.ImageForegroundProperty, StaticResource("P9T1")) }
        });
        rootInstance.Styles.Add(new Style(x => x.OfType<Border>().Class("SharePermissionToggle"))
        {
            Setters =
            {
                new Setter(Layoutable.HeightProperty, 22.0),
                new Setter(Layoutable.MarginProperty, new Thickness(0, 0, 5, 0)),
                new Setter(Border.BorderBrushProperty, StaticResource("P6")),
                new Setter(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1)),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(5, 5, 5, 5)),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)
            }
        });
        rootInstance.Styles.Add(new Style(x => x.Is<ImageRadioButton>().Class("SharePermission"))
        {
            Setters =
            {
                new Setter(Layoutable.MinWidthProperty, 28.0),
                new Setter(Layoutable.HeightProperty, 20.0),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0, 0, 0, 0)),
                new Setter(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFF)),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0, 0, 0, 0)),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top),
                new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<ImageRadioButton>((button, scope) => new Border
                {
                    [!Border.BackgroundProperty] = button[!TemplatedControl.BackgroundProperty],
                    [!Border.PaddingProperty] = button[!TemplatedControl.PaddingProperty],
                    Child = new Path
                    {
                        Name = "image",
                        [!Path.DataProperty] = button[!ImageRadioButton.DataProperty]
                    }.RegisterInNameScope(scope)
                }))
            }
        });
        rootInstance.Styles.Add(new Style(x => x.Is<ImageRadioButton>().Class("SharePermission").Template().OfType<Path>().Name("image"))
        {
            Setters =
            {
                new Setter(Layoutable.HeightProperty, 12.0),
                new Setter(Layoutable.WidthProperty, 12.0),
                new Setter(Shape.StretchProperty, Stretch.Uniform),
                new Setter(Shape.FillProperty, new ImmutableSolidColorBrush(0xFF808080))
            }
        });
        rootInstance.Styles.Add(new Style(x => x.Is<ImageRadioButton>().Class("SharePermission").Class(":pointerover").Template().OfType<Path>().Name("image"))
        {
            Setters = { new Setter(Shape.FillProperty, StaticResource("H7")) }
        });
        rootInstance.Styles.Add(new Style(x => x.Is<ImageRadioButton>().Class("SharePermission").Class(":checked").Template().OfType<Path>().Name("image"))
        {
            Setters = { new Setter(Shape.FillProperty, StaticResource("H6")) }
        });
        rootInstance.Styles.Add(new Style(x => x.Is<ImageRadioButton>().Class("SharePermission").Class("Viewer"))
        {
            Setters = { new Setter(ImageRadioButton.DataProperty, StaticResource("ShareForViewers")) }
        });
        rootInstance.Styles.Add(new Style(x => x.Is<ImageRadioButton>().Class("SharePermission").Class("Viewer").Class(":checked"))
        {
            Setters = { new Setter(ImageRadioButton.DataProperty, StaticResource("ShareForViewersFilled")) }
        });
        rootInstance.Styles.Add(new Style(x => x.Is<ImageRadioButton>().Class("SharePermission").Class("Editor"))
        {
            Setters = { new Setter(ImageRadioButton.DataProperty, StaticResource("ShareForEditors")) }
        });
        rootInstance.Styles.Add(new Style(x => x.Is<ImageRadioButton>().Class("SharePermission").Class("Editor").Class(":checked"))
        {
            Setters = { new Setter(ImageRadioButton.DataProperty, StaticResource("ShareForEditorsFilled")) }
        });
        rootInstance.Styles.Add(new Style(x => x.OfType<Grid>().Class("GridItemHolderStyle"))
        {
            Setters = { new Setter(Layoutable.MinHeightProperty, 20.0) }
        });
        rootInstance.Styles.Add(new Style(x => x.OfType<ListBox>().Class("ItemsListBoxStyle"))
        {
            Setters = { new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top) }
        });
        rootInstance.Styles.Add(new Style(x => x.OfType<ToolTip>())
        {
            Setters =
            {
                new Setter(ContentControl.ContentTemplateProperty, new FuncDataTemplate<object>((_, _) => new ContentPresenter
                {
                    [!ContentPresenter.ContentProperty] = new Binding("Content")
                }))
            }
        });
        rootInstance.Styles.Add(new Style(x => x.Class("NoSelection").Descendant().OfType<ListBoxItem>().PropertyEquals(InputElement.IsFocusedProperty, true).Template().OfType<ContentPresenter>())
        {
            Setters = { new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFF)) }
        });
        rootInstance.Styles.Add(new Style(x => x.Class("NoSelection").Descendant().OfType<ListBoxItem>().PropertyEquals(ListBoxItem.IsSelectedProperty, true).Template().OfType<ContentPresenter>())
        {
            Setters = { new Setter(ContentPresenter.BackgroundProperty, StaticResource("RowActiveBackgroundBrush")) }
        });
        rootInstance.Styles.Add(new Style(x => x.Class("NoSelection").Descendant().OfType<ListBoxItem>().PropertyEquals(InputElement.IsPointerOverProperty, true).Template().OfType<ContentPresenter>())
        {
            Setters = { new Setter(ContentPresenter.BackgroundProperty, StaticResource("RowActiveBackgroundBrush")) }
        });
        rootInstance.Styles.Add(new Style(x => x.OfType<Button>().Class("RemoveButtonStyle"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 20.0),
                new Setter(Layoutable.HeightProperty, 20.0)
            }
        });

        var mainContentGrid = new Grid
        {
            Name = "MainContentGrid",
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(52.0, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(50.0, GridUnitType.Pixel)),
                new ColumnDefinition(new GridLength(48.0, GridUnitType.Star))
            }
        };
        rootInstance.Content = mainContentGrid;

        var tabControl = new TabControl
        {
            Classes = { "CustomTabControl" },
            Padding = new Thickness(0, 0, 0, 0),
            ContentTemplate = (IDataTemplate)StaticResource("ContentTemplate"),
            ItemTemplate = rootInstance.CreateTabHeaderTemplate(),
            [!ItemsControl.ItemsSourceProperty] = new Binding("Tabs"),
            [!SelectingItemsControl.SelectedItemProperty] = new Binding("SelectedTab") { Mode = BindingMode.TwoWay }
        };
        tabControl.DataTemplates.Add(new FuncDataTemplate<ISelectionTabViewModel>((_, _) => new SelectionDialogContentView(rootInstance.BuildTeamMemberItem, rootInstance.BuildGroupsButton)));
        Interaction.GetBehaviors(tabControl).Add(new ChangePaddingOnSingleTabBehavior());
        mainContentGrid.Children.Add(tabControl);

        var teamMembersContent = new ContentControl
        {
            Margin = new Thickness(0, 0, 0, 2),
            [!ContentControl.ContentProperty] = new Binding()
        };
        Grid.SetRow(teamMembersContent, 0);
        Grid.SetColumn(teamMembersContent, 2);
        teamMembersContent.DataTemplates.Add(new FuncDataTemplate<SelectTeamMembersDialogViewModel>(
            (_, _) => new Pelberia.Editor.View.Selection.Controls.Selection.SelectTeamMembersView()));
        mainContentGrid.Children.Add(teamMembersContent);

        var nameScope = new NameScope();
        nameScope.Register("MainContentGrid", mainContentGrid);
        NameScope.SetNameScope(rootInstance, nameScope);
        nameScope.Complete();
    }
}

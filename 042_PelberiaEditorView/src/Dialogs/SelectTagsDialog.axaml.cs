/*
 * Builds a resizable selection dialog entirely in code, with no XAML markup. The dialog has a tab
 * control of available items on the left and a type-templated panel on the right. Every binding
 * resolves against the view model assigned as DataContext, and the dialog's size limits come from
 * that view model as well. Resources are registered before styles and controls because both look
 * converters, templates and brushes up by key while they are being built. Named elements go into a
 * private name scope, which is attached and completed only after the whole tree exists.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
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
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectionDialog : DialogBase
{

    public SelectionDialog()
    {
        InitializeLayout();
        this.Height = 733;
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the layout and its bindings exist before the
    /// view model is assigned; they start resolving once DataContext is set.
    /// </summary>
    public SelectionDialog(SelectionDialogViewModel viewModel) : this()
    {
        DataContext = viewModel;        
    }

    private void InitializeLayout()
    {
        var nameScope = new NameScope();

        // The root registers itself under this name, presumably so that names within this scope
        // can resolve the dialog itself.
        Name = "DialogRoot";
        nameScope.Register("DialogRoot", this);
        // Width, MinWidth and MaxWidth follow the view model, while height is fixed at 733 with a
        // minimum of 490. With Manual sizing and CanResize, the user can still drag the size
        // within these limits.
        this.Bind(Layoutable.WidthProperty, new Binding("Width"));
        Height = 733;
        this.Bind(Layoutable.MinWidthProperty, new Binding("MinWidth"));
        MinHeight = 490;
        this.Bind(Layoutable.MaxWidthProperty, new Binding("MaxWidth"));
        CanResize = true;
        SizeToContent = SizeToContent.Manual;

        // Must run before the tab control is created and before AddStyles. Both call FindResource
        // by key, and a key registered later would not be found at that moment.
        AddResources();
        AddStyles();

        // Two star columns share what remains after the fixed 50-pixel gap. For example, at 1000
        // pixels wide the left column gets 950 × 0.52 = 494 and the right column gets 456.
        var mainContentGrid = new Grid
        {
            Name = "MainContentGrid",
            ColumnDefinitions = new ColumnDefinitions("52*,50,48*")
        };
        nameScope.Register("MainContentGrid", mainContentGrid);
        Content = mainContentGrid;

        var availableItemsTabControl = new TabControl
        {
            Name = "availableItemsTabControl",
            Padding = new Thickness(0),
            ItemTemplate = (IDataTemplate)this.FindResource("ContentTemplate")
        };
        nameScope.Register("availableItemsTabControl", availableItemsTabControl);
        availableItemsTabControl.Classes.Add("CustomTabControl");
        availableItemsTabControl.Bind(ItemsControl.ItemsSourceProperty, new Binding("Tabs"));
        availableItemsTabControl.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedTab") { Mode = BindingMode.TwoWay });
        // Data templates are tried in the order they were added, and the first match wins. The
        // hierarchical tab type is therefore placed before the general interface. If it also
        // implements that interface, reversing the order would give it the plain selection
        // content.
        availableItemsTabControl.DataTemplates.Add(new FuncDataTemplate<HierarchicalTagsSelectionTabViewModel>((_, _) => CreateHierarchicalTagsTabContent()));
        availableItemsTabControl.DataTemplates.Add(new FuncDataTemplate<ISelectionTabViewModel>((_, _) => CreateSelectionTabContent()));
        // The behaviour is attached through Interaction, so it follows this tab control's lifetime
        // rather than the dialog's.
        Interaction.GetBehaviors(availableItemsTabControl).Add(new ChangePaddingOnSingleTabBehavior());
        mainContentGrid.Children.Add(availableItemsTabControl);

        var infoButton = new ImageButton
        {
            Margin = new Thickness(5, -5, 0, 5),
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top
        };
        infoButton.Classes.Add("InfoButtonStyle");
        // The grid defines no rows, so row 0 is its only row. The button shares column 2 with the
        // right panel and is held to the top-right corner by its alignment.
        Grid.SetRow(infoButton, 0);
        Grid.SetColumn(infoButton, 2);
        infoButton.Bind(Button.CommandProperty, new Binding("ShowInfoCommand"));
        // The button is shown only when the view model reports that an info dialog exists.
        infoButton.Bind(Visual.IsVisibleProperty, new Binding("HasInfoDialog"));
        mainContentGrid.Children.Add(infoButton);

        var rightPanel = new ContentControl
        {
            Margin = new Thickness(0, 0, 0, 2)
        };
        Grid.SetRow(rightPanel, 0);
        Grid.SetRowSpan(rightPanel, 2);
        Grid.SetColumn(rightPanel, 2);
        // Whatever object RightPanelContent holds is matched by type against the two templates
        // below. An object of any other type gets neither template.
        rightPanel.Bind(ContentControl.ContentProperty, new Binding("RightPanelContent"));
        rightPanel.DataTemplates.Add(new FuncDataTemplate<SelectTimelineSegmentDialogViewModel>((_, _) => CreateTimelineSegmentPanelContent()));
        rightPanel.DataTemplates.Add(new FuncDataTemplate<SelectionDialogViewModel>((_, _) => CreateSelectionPanelContent()));
        mainContentGrid.Children.Add(rightPanel);

        // The scope is attached only after every element has been registered. Completing it ends
        // registration for this scope.
        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// AddDeferred stores a factory rather than a value, so each converter or template is created
    /// on its first lookup. IntOne is the only entry stored directly; it is used as the converter
    /// parameter in the tab-strip style.
    /// </summary>
    private void AddResources()
    {
        var resources = (ResourceDictionary)Resources;
        resources.AddDeferred("StringToBrushConverter", CreateStringToBrushConverter);
        resources.AddDeferred("StringToSKColorConverter", CreateStringToSKColorConverter);
        resources.AddDeferred("StringToDynamicResourceConverter", CreateStringToDynamicResourceConverter);
        resources.AddDeferred("AchromaticColorsList", CreateAchromaticColorsList);
        resources.AddDeferred("SelectionDialogTagDefinitionMarginByLevelConverter", CreateTagDefinitionMarginByLevelConverter);
        resources.AddDeferred("SelectionDialogItemDisplayNameConverter", CreateItemDisplayNameConverter);
        resources.AddDeferred("SelectionDialogItemFontStyleConverter", CreateItemFontStyleConverter);
        resources.AddDeferred("SelectionDialogItemIsSelectedConverter", CreateItemIsSelectedConverter);
        resources.AddDeferred("LastItemToFalseConverter", CreateLastItemToFalseConverter);
        resources.AddDeferred("NotMatchingObjectToBoolConverter", CreateNotMatchingObjectToBoolConverter);
        resources.AddDeferred("MatchingEnumToBoolConverter", CreateMatchingEnumToBoolConverter);
        resources.AddDeferred("CommonToAvaloniaSelectionModeConverter", CreateCommonToAvaloniaSelectionModeConverter);
        resources.Add("IntOne", 1);
        resources.AddDeferred("ValueGreaterThanParameterToBoolConverter", CreateValueGreaterThanParameterToBoolConverter);
        resources.AddDeferred("RoutedEventArgsToSourceDataContextConverter", CreateRoutedEventArgsToSourceDataContextConverter);
        resources.AddDeferred("IsCheckedToForegroundConverter", CreateIsCheckedToForegroundConverter);
        resources.AddDeferred("ResultTabItemTemplate", CreateResultTabItemTemplate);
        resources.AddDeferred("ContentTemplate", CreateContentTemplate);
        resources.AddDeferred("TagDefinitionItemTemplate", CreateTagDefinitionItemTemplate);
        resources.AddDeferred("HierarchyGroupItemTemplate", CreateHierarchyGroupItemTemplate);
        resources.AddDeferred("HierarchyGroupHeaderTemplate", CreateHierarchyGroupHeaderTemplate);
    }

    private void AddStyles()
    {
        // The Visible and NotVisible classes let templates toggle TextBlock visibility by
        // switching a class instead of binding IsVisible.
        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("Visible"))
        {
            Setters = { new Setter(Visual.IsVisibleProperty, true) }
        });

        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("NotVisible"))
        {
            Setters = { new Setter(Visual.IsVisibleProperty, false) }
        });

        Styles.Add(new Style(x => x.OfType<CheckBox>().Class("Unselectable"))
        {
            Setters = { new Setter(Visual.IsVisibleProperty, false) }
        });

        // DynamicResourceExtension keeps tracking these keys, so the values update if the resource
        // changes. Setters that call FindResource instead keep the single value found when
        // AddStyles runs.
        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("UnselectableTagText"))
        {
            Setters =
            {
                new Setter(TextBlock.ForegroundProperty, new DynamicResourceExtension("P7T2")),
                new Setter(TextBlock.FontWeightProperty, new DynamicResourceExtension("H3Weight")),
                new Setter(TextBlock.FontSizeProperty, new DynamicResourceExtension("H3Size"))
            }
        });

        Styles.Add(new Style(x => x.OfType<ScrollBar>())
        {
            Setters = { new Setter(TemplatedControl.BackgroundProperty, this.FindResource("P8")) }
        });

        Styles.Add(new Style(x => x.Class("CustomTabControl").Descendant().OfType<TabItem>())
        {
            Setters = { new Setter(TemplatedControl.PaddingProperty, new Thickness(8, 8, 8, 8)) }
        });

        // Hides the tab header strip according to the converter's result for Tabs.Count compared
        // with IntOne. That lets a dialog with a single tab show its content without a header row.
        Styles.Add(new Style(x => x.OfType<TabControl>().Descendant().OfType<Grid>().Name("PART_ItemsBar").Descendant().OfType<UniformGrid>())
        {
            Setters =
            {
                new Setter(Visual.IsVisibleProperty, new Binding("Tabs.Count")
                {
                    Converter = (IValueConverter)this.FindResource("NotMatchingObjectToBoolConverter"),
                    ConverterParameter = this.FindResource("IntOne")
                })
            }
        });

        // Text and font style depend on the item and on the dialog's current SelectedTab. The same
        // item can therefore read differently from one tab to another.
        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("ItemDisplayLabelStyle"))
        {
            Setters =
            {
                new Setter(TextBlock.TextProperty, CreateItemMultiBinding("SelectionDialogItemDisplayNameConverter", "DataContext.SelectedTab")),
                new Setter(TextBlock.FontStyleProperty, CreateItemMultiBinding("SelectionDialogItemFontStyleConverter", "DataContext.SelectedTab"))
            }
        });

        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("ItemDisplayLabelStyleChecked"))
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, this.FindResource("EntryFieldSelectedForegroundBrush")) }
        });

        // ResultItemsCount is an extra input to this multi-binding. The converter runs again
        // whenever that count changes, so check boxes refresh after the result list is modified
        // even if SelectedTab stays the same.
        Styles.Add(new Style(x => x.OfType<CheckBox>().Class("ItemSelectionCheckBoxStyle"))
        {
            Setters =
            {
                new Setter(ToggleButton.IsCheckedProperty, CreateItemMultiBinding("SelectionDialogItemIsSelectedConverter", "DataContext.SelectedTab", "DataContext.SelectedTab.ResultItemsCount"))
            }
        });

        // Is<ImageButton> also matches subclasses of ImageButton, unlike OfType. All three items
        // use the same 20-pixel button with a 13-pixel image.
        Styles.Add(new Style(x => x.Is<ImageButton>().Class("ItemButtonStyle"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 20d),
                new Setter(Layoutable.HeightProperty, 20d),
                new Setter(ImageButton.ImageWidthProperty, 13d),
                new Setter(ImageButton.ImageHeightProperty, 13d),
                new Setter(ImageButton.ImageStretchProperty, Stretch.Uniform),
                new Setter(ImageButton.ImageForegroundProperty, this.FindResource("P9T2")),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)
            }
        });

        // Declared after the base ItemButtonStyle, so while the pointer is over the button its
        // image foreground takes precedence over P9T2.
        Styles.Add(new Style(x => x.Is<ImageButton>().Class("ItemButtonStyle").PropertyEquals(InputElement.IsPointerOverProperty, true))
        {
            Setters = { new Setter(ImageButton.ImageForegroundProperty, this.FindResource("P9T1")) }
        });

        Styles.Add(new Style(x => x.OfType<Grid>().Class("GridItemHolderStyle"))
        {
            Setters = { new Setter(Layoutable.MinHeightProperty, 20d) }
        });

        Styles.Add(new Style(x => x.OfType<ListBox>().Class("ItemsListBoxStyle"))
        {
            Setters = { new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch) }
        });

        Styles.Add(new Style(x => x.OfType<ToolTip>())
        {
            Setters = { new Setter(ContentControl.ContentTemplateProperty, new FuncDataTemplate<object>((_, _) => CreateToolTipContent())) }
        });

        // Within a NoSelection list, focused items and selected items that are not under the
        // pointer get the same constant background brush. Only hovering applies
        // RowActiveBackgroundBrush. As a result, selection never leaves a lasting highlight.
        Styles.Add(new Style(x => x.Class("NoSelection").Descendant().OfType<ListBoxItem>()
            .PropertyEquals(InputElement.IsFocusedProperty, true)
            .Template().OfType<ContentPresenter>())
        {
            Setters = { new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)) }
        });

        Styles.Add(new Style(x => x.Class("NoSelection").Descendant().OfType<ListBoxItem>()
            .PropertyEquals(ListBoxItem.IsSelectedProperty, true)
            .PropertyEquals(InputElement.IsPointerOverProperty, false)
            .Template().OfType<ContentPresenter>())
        {
            Setters = { new Setter(ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu)) }
        });

        Styles.Add(new Style(x => x.Class("NoSelection").Descendant().OfType<ListBoxItem>()
            .PropertyEquals(InputElement.IsPointerOverProperty, true)
            .Template().OfType<ContentPresenter>())
        {
            Setters = { new Setter(ContentPresenter.BackgroundProperty, this.FindResource("RowActiveBackgroundBrush")) }
        });

        // Gives remove buttons the same 20 × 20 size as item buttons, though they are plain
        // Buttons.
        Styles.Add(new Style(x => x.OfType<Button>().Class("RemoveButtonStyle"))
        {
            Setters =
            {
                new Setter(Layoutable.WidthProperty, 20d),
                new Setter(Layoutable.HeightProperty, 20d)
            }
        });
    }

    /// <summary>
    /// The first binding has no path, so it supplies the item's own DataContext. Each later path is
    /// read from the dialog itself through Source = this, which means "DataContext.SelectedTab"
    /// reaches the dialog's view model rather than the item. For example, the check-box style
    /// passes the item, the selected tab and its ResultItemsCount, in that order.
    /// </summary>
    private MultiBinding CreateItemMultiBinding(string converterKey, params string[] dialogPaths)
    {
        var multiBinding = new MultiBinding
        {
            Converter = (IMultiValueConverter)this.FindResource(converterKey)
        };
        multiBinding.Bindings.Add(new Binding());
        foreach (var path in dialogPaths)
        {
            multiBinding.Bindings.Add(new Binding(path) { Source = this });
        }
        return multiBinding;
    }
}

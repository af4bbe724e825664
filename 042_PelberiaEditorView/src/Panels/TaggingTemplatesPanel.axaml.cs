/*
 * Builds the tagging templates panel's visual tree in code. It first registers converters and
 * title cell templates as resources and adds row and preview styles. It then nests a busy
 * indicator, a folders/content split and a grid/preview split. Named parts go into one name scope,
 * which is attached to the root and completed only after every control is registered.
 */
#nullable disable
extern alias MdAv;
namespace Pelberia.Editor.View.Panels
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using global::Avalonia;
  using global::Avalonia.Controls;
  using global::Avalonia.Controls.Primitives;
  using global::Avalonia.Controls.Shapes;
  using global::Avalonia.Controls.Templates;
  using global::Avalonia.Data;
  using global::Avalonia.Data.Converters;
  using global::Avalonia.Input;
  using global::Avalonia.Layout;
  using global::Avalonia.Markup.Xaml.Templates;
  using global::Avalonia.Media;
  using global::Avalonia.Styling;
  using global::Avalonia.Xaml.Interactivity;
  using global::Pelberia.Client.Controls.Tagging.Converters;
  using global::Pelberia.Client.Helper;
  using global::Pelberia.Editor.Model.Configuration;
  using global::Pelberia.Editor.Model.Events;
  using global::Pelberia.Editor.View;
  using global::Pelberia.Editor.View.Behaviors;
  using global::Pelberia.Editor.View.Controls;
  using global::Pelberia.Editor.View.Utilities;
  using global::Pelberia.Editor.View.ValueConverters;
  using global::Pelberia.Editor.ViewModel.Dialogs.Info;
  using global::Pelberia.Editor.ViewModel.Panels;
  using global::Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
  using global::Pelberia.Themes.Avalonia.Controls;
  using StringToDynamicResourceConverter = global::Pelberia.Themes.Avalonia.ValueConverters.StringToDynamicResourceConverter;

  public partial class TaggingTemplatesPanel : PanelBase<TaggingTemplatesPanelViewModel, TaggingTemplateRowViewModel>
  {
    /// <summary>
    /// Resources are added first because the Name column and preview bindings later fetch them
    /// through FindStaticResource, which would otherwise throw.
    /// </summary>
    private static void InitializeComponent(IServiceProvider serviceProvider, TaggingTemplatesPanel root)
    {
      var nameScope = new NameScope();

      root.Resources["DateToLocalStringConverter"] = new DateToLocalStringConverter();
      root.Resources["DateTimeToLocalStringConverter"] = new DateTimeToLocalStringConverter();
      root.Resources["StringToDynamicResourceConverter"] = new StringToDynamicResourceConverter();
      root.Resources["TitleCellTemplate"] = new DataTemplate
      {
        DataType = typeof(TaggingTemplateRowViewModel),
        Content = new Func<IServiceProvider, object>(_ => new TemplateResult<Control>(
          new MdAv::ColorTextBlock.Avalonia.CTextBlock
          {
            [!MdAv::ColorTextBlock.Avalonia.CTextBlock.TextProperty] = new Binding("Title"),
            IsHitTestVisible = false,
          },
          new NameScope())),
      };
      root.Resources["TitleCellEditTemplate"] = new DataTemplate
      {
        DataType = typeof(TaggingTemplateRowViewModel),
        Content = new Func<IServiceProvider, object>(_ => new TemplateResult<Control>(
          new TextBox
          {
            [!TextBox.TextProperty] = new Binding("Title")
            {
              Mode = BindingMode.TwoWay,
              UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            },
          },
          new NameScope())),
      };

      root.Styles.Add(new Style(x => x.OfType<DataGridRow>().Class("DragOverRow"))
      {
        Setters = { new Setter(TemplatedControl.ForegroundProperty, FindStaticResource(root, "S5T1")) },
      });
      root.Styles.Add(new Style(x => x.OfType<DataGridRow>().Class("DragOverRow").Template().OfType<Rectangle>().Name("BackgroundRectangle"))
      {
        Setters = { new Setter(Shape.FillProperty, FindStaticResource(root, "S5")) },
      });
      root.Styles.Add(new Style(x => Selectors.Or(
        x.OfType<DataGridRow>().Class(":selected").Descendant().OfType<ImageButton>(),
        x.OfType<DataGridRow>().Class(":pointerover").Descendant().OfType<ImageButton>()))
      {
        Setters = { new Setter(ImageButton.ImageForegroundProperty, FindStaticResource(root, "P6")) },
      });
      root.Styles.Add(new Style(x => x.OfType<TextBlock>().Class("PreviewTitle"))
      {
        Setters =
        {
          new Setter(TextBlock.ForegroundProperty, FindStaticResource(root, "P9T2")),
          new Setter(Layoutable.MarginProperty, new Thickness(10, 10, 10, 10)),
          new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap),
        },
      });
      root.Styles.Add(new Style(x => x.OfType<TextBlock>().Class("PreviewDetail"))
      {
        Setters =
        {
          new Setter(TextBlock.ForegroundProperty, FindStaticResource(root, "P9T3")),
          new Setter(Layoutable.MarginProperty, new Thickness(10, 3, 10, 3)),
          new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap),
        },
      });

      var busyIndicator = new BusyIndicator();
      root.Content = busyIndicator;
      busyIndicator.Bind(BusyIndicator.IsBusyProperty, new Binding("IsLoading"));

      var splitFoldersAndContent = new HorizontalSplitPane { Name = "SplitFoldersAndContent" };
      busyIndicator.Content = splitFoldersAndContent;
      nameScope.Register("SplitFoldersAndContent", splitFoldersAndContent);
      splitFoldersAndContent.Bind(SplitPane.AllowResizeProperty, new Binding("LayoutOptions.IsTaggingTemplatesFoldersExpanded"));
      splitFoldersAndContent.Bind(SplitPane.DragCompletedCommandProperty, new Binding("LayoutOptions.TaggingTemplateFoldersPaneDragCompleted"));
      splitFoldersAndContent.SetValue(SplitPane.SplitterLineBrushProperty, FindStaticResource(root, "P8"));
      splitFoldersAndContent.SplitterLineVisibility = SplitterLineVisibility.VisibleWhenResizeAllowed;

      var foldersContent = new SplitPaneContent
      {
        Name = "SplitFoldersAndContentFormerContent",
        MinWidth = 15,
        CollapsedLength = new GridLength(15, GridUnitType.Pixel),
      };
      splitFoldersAndContent.FormerContent = foldersContent;
      nameScope.Register("SplitFoldersAndContentFormerContent", foldersContent);
      foldersContent.Bind(SplitPaneContent.IsEmptyProperty, new Binding("!LayoutOptions.IsTaggingTemplatesFoldersExpanded") { Mode = BindingMode.TwoWay });
      foldersContent.Bind(SplitPaneContent.LengthProperty, new Binding("LayoutOptions.TaggingTemplatesFoldersPaneWidth")
      {
        Mode = BindingMode.TwoWay,
        FallbackValue = CommonGridLength.OnePixelValue,
      });

      var folders = new FoldersPanel();
      foldersContent.Content = folders;
      folders.Bind(StyledElement.DataContextProperty, new Binding("TaggingTemplatesFolders"));
      folders.Name = "Folders";
      nameScope.Register("Folders", folders);
      // Template rows dropped on a folder are filed into it.
      folders.AddDragDropBehavior<TreeView, ItemsSelectionData<TaggingTemplateRowViewModel>>(new TaggingTemplatesFolderDropBehavior());
      folders.Bind(FoldersPanel.IsAttentionProperty, new Binding("HasAttentionFolders"));
      folders.Bind(FoldersPanel.IsExpandedProperty, new Binding("!IsEmpty") { Source = foldersContent, Mode = BindingMode.TwoWay });

      var contentArea = new SplitPaneContent { Name = "SplitFoldersAndContentLaterContent", MinWidth = 400 };
      splitFoldersAndContent.LatterContent = contentArea;
      nameScope.Register("SplitFoldersAndContentLaterContent", contentArea);

      var splitGridAndPreview = new HorizontalSplitPane { Name = "SplitGridAndPreview" };
      contentArea.Content = splitGridAndPreview;
      nameScope.Register("SplitGridAndPreview", splitGridAndPreview);
      splitGridAndPreview.Bind(SplitPane.AllowResizeProperty, new Binding("LayoutOptions.IsTaggingTemplatesPreviewExpanded"));
      splitGridAndPreview.Bind(SplitPane.DragCompletedCommandProperty, new Binding("LayoutOptions.TaggingTemplatePreviewPaneDragCompleted"));
      splitGridAndPreview.SetValue(SplitPane.SplitterLineBrushProperty, FindStaticResource(root, "P8"));
      splitGridAndPreview.SplitterLineVisibility = SplitterLineVisibility.VisibleWhenResizeAllowed;

      var gridContent = new SplitPaneContent { Name = "SplitGridAndPreviewFormerContent", MinWidth = 50 };
      splitGridAndPreview.FormerContent = gridContent;
      nameScope.Register("SplitGridAndPreviewFormerContent", gridContent);

      var gridLayout = new Grid { RowDefinitions = new RowDefinitions("Auto,*") };
      gridContent.Content = gridLayout;

      var headerGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*") };
      gridLayout.Children.Add(headerGrid);
      Grid.SetRow(headerGrid, 0);

      var searchBar = new SearchBar();
      headerGrid.Children.Add(searchBar);
      Grid.SetColumn(searchBar, 0);
      searchBar.Margin = new Thickness(0, 4, 0, 4);
      searchBar.Bind(SearchBar.SearchCommandProperty, new Binding("FilterCommand"));
      searchBar.Bind(SearchBar.SearchTextProperty, new Binding("FilterText") { Mode = BindingMode.TwoWay });

      var infoButton = new ImageButton();
      headerGrid.Children.Add(infoButton);
      infoButton.Classes.Add("InfoButtonStyle");
      Grid.SetColumn(infoButton, 1);
      infoButton.Margin = new Thickness(10, 0, 10, 0);
      infoButton.Bind(Button.CommandProperty, new Binding("InfoDialogProvider.ShowInfoDialogCommand"));
      infoButton.CommandParameter = InfoDialogKind.TaggingTemplate;
      infoButton.Bind(Visual.IsVisibleProperty, new Binding("InfoDialogProvider.InfoButtonVisibilities")
      {
        Converter = InfoDialogKindDictionaryToBoolConverter.Instance,
        ConverterParameter = InfoDialogKind.TaggingTemplate,
      });

      var toolBar = new ToolBar();
      headerGrid.Children.Add(toolBar);
      Grid.SetColumn(toolBar, 2);
      toolBar.Margin = new Thickness(10, 0, 0, 0);
      toolBar.Bind(InputElement.IsEnabledProperty, new Binding("!IsLoading"));

      var addBubble = new InfoBubbleContainer
      {
        BubbleOffset = new Thickness(0, -2, -2, 0),
        BubblePlacementMode = BubblePlacementMode.Right,
        InfoBubbleKind = InfoBubbleKind.MaxTrialTaggingTemplateAddButton,
      };
      toolBar.Items.Add(addBubble);
      addBubble.Bind(InfoBubbleContainer.InfoBubbleProviderProperty, new Binding("InfoBubbleProvider"));

      var addButton = new ImageButton();
      addBubble.Content = addButton;
      addButton.Classes.Add("PaneHeaderImageButtonStyle");
      addButton.Bind(Button.CommandProperty, new Binding("AddNewEntryCommand"));
      addButton.SetValue(ImageButton.DataProperty, FindStaticResource(root, "AddRow"));
      addButton.ImageHeight = 17;
      addButton.ImageWidth = 17;
      ToolTip.SetTip(addButton, global::Pelberia.Editor.ViewModel.Resources.Strings.NewTaggingTemplateMenu);

      var deleteButton = new ImageButton();
      toolBar.Items.Add(deleteButton);
      deleteButton.Classes.Add("PaneHeaderImageButtonStyle");
      deleteButton.Bind(Button.CommandProperty, new Binding("DeleteEntryCommand"));
      deleteButton.SetValue(ImageButton.DataProperty, FindStaticResource(root, "TrashBin"));
      ToolTip.SetTip(deleteButton, global::Pelberia.Editor.ViewModel.Resources.Strings.Delete);

      var separator = new Rectangle
      {
        Width = 1,
        Height = 22,
        Margin = new Thickness(8, 0, 8, 0),
      };
      toolBar.Items.Add(separator);
      separator.SetValue(Shape.StrokeProperty, FindStaticResource(root, "P8"));
      separator.StrokeThickness = 1;
      ToolBar.SetIsPreferredDuringOverflow(separator, true);

      ImageToggleButton AddPanelToggleButton(string commandPath, string iconKey, string isToggledPath, string toolTip)
      {
        var toggleButton = new ImageToggleButton();
        toolBar.Items.Add(toggleButton);
        toggleButton.Classes.Add("PaneHeaderImageButtonStyle");
        toggleButton.Bind(Button.CommandProperty, new Binding(commandPath));
        toggleButton.SetValue(ImageButton.DataProperty, FindStaticResource(root, iconKey));
        toggleButton.Bind(ImageToggleButton.IsToggledProperty, new Binding(isToggledPath) { Mode = BindingMode.OneWay });
        ToolBar.SetIsPreferredDuringOverflow(toggleButton, true);
        ToolTip.SetTip(toggleButton, toolTip);
        return toggleButton;
      }

      AddPanelToggleButton("OpenTemplateAtUpperLeftCommand", "PanelTopLeft", "IsTopLeftOpen", "Open Upper Left").ImageHeight = 16;
      AddPanelToggleButton("OpenTemplateAtUpperRightCommand", "PanelTopRight", "IsTopRightOpen", "Open Upper Right").ImageHeight = 16;
      AddPanelToggleButton("OpenTemplateAtBottomLeftCommand", "PanelBottomLeft", "IsBottomLeftOpen", "Open Lower Left").ImageHeight = 16;
      AddPanelToggleButton("OpenTemplateAtBottomRightCommand", "PanelBottomRight", "IsBottomRightOpen", "Open Lower Right").ImageHeight = 16;
      var newWindowButton = AddPanelToggleButton("OpenTemplateInNewWindowCommand", "UndockPaneForToolbar", "IsExternalOpen", "Open New Window");
      newWindowButton.Padding = new Thickness(8, 0, 8, 3);
      newWindowButton.ImageWidth = 21;

      var templatesGrid = new GridView { Name = "TemplatesGrid" };
      gridLayout.Children.Add(templatesGrid);
      nameScope.Register("TemplatesGrid", templatesGrid);
      Grid.SetRow(templatesGrid, 1);
      HotKeyBehavior.SetKeyHandler(templatesGrid, KeyHandlers.GridViewKeyHandler);
      templatesGrid.AutoGenerateColumns = false;
      templatesGrid.BorderThickness = new Thickness(1, 1, 1, 1);
      templatesGrid.CanUserReorderColumns = true;
      templatesGrid.CanUserResizeColumns = true;
      templatesGrid.SetValue(Control.ContextMenuProperty, FindStaticResource(root, "DataGridContextMenu"));
      templatesGrid.Bind(GridView.FilterOptionsProperty, new Binding("OptionalFilters"));
      templatesGrid.Bind(GridView.FiltersProperty, new Binding("Filters"));
      templatesGrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
      templatesGrid.IsReadOnly = false;
      templatesGrid.Bind(DataGrid.ItemsSourceProperty, new Binding("DisplayedRowsView"));
      templatesGrid.Bind(DataGrid.SelectedItemProperty, new Binding("SelectedTemplateTableRow") { Mode = BindingMode.TwoWay });
      templatesGrid.SelectionMode = DataGridSelectionMode.Extended;

      var behaviors = Interaction.GetBehaviors(templatesGrid);
      behaviors.Add(new RestrictDoubleClickToEditDataGridBehavior());
      var doubleTappedBehavior = new InvokeCommandOnDoubleTappedDataGridBehavior();
      doubleTappedBehavior.Bind(InvokeCommandOnDoubleTappedDataGridBehavior.CommandProperty, new Binding("DataContext.OpenSelectedTemplateInEditor") { Source = templatesGrid });
      behaviors.Add(doubleTappedBehavior);
      behaviors.Add(new CancelStopEditingWithValidationErrorsBehavior());
      behaviors.Add(new SmartSortBehavior());
      behaviors.Add(new PreventingLeftClickDeselectionDataGridBehavior());
      var enterKeyBehavior = new KeyToCommandBehavior { Key = Key.Enter };
      enterKeyBehavior.Bind(KeyToCommandBehavior.CommandProperty, new Binding("DataContext.OpenSelectedTemplateInEditor") { Source = templatesGrid });
      behaviors.Add(enterKeyBehavior);
      behaviors.Add(new AutoScrollWhenDraggingBehavior());
      behaviors.Add(new DeselectingIfContextMenuOnEmptySpaceBehavior());
      behaviors.Add(new TaggingTemplateFileNamesDropBehavior());
      behaviors.Add(new TaggingTemplatesRowsDragDropBehavior());
      behaviors.Add(new PersistingColumnsPositionDataGridBehavior { GridName = "TaggingTemplates", Placement = PanelPlacement.ContentLeft });
      var multiSelectBehavior = new MultiSelectDataGridBehavior();
      multiSelectBehavior.Bind(MultiSelectDataGridBehavior.SelectedItemsProperty, new Binding("DataContext.SelectedItems") { Source = templatesGrid });
      behaviors.Add(multiSelectBehavior);
      var restoreScrollBehavior = new RestoreVerticalScrollDataGridBehavior();
      restoreScrollBehavior.Bind(RestoreVerticalScrollDataGridBehavior.VerticalScrollValueProperty, new Binding("DataContext.TaggingTemplatesFolders.SelectedFolder.VerticalScrollOffset") { Source = templatesGrid, Mode = BindingMode.TwoWay });
      behaviors.Add(restoreScrollBehavior);
      behaviors.Add(new ScrollToSelectedOnLoadDataGridBehavior());

      templatesGrid.Columns.Add(new GridViewDataColumn
      {
        Header = "Name",
        Width = new DataGridLength(1, DataGridLengthUnitType.Star),
        MinWidth = 70,
        CanUserResize = true,
        CellEditingTemplateOverride = (DataTemplate)FindStaticResource(root, "TitleCellEditTemplate"),
        CellTemplateOverride = (DataTemplate)FindStaticResource(root, "TitleCellTemplate"),
        DataMemberBinding = new Binding("Title") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus },
        IsFilterable = false,
        IsReadOnly = false,
      });
      templatesGrid.Columns.Add(new GridViewDataColumn
      {
        Header = "Creator",
        Width = new DataGridLength(110),
        MinWidth = 88,
        CanUserResize = true,
        DataMemberBinding = new Binding("Creator") { Mode = BindingMode.OneWay },
        IsFilterable = true,
        IsReadOnly = true,
        FilterSuggestedValuesProvider = new CreatorFilterSuggestedValuesProvider(),
      });
      templatesGrid.Columns.Add(new GridViewDataColumn
      {
        Header = "Created",
        MinWidth = 95,
        CanUserResize = true,
        DataMemberBinding = new Binding("Created")
        {
          Mode = BindingMode.OneWay,
          Converter = (IValueConverter)FindStaticResource(root, "DateToLocalStringConverter"),
        },
        DefaultSortDirection = ListSortDirection.Descending,
        IsFilterable = false,
        IsReadOnly = true,
        IsResizable = true,
      });
      templatesGrid.Columns.Add(new GridViewDataColumn
      {
        Header = "Updated",
        MinWidth = 110,
        CanUserResize = true,
        DataMemberBinding = new Binding("Updated")
        {
          Mode = BindingMode.OneWay,
          Converter = (IValueConverter)FindStaticResource(root, "DateToLocalStringConverter"),
        },
        DefaultSortDirection = ListSortDirection.Descending,
        IsFilterable = false,
        IsReadOnly = true,
        IsResizable = true,
      });

      var previewContent = new SplitPaneContent
      {
        Name = "SplitGridAndPreviewLaterContent",
        MinWidth = 15,
        CollapsedLength = new GridLength(15, GridUnitType.Pixel),
      };
      splitGridAndPreview.LatterContent = previewContent;
      nameScope.Register("SplitGridAndPreviewLaterContent", previewContent);
      previewContent.Bind(SplitPaneContent.IsEmptyProperty, new Binding("!LayoutOptions.IsTaggingTemplatesPreviewExpanded") { Mode = BindingMode.TwoWay });
      previewContent.Bind(SplitPaneContent.LengthProperty, new Binding("LayoutOptions.TaggingTemplatesPreviewPaneWidth")
      {
        Mode = BindingMode.TwoWay,
        FallbackValue = CommonGridLength.OnePixelValue,
      });

      var previewSidebar = new Expander { Name = "PreviewSidebar" };
      previewContent.Content = previewSidebar;
      nameScope.Register("PreviewSidebar", previewSidebar);
      previewSidebar.Classes.Add("SideBarExpanderStyle");
      previewSidebar.HorizontalAlignment = HorizontalAlignment.Stretch;
      previewSidebar.HorizontalContentAlignment = HorizontalAlignment.Stretch;
      previewSidebar.ExpandDirection = ExpandDirection.Left;
      previewSidebar.Bind(Expander.IsExpandedProperty, new Binding("!IsEmpty") { Source = previewContent, Mode = BindingMode.TwoWay });
      ScrollViewer.SetHorizontalScrollBarVisibility(previewSidebar, ScrollBarVisibility.Disabled);

      var previewGrid = new Grid();
      previewSidebar.Content = previewGrid;

      var previewDetails = new DockPanel();
      previewGrid.Children.Add(previewDetails);
      previewDetails.Bind(StyledElement.DataContextProperty, new Binding("SelectedTemplateTableRow"));
      previewDetails.Bind(Visual.IsVisibleProperty, new Binding { Converter = ObjectConverters.IsNotNull });

      var previewTitle = new TextBlock();
      previewDetails.Children.Add(previewTitle);
      previewTitle.Classes.Add("PreviewTitle");
      DockPanel.SetDock(previewTitle, Dock.Top);
      previewTitle.Bind(TextBlock.TextProperty, new Binding("Title"));

      var previewDescription = new TextBlock();
      previewDetails.Children.Add(previewDescription);
      previewDescription.Classes.Add("PreviewDetail");
      DockPanel.SetDock(previewDescription, Dock.Top);
      previewDescription.Bind(TextBlock.TextProperty, new Binding("Text"));

      var previewCreated = new TextBlock();
      previewDetails.Children.Add(previewCreated);
      previewCreated.Classes.Add("PreviewDetail");
      DockPanel.SetDock(previewCreated, Dock.Top);
      previewCreated.Bind(TextBlock.TextProperty, new Binding("Created")
      {
        Converter = (IValueConverter)FindStaticResource(root, "DateTimeToLocalStringConverter"),
        StringFormat = "Created: {0}",
      });

      var previewUpdated = new TextBlock();
      previewDetails.Children.Add(previewUpdated);
      previewUpdated.Classes.Add("PreviewDetail");
      DockPanel.SetDock(previewUpdated, Dock.Top);
      previewUpdated.Bind(TextBlock.TextProperty, new Binding("Updated")
      {
        Converter = (IValueConverter)FindStaticResource(root, "DateTimeToLocalStringConverter"),
        StringFormat = "Updated: {0}",
      });

      var previewViewbox = new Viewbox
      {
        Margin = new Thickness(10, 10, 10, 10),
        Stretch = Stretch.Uniform,
      };
      previewDetails.Children.Add(previewViewbox);

      var previewImage = new Image();
      previewViewbox.Child = previewImage;
      previewImage.Bind(Image.SourceProperty, new Binding("Source") { Converter = BitmapValueConverter.Instance });
      previewImage.Stretch = Stretch.Uniform;

      var noSelectionText = new TextBlock();
      previewGrid.Children.Add(noSelectionText);
      noSelectionText.Classes.Add("PreviewDetail");
      noSelectionText.HorizontalAlignment = HorizontalAlignment.Center;
      noSelectionText.Bind(Visual.IsVisibleProperty, new Binding("SelectedTemplateTableRow") { Converter = ObjectConverters.IsNull });
      noSelectionText.Text = "Select a template to preview.";

      NameScope.SetNameScope(root, nameScope);
      nameScope.Complete();
    }

    /// <summary>
    /// Looks in the panel's own resources first, then in the application's resources, and returns
    /// the object found once, at build time.
    /// </summary>
    private static object FindStaticResource(TaggingTemplatesPanel root, string key)
    {
      if (root.TryFindResource(key, out var value))
      {
        return value;
      }

      // When there is no current application, the fallback is skipped and the lookup fails.
      if (Application.Current != null && Application.Current.TryFindResource(key, out value))
      {
        return value;
      }

      // A missing key aborts building the panel instead of yielding a null setter value.
      throw new KeyNotFoundException($"Static resource '{key}' not found.");
    }
  }
}

/*
 * Builds the video assets panel's visual tree in code: a busy indicator holds a split pane with a
 * collapsible folders panel on one side and, on the other, a search bar, a toolbar and an
 * editable, multi-select video grid. Controls bind to view-model properties by path, and theme
 * resources come from FindStaticResource.
 */
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.ViewModel.Panels;
namespace Pelberia.Editor.View.Panels;

using global::Avalonia;
using global::Avalonia.Controls;
using global::Avalonia.Controls.Primitives;
using global::Avalonia.Controls.Shapes;
using global::Avalonia.Data;
using global::Avalonia.Data.Converters;
using global::Avalonia.Input;
using global::Avalonia.Layout;
using global::Avalonia.Markup.Xaml;
using global::Avalonia.Markup.Xaml.Templates;
using global::Avalonia.Media;
using global::Avalonia.Styling;
using global::Avalonia.Xaml.Interactivity;
using Controls;
using Converters;
using Media;
using Pelberia.Client.Helper;
using Pelberia.Controls;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Themes.Avalonia.Controls;
using System.ComponentModel;
using System.Windows.Input;
using Behaviors;
using ViewModel.Panels;
using global::Avalonia.Controls.Templates;
using DataGrid = global::Avalonia.Controls.DataGrid;
using DataGridRow = global::Avalonia.Controls.DataGridRow;
using BusyIndicator = Pelberia.Themes.Avalonia.Controls.BusyIndicator;
using InfoDialogKindDictionaryToBoolConverter = Pelberia.Client.Controls.Tagging.Converters.InfoDialogKindDictionaryToBoolConverter;

public partial class VideoAssetsPanel : PanelBase<VideoAssetsPanelViewModel, AssetViewModel>
{
    /// <summary>
    /// Resources is assigned before the columns are built because the Name and Location columns
    /// fetch their cell templates from it by key.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();
        NameScope.SetNameScope(this, nameScope);

        Name = "Root";
        nameScope.Register("Root", this);

        var resources = new ResourceDictionary();
        resources.Add("DateToLocalStringConverter", Templates.CreateDateToLocalStringConverter());
        resources.Add("LongToReadableFileSizeValueConverter", Templates.CreateFileSizeConverter());
        resources.Add("GameTypeToHumanReadableStringConverter", Templates.CreateGameTypeConverter());
        resources.Add("BooleanAndConverter", Templates.CreateBooleanAndConverter());
        resources.Add("LocationStatusToStringConverter", Templates.CreateLocationStatusConverter());
        resources.Add("TitleCellTemplate", CodeDataTemplate.Of<AssetViewModel>(() => Templates.CreateNameCellTemplate().Build(null)!));
        resources.Add("TitleCellEditTemplate", CodeDataTemplate.Of<AssetViewModel>(() => Templates.CreateNameEditingTemplate().Build(null)!));
        resources.Add("OperationsTemplate", Templates.CreateOperationsTemplate(BuildLiveCaptureItem));
        resources.Add("StatusCellTemplate", CodeDataTemplate.Of<AssetViewModel>(BuildLocationCell));
        Resources = resources;

        Styles.Add(new Style(x => x.OfType<DataGridRow>().Class("DragOverRow"))
        {
            Setters = { new Setter(TemplatedControl.ForegroundProperty, FindStaticResource("S5T1")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGridRow>().Class("DragOverRow").Template().OfType<Rectangle>().Name("BackgroundRectangle"))
        {
            Setters = { new Setter(Shape.FillProperty, FindStaticResource("S5")) }
        });
        Styles.Add(new Style(x => Selectors.Or(
            x.OfType<DataGridRow>().Class(":selected").Descendant().OfType<ImageButton>(),
            x.OfType<DataGridRow>().Class(":pointerover").Descendant().OfType<ImageButton>()))
        {
            Setters = { new Setter(ImageButton.ImageForegroundProperty, FindStaticResource("P6")) }
        });
        Styles.Add(new Style(x => x.OfType<Button>().Class("ForHyperLink"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)
            }
        });

        var busyIndicator = new BusyIndicator();
        busyIndicator.Bind(BusyIndicator.IsBusyProperty, new Binding("IsLoading"));
        Content = busyIndicator;

        var splitPane = new HorizontalSplitPane { Name = "SplitFoldersAndContent" };
        nameScope.Register("SplitFoldersAndContent", splitPane);
        splitPane.Bind(SplitPane.AllowResizeProperty, new Binding("LayoutOptions.IsVideoAssetsFoldersExpanded"));
        splitPane.Bind(SplitPane.DragCompletedCommandProperty, new Binding("LayoutOptions.VideoAssetsFoldersPaneDragCompleted"));
        splitPane.SetValue(SplitPane.SplitterLineBrushProperty, FindStaticResource("P8"));
        splitPane.SplitterLineVisibility = SplitterLineVisibility.Visible;
        busyIndicator.Content = splitPane;

        var foldersContent = new SplitPaneContent
        {
            Name = "SplitFoldersAndContentFormerContent",
            MinWidth = 15,
            CollapsedLength = new GridLength(15, GridUnitType.Pixel)
        };
        nameScope.Register("SplitFoldersAndContentFormerContent", foldersContent);
        foldersContent.Bind(SplitPaneContent.IsEmptyProperty, new Binding("!LayoutOptions.IsVideoAssetsFoldersExpanded") { Mode = BindingMode.TwoWay });
        foldersContent.Bind(SplitPaneContent.LengthProperty, new Binding("LayoutOptions.VideoAssetsFoldersPaneWidth")
        {
            FallbackValue = CommonGridLength.OnePixelValue,
            Mode = BindingMode.TwoWay
        });
        splitPane.FormerContent = foldersContent;

        var folders = new FoldersPanel { Name = "Folders" };
        nameScope.Register("Folders", folders);
        folders.Bind(DataContextProperty, new Binding("VideoAssetsFolders"));
        folders.Bind(FoldersPanel.IsAttentionProperty, new Binding("IsAttention"));
        folders.Bind(FoldersPanel.IsExpandedProperty, new Binding("!IsEmpty") { Source = foldersContent, Mode = BindingMode.TwoWay });
        foldersContent.Content = folders;

        var assetsContent = new SplitPaneContent
        {
            Name = "SplitFoldersAndContentLaterContent",
            MinWidth = 400
        };
        nameScope.Register("SplitFoldersAndContentLaterContent", assetsContent);
        splitPane.LatterContent = assetsContent;

        var layoutGrid = new Grid { RowDefinitions = new RowDefinitions("Auto,*") };
        assetsContent.Content = layoutGrid;

        var headerGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*") };
        Grid.SetRow(headerGrid, 0);
        layoutGrid.Children.Add(headerGrid);

        var searchBar = new SearchBar { Margin = new Thickness(0, 4, 0, 4) };
        Grid.SetColumn(searchBar, 0);
        searchBar.Bind(SearchBar.SearchCommandProperty, new Binding("FilterCommand"));
        searchBar.Bind(SearchBar.SearchTextProperty, new Binding("FilterText") { Mode = BindingMode.TwoWay });
        headerGrid.Children.Add(searchBar);

        var toolBar = new ToolBar { Margin = new Thickness(10, 0, 0, 0) };
        Grid.SetColumn(toolBar, 1);
        toolBar.Bind(IsEnabledProperty, new Binding("!IsLoading"));
        headerGrid.Children.Add(toolBar);

        var createEditButton = new ImageButton
        {
            ImageHeight = 17,
            ImageWidth = 17
        };
        createEditButton.Classes.Add("PaneHeaderImageButtonStyle");
        createEditButton.Bind(Button.CommandProperty, new Binding("CreateEditCommand"));
        createEditButton.SetValue(ImageButton.DataProperty, FindStaticResource("AddRow"));
        ToolTip.SetTip(createEditButton, Pelberia.Editor.ViewModel.Resources.Strings.CreateEditWithSelectedAssetsMenu);
        toolBar.Items.Add(createEditButton);

        var downloadButton = new ImageButton { Padding = new Thickness(8, 4, 8, 2) };
        downloadButton.Classes.Add("PaneHeaderImageButtonStyle");
        downloadButton.Bind(Button.CommandProperty, new Binding("DownloadCommand"));
        downloadButton.SetValue(ImageButton.DataProperty, FindStaticResource("CloudDownload"));
        ToolTip.SetTip(downloadButton, "Download");
        toolBar.Items.Add(downloadButton);

        var uploadButton = new ImageButton { Padding = new Thickness(8, 4, 8, 2) };
        uploadButton.Classes.Add("PaneHeaderImageButtonStyle");
        uploadButton.Bind(Button.CommandProperty, new Binding("UploadCommand"));
        uploadButton.SetValue(ImageButton.DataProperty, FindStaticResource("CloudUpload"));
        uploadButton.Bind(IsVisibleProperty, new Binding("!CanConvert") { Mode = BindingMode.OneWay });
        ToolTip.SetTip(uploadButton, "Upload");
        toolBar.Items.Add(uploadButton);

        var convertAndUploadButton = new ImageButton { Padding = new Thickness(8, 4, 8, 2) };
        convertAndUploadButton.Classes.Add("PaneHeaderImageButtonStyle");
        convertAndUploadButton.Bind(Button.CommandProperty, new Binding("ConvertAndUploadCommand"));
        convertAndUploadButton.SetValue(ImageButton.DataProperty, FindStaticResource("CloudUpload"));
        convertAndUploadButton.Bind(IsVisibleProperty, new Binding("CanConvert") { Mode = BindingMode.OneWay });
        ToolTip.SetTip(convertAndUploadButton, "Convert and Upload");
        toolBar.Items.Add(convertAndUploadButton);

        var deleteButton = new ImageButton();
        deleteButton.Classes.Add("PaneHeaderImageButtonStyle");
        deleteButton.Bind(Button.CommandProperty, new Binding("DeleteFromSynergyCommand"));
        deleteButton.SetValue(ImageButton.DataProperty, FindStaticResource("TrashBin"));
        deleteButton.Bind(IsEnabledProperty, new Binding("CanDelete"));
        ToolTip.SetTip(deleteButton, Pelberia.Editor.ViewModel.Resources.Strings.Delete);
        toolBar.Items.Add(deleteButton);

        var videoGrid = new GridView
        {
            Name = "VideoGrid",
            AutoGenerateColumns = false,
            BorderThickness = new Thickness(1),
            CanUserReorderColumns = true,
            CanUserResizeColumns = true,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
            IsReadOnly = false,
            SelectionMode = DataGridSelectionMode.Extended
        };
        nameScope.Register("VideoGrid", videoGrid);
        Grid.SetRow(videoGrid, 1);
        HotKeyBehavior.SetKeyHandler(videoGrid, KeyHandlers.GridViewKeyHandler);
        videoGrid.SetValue(ContextMenuProperty, FindStaticResource("DataGridContextMenu"));
        videoGrid.Bind(GridView.FilterOptionsProperty, new Binding("FilterOptionsProvider"));
        videoGrid.Bind(GridView.FiltersProperty, new Binding("Filters"));
        videoGrid.Bind(DataGrid.ItemsSourceProperty, new Binding("ItemsProxy"));
        videoGrid.Bind(DataGrid.SelectedItemProperty, new Binding("SelectedItem") { Mode = BindingMode.TwoWay });
        layoutGrid.Children.Add(videoGrid);

        var behaviors = Interaction.GetBehaviors(videoGrid);
        behaviors.Add(new RestrictDoubleClickToEditDataGridBehavior());
        var doubleTappedBehavior = new InvokeCommandOnDoubleTappedDataGridBehavior();
        doubleTappedBehavior.Bind(InvokeCommandOnDoubleTappedDataGridBehavior.CommandProperty, new Binding("DataContext.PlayAssetCommand") { Source = videoGrid });
        behaviors.Add(doubleTappedBehavior);
        behaviors.Add(new CancelStopEditingWithValidationErrorsBehavior());
        behaviors.Add(new SmartSortBehavior());
        behaviors.Add(new PreventingLeftClickDeselectionDataGridBehavior());
        var enterKeyBehavior = new KeyToCommandBehavior { Key = Key.Enter };
        enterKeyBehavior.Bind(KeyToCommandBehavior.CommandProperty, new Binding("DataContext.PlayAssetCommand") { Source = videoGrid });
        behaviors.Add(enterKeyBehavior);
        behaviors.Add(new AutoScrollWhenDraggingBehavior());
        behaviors.Add(new MediaDragDropBehavior());
        behaviors.Add(new MediaFileNamesDropBehavior());
        behaviors.Add(new ContextMenuDisabledIfDeselected());
        behaviors.Add(new PersistingColumnsPositionDataGridBehavior { GridName = "VideoAssets", Placement = PanelPlacement.Left });
        var multiSelectBehavior = new MultiSelectDataGridBehavior();
        multiSelectBehavior.Bind(MultiSelectDataGridBehavior.SelectedItemsProperty, new Binding("DataContext.SelectedItems") { Source = videoGrid });
        behaviors.Add(multiSelectBehavior);
        var restoreScrollBehavior = new RestoreVerticalScrollDataGridBehavior();
        restoreScrollBehavior.Bind(RestoreVerticalScrollDataGridBehavior.VerticalScrollValueProperty, new Binding("DataContext.VideoAssetsFolders.SelectedFolder.VerticalScrollOffset") { Source = videoGrid, Mode = BindingMode.TwoWay });
        behaviors.Add(restoreScrollBehavior);
        behaviors.Add(new ScrollToSelectedOnLoadDataGridBehavior());

        var nameColumn = new GridViewDataColumn
        {
            Header = "Name",
            Width = new DataGridLength(1, DataGridLengthUnitType.Star),
            MinWidth = 90,
            Binding = new Binding("Title") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus },
            CellEditingTemplateOverride = (DataTemplate)FindStaticResource("TitleCellEditTemplate"),
            CellTemplateOverride = (DataTemplate)FindStaticResource("TitleCellTemplate"),
            IsFilterable = false,
            IsReadOnly = false
        };
        nameColumn.CellStyleClasses.Add("TitleCellStyle");
        videoGrid.Columns.Add(nameColumn);

        var dateColumn = new GridViewDataColumn
        {
            Header = "Date",
            MinWidth = 90,
            CanUserSort = true,
            DefaultSortDirection = ListSortDirection.Descending,
            IsFilterable = false,
            SortMemberPath = "Date",
            CellTemplateOverride = CodeDataTemplate.Of<AssetViewModel>(() => CreateDateCell("Date")),
            CellEditingTemplateOverride = CodeDataTemplate.Of<AssetViewModel>(() => CreateDateEditor("Date"))
        };
        videoGrid.Columns.Add(dateColumn);

        var locationHeader = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            HorizontalAlignment = HorizontalAlignment.Left
        };
        locationHeader.Children.Add(new TextBlock
        {
            Text = "Location",
            TextTrimming = TextTrimming.None
        });

        var locationInfoButton = new ImageButton
        {
            Margin = new Thickness(5, 0, 0, 0),
            CommandParameter = InfoDialogKind.VideoAssetLocalColumn
        };
        locationInfoButton.Classes.Add("InfoButtonStyle");
        Grid.SetColumn(locationInfoButton, 1);
        locationInfoButton.Bind(Button.CommandProperty, new Binding("DataContext.InfoDialogProvider.ShowInfoDialogCommand")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(VideoAssetsPanel),
                Tree = TreeType.Logical
            }
        });
        locationInfoButton.Bind(IsVisibleProperty, new Binding("DataContext.InfoDialogProvider.InfoButtonVisibilities")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(VideoAssetsPanel),
                Tree = TreeType.Logical
            },
            Converter = InfoDialogKindDictionaryToBoolConverter.Instance,
            ConverterParameter = InfoDialogKind.VideoAssetLocalColumn
        });
        locationHeader.Children.Add(locationInfoButton);

        var locationColumn = new GridViewDataColumn
        {
            Header = locationHeader,
            Width = new DataGridLength(1, DataGridLengthUnitType.Star),
            MinWidth = 90,
            MaxWidth = 185,
            Binding = new Binding("Location.Status") { Mode = BindingMode.OneWay },
            CanUserSort = true,
            CellTemplateOverride = (DataTemplate)FindStaticResource("StatusCellTemplate"),
            IsFilterable = true,
            IsReadOnly = true
        };
        videoGrid.Columns.Add(locationColumn);

        var fileSizeColumn = new GridViewDataColumn
        {
            Header = "File Size",
            MinWidth = 81,
            Binding = new Binding("SizeOnDisk")
            {
                Converter = (IValueConverter)FindStaticResource("LongToReadableFileSizeValueConverter"),
                Mode = BindingMode.OneWay
            },
            CanUserSort = true,
            IsFilterable = false,
            IsReadOnly = true
        };
        videoGrid.Columns.Add(fileSizeColumn);

        var typeColumn = new GridViewDataColumn
        {
            Header = "Type",
            MinWidth = 80,
            Binding = new Binding("Source") { Mode = BindingMode.OneWay },
            CanUserSort = true,
            IsFilterable = true,
            IsReadOnly = true
        };
        videoGrid.Columns.Add(typeColumn);

        nameScope.Complete();
    }

    private object? FindStaticResource(string key)
    {
        if (this.TryFindResource(key, out var value))
        {
            return value;
        }

        // Falls back to application resources when Application.Current is set, and returns null if
        // neither the panel nor the application has the key.
        return Application.Current is { } application && application.TryFindResource(key, out value) ? value : null;
    }
}

/*
 * Builds the playlist panel's whole control tree in code. A busy indicator wraps a docked search
 * bar and a horizontal split pane, whose former side holds the clip grid and whose latter side
 * holds a collapsible shot chart sidebar with an info bubble. InitializeComponent first registers
 * cell templates and converters as resources, then builds styles, then creates the tree, calling
 * InitializePlaylistGrid and InitializeShotChartSidebar once each host control exists. Controls
 * get their values through bindings to the view model in the data context, and attached behaviors
 * pass grid events and keys on to its commands. Resources are resolved through FindStaticResource,
 * which tries the panel first and then the application.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Styling;
using Avalonia.Xaml.Interactions.Core;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using Splat;
using Pelberia.Client.Controls.Avalonia.DragDrop;
using Pelberia.Client.Controls.ShotChart;
using Pelberia.Client.Helper;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.View.Controls;
using Pelberia.Editor.ViewModel.Dialogs.Info;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Controls;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Path = Avalonia.Controls.Shapes.Path;
using System.Windows.Input;

namespace Pelberia.Editor.View.Panels;

public partial class PlaylistPanel : PanelBase<PlaylistPanelViewModel, CustomerClipRowBaseViewModel>, IDisposable
{
    /// <summary>
    /// Each of these fields holds a control that InitializeComponent creates and also registers
    /// under the same name in the panel's name scope.
    /// </summary>
    private EditViewSearchBar EditViewSearchBar;
    private HorizontalSplitPane SplitFoldersAndContent;
    private SplitPaneContent SplitPaneLeftContent;
    private PlaylistGridView gridPlayList;
    private SplitPaneContent SplitFoldersAndContentLaterContent;
    private Expander ShotChartSidebar;
    private ShotChartPresenter ShotChartPresenter;

    /// <summary>
    /// The order of steps matters. The resources are added before InitializeStyles runs, because
    /// the ProgressCellStyle style looks up ProgressCellTemplate through FindStaticResource while
    /// the style is being built. The name scope is attached and completed only after every control
    /// has been registered in it.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();
        Name = "Root";
        nameScope.Register("Root", this);

        // The clip grid's cell templates its columns name: the # column's clip cell (the clip's order,
        // play, download and error state, with the converters it takes) and the title's text and its
        // auto-suggest editor.
        Resources["MatchingEnumToBoolConverter"] = new Pelberia.Editor.View.ValueConverters.MatchingEnumToBoolConverter();
        Resources["ValueNotNullToBoolConverter"] = new Pelberia.Themes.Avalonia.ValueConverters.ValueNotNullToBoolConverter();
        Resources["ProgressCellTemplate"] = new FuncControlTemplate<DataGridCell>((cell, _) => CreateClipCellTemplate().Build(cell.DataContext)!);
        Resources["TitleCellTemplate"] = CodeDataTemplate.Of<CustomerClipRowBaseViewModel>(() => new Panel
        {
            Children = { new TextBlock { Margin = (Thickness)FindStaticResource("DataGridTextColumnCellTextBlockMargin"), [!TextBlock.TextProperty] = new Binding("Title") } }
        });
        Resources["AutoSuggestEditingTemplate"] = CodeDataTemplate.Of<CustomerClipRowBaseViewModel>(() => new AutoSuggestTextBox
        {
            Classes = { "ToolTipValidationError" },
            Padding = new Thickness(5, 0, 5, 0),
            VerticalAlignment = VerticalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Center
        });
        // The further columns' cells, as the left-out markup draws them: a trimmed text of the row's
        // value (the time columns through the duration converters of Playlist.Panel.axaml, In and Out
        // Point as PlaylistPanel.axaml's InPointTemplate and OutPointTemplate, the text overlay as
        // PlaylistPanel.UserControlVersion.axaml's), and text boxes to edit them, read-only where the row says so.
        var durationWithZeros = new Pelberia.Editor.View.ValueConverters.TimeSpanToStringConverter { DefaultValue = Pelberia.Editor.View.ValueConverters.TimeSpanToStringConverter.DefaultValueType.Zeros };
        var duration = new Pelberia.Editor.View.ValueConverters.TimeSpanToStringConverter { DefaultValue = Pelberia.Editor.View.ValueConverters.TimeSpanToStringConverter.DefaultValueType.Empty };
        // The chat cell is the clip's new-message button (its compose flyout) and last message, with
        // the converters Playlist.Panel.axaml declares for it.
        Resources["BoolToFontStyleConverter"] = new Pelberia.Themes.Avalonia.ValueConverters.BoolToFontStyleConverter { FalseValue = global::Avalonia.Media.FontStyle.Normal, TrueValue = global::Avalonia.Media.FontStyle.Italic };
        Resources["MessageStatsToGeometryConverter"] = new Pelberia.Editor.View.Converters.MessageStatsToGeometryConverter();
        // The # cell's message strip, coloured as the Messages pane's unread mark (MessagesPane.axaml).
        Resources["UnreadToMessageIndicatorBrushConverter"] = new Pelberia.Themes.Avalonia.ValueConverters.BoolToValueConverter<global::Avalonia.Media.IBrush> { FalseValue = (global::Avalonia.Media.IBrush)FindStaticResource("Transparent"), TrueValue = (global::Avalonia.Media.IBrush)FindStaticResource("HasMessage") };
        Resources["ChatCellTemplate"] = CodeDataTemplate.Of<CustomerClipRowBaseViewModel>(BuildNewMessageButton);
        Resources["TextOverlayCellTemplate"] = TextCellTemplate("SimpleTextOverlay", null);
        Resources["TextOverlayEditingCellTemplate"] = EditingCellTemplate("IsSlide");
        Resources["DurationCellTemplate"] = TextCellTemplate("Duration", durationWithZeros);
        Resources["DurationEditingCellTemplate"] = EditingCellTemplate("DurationIsReadOnly");
        Resources["InPointCellTemplate"] = TextCellTemplate("InPointTime", duration);
        Resources["InPointEditingCellTemplate"] = EditingCellTemplate(null);
        Resources["OutPointCellTemplate"] = TextCellTemplate("OutPointTime", duration);
        Resources["OutPointEditingCellTemplate"] = EditingCellTemplate(null);
        Resources["MediaInPointCellTemplate"] = TextCellTemplate("MediaInPointTime", duration);
        Resources["MediaOutPointCellTemplate"] = TextCellTemplate("MediaOutPointTime", duration);

        InitializeStyles();

        var busyIndicator = new BusyIndicator();
        Content = busyIndicator;
        busyIndicator.Bind(BusyIndicator.IsBusyProperty, new Binding("IsLoading"));

        var dockPanel = new DockPanel();
        busyIndicator.Content = dockPanel;

        EditViewSearchBar = new EditViewSearchBar();
        dockPanel.Children.Add(EditViewSearchBar);
        EditViewSearchBar.Name = "EditViewSearchBar";
        nameScope.Register("EditViewSearchBar", EditViewSearchBar);
        DockPanel.SetDock(EditViewSearchBar, Dock.Top);

        SplitFoldersAndContent = new HorizontalSplitPane();
        dockPanel.Children.Add(SplitFoldersAndContent);
        SplitFoldersAndContent.Name = "SplitFoldersAndContent";
        nameScope.Register("SplitFoldersAndContent", SplitFoldersAndContent);
        SplitFoldersAndContent.Bind(SplitPane.AllowResizeProperty, new Binding("LayoutOptions.IsPaneExpanded"));
        SplitFoldersAndContent.Bind(SplitPane.DragCompletedCommandProperty, new Binding("LayoutOptions.PaneDragCompleted"));
        SplitFoldersAndContent.SetValue(SplitPane.SplitterLineBrushProperty, FindStaticResource("P8"));
        SplitFoldersAndContent.SplitterLineVisibility = SplitterLineVisibility.Visible;

        SplitPaneLeftContent = new SplitPaneContent();
        SplitFoldersAndContent.FormerContent = SplitPaneLeftContent;
        SplitPaneLeftContent.Name = "SplitPaneLeftContent";
        nameScope.Register("SplitPaneLeftContent", SplitPaneLeftContent);
        SplitPaneLeftContent.MinWidth = 50;

        gridPlayList = new PlaylistGridView();
        SplitPaneLeftContent.Content = gridPlayList;
        InitializePlaylistGrid(nameScope);

        SplitFoldersAndContentLaterContent = new SplitPaneContent();
        SplitFoldersAndContent.LatterContent = SplitFoldersAndContentLaterContent;
        SplitFoldersAndContentLaterContent.Name = "SplitFoldersAndContentLaterContent";
        nameScope.Register("SplitFoldersAndContentLaterContent", SplitFoldersAndContentLaterContent);
        SplitFoldersAndContentLaterContent.MinWidth = 15;
        SplitFoldersAndContentLaterContent.CollapsedLength = new GridLength(15, GridUnitType.Pixel);
        SplitFoldersAndContentLaterContent.Bind(SplitPaneContent.IsEmptyProperty,
            new Binding("!LayoutOptions.IsPaneExpanded") { Mode = BindingMode.TwoWay });
        SplitFoldersAndContentLaterContent.Bind(SplitPaneContent.LengthProperty,
            new Binding("LayoutOptions.PaneWidth")
            {
                FallbackValue = CommonGridLength.OnePixelValue,
                Mode = BindingMode.TwoWay,
            });

        var sidebarGrid = new Grid();
        SplitFoldersAndContentLaterContent.Content = sidebarGrid;

        ShotChartSidebar = new Expander();
        sidebarGrid.Children.Add(ShotChartSidebar);
        InitializeShotChartSidebar(nameScope);

        var infoBubbleGrid = new Grid
        {
            Width = 10,
            Height = 45,
            Margin = new Thickness(1, 0, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center,
        };
        sidebarGrid.Children.Add(infoBubbleGrid);

        var infoBubbleContainer = new InfoBubbleContainer
        {
            BubblePlacementMode = BubblePlacementMode.Right,
            InfoBubbleKind = InfoBubbleKind.ShotChartExpander,
        };
        infoBubbleGrid.Children.Add(infoBubbleContainer);
        infoBubbleContainer.Bind(InfoBubbleContainer.InfoBubbleProviderProperty, new Binding("InfoBubbleProvider"));

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Returns a template whose factory makes a new TextBlock for each cell, bound one way to the
    /// row member named by path. When converter is null the raw value is shown. For example,
    /// DurationCellTemplate passes "Duration" with the Zeros converter, while the In and Out Point
    /// cells pass the Empty one.
    /// </summary>
    private global::Avalonia.Markup.Xaml.Templates.DataTemplate TextCellTemplate(string path, global::Avalonia.Data.Converters.IValueConverter? converter) =>
        CodeDataTemplate.Of<CustomerClipRowBaseViewModel>(() =>
        {
            // Hit testing is off, so pointer input goes past the text to the cell. Text too long
            // for the column is cut with an ellipsis.
            var textBlock = new TextBlock
            {
                Margin = (Thickness)FindStaticResource("DataGridTextColumnCellTextBlockMargin"),
                VerticalAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false,
                TextTrimming = global::Avalonia.Media.TextTrimming.CharacterEllipsis,
                [!TextBlock.TextProperty] = new Binding(path) { Converter = converter, Mode = BindingMode.OneWay }
            };
            return textBlock;
        });

    // The column binds the box's text to the row's value; readOnlyPath names the row's member that
    // makes it read-only.
    private static global::Avalonia.Markup.Xaml.Templates.DataTemplate EditingCellTemplate(string? readOnlyPath) =>
        CodeDataTemplate.Of<CustomerClipRowBaseViewModel>(() =>
        {
            // The class, padding and alignments match the AutoSuggestTextBox used as the title
            // editor.
            var textBox = new TextBox
            {
                Classes = { "ToolTipValidationError" },
                Padding = new Thickness(5, 0, 5, 0),
                VerticalAlignment = VerticalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            // A null path leaves the box always editable; the In Point and Out Point editors pass
            // null. The text overlay passes IsSlide and Duration passes DurationIsReadOnly.
            if (readOnlyPath != null)
            {
                // Prefixing DataContext makes the path read from the row, so "IsSlide" becomes
                // DataContext.IsSlide.
                textBox.Bind(TextBox.IsReadOnlyProperty, CreateCellBinding("DataContext." + readOnlyPath));
            }
            return textBox;
        });

    /// <summary>
    /// Configures the clip grid after it has been placed in the left pane, then attaches its
    /// behaviors in order. Columns are not generated from the items; they come from the
    /// PlaylistColumns binding.
    /// </summary>
    private void InitializePlaylistGrid(NameScope nameScope)
    {
        gridPlayList.Name = "gridPlayList";
        nameScope.Register("gridPlayList", gridPlayList);
        // Keys pressed in the grid go to GridViewKeyHandler through the hot key behavior.
        HotKeyBehavior.SetKeyHandler(gridPlayList, KeyHandlers.GridViewKeyHandler);
        gridPlayList.AutoGenerateColumns = false;
        gridPlayList.BorderThickness = new Thickness(0, 1, 0, 0);
        gridPlayList.CanUserReorderColumns = true;
        gridPlayList.CanUserResizeColumns = true;
        gridPlayList.BindClass("DarkStyle", new Binding("IsDarkStyle"), null);
        gridPlayList.SetValue(Control.ContextMenuProperty, FindStaticResource("AutoGeneratedContextMenuWithCustomViews"));
        gridPlayList.Bind(GridView.FilterOptionsProperty, new Binding("FilterOptionsProvider"));
        gridPlayList.Bind(GridView.FiltersProperty, new Binding("Filters"));
        gridPlayList.HeadersVisibility = DataGridHeadersVisibility.Column;
        // The binding is OneWayToSource, so the grid reports its editing state to the view model
        // and the view model cannot start or stop editing this way.
        gridPlayList.Bind(GridView.IsEditingProperty, new Binding("IsEditing") { Mode = BindingMode.OneWayToSource });
        gridPlayList.Bind(PlaylistGridView.IsGroupingEnabledProperty, new Binding("IsGroupingEnabled"));
        // The "!" negates the value, so the grid is read-only whenever CanEdit is false.
        gridPlayList.Bind(DataGrid.IsReadOnlyProperty, new Binding("!CanEdit"));
        gridPlayList.Bind(DataGrid.ItemsSourceProperty, new Binding("ItemsProxy"));
        gridPlayList.Bind(PlaylistGridView.PlaylistColumnsProperty, new Binding("PlaylistColumns"));
        gridPlayList.SetValue(DataGrid.RowGroupThemeProperty, FindStaticResource("RowGroupTheme"));
        gridPlayList.UseCustomFilters = true;
        // With extended selection, SelectedItem carries only one row; the full set is pushed to
        // SelectedItems by MultiSelectDataGridBehavior below.
        gridPlayList.Bind(DataGrid.SelectedItemProperty, new Binding("SelectedItem") { Mode = BindingMode.TwoWay });
        gridPlayList.SelectionMode = DataGridSelectionMode.Extended;

        var behaviors = Interaction.GetBehaviors(gridPlayList);

        var restrictDoubleClickBehavior = new RestrictDoubleClickToEditDataGridBehavior();
        // The behavior bindings use the grid as Source with a DataContext prefix, so they resolve
        // against the grid's view model rather than the behavior's own context.
        restrictDoubleClickBehavior.Bind(RestrictDoubleClickToEditDataGridBehavior.EditBeginningCommandProperty,
            new Binding("DataContext.BeginningEditCommand") { Source = gridPlayList });
        behaviors.Add(restrictDoubleClickBehavior);

        // Both this and the Enter key behavior below invoke RowActivatedCommand, so a double tap
        // and Enter activate a row the same way.
        var doubleTappedBehavior = new InvokeCommandOnDoubleTappedDataGridBehavior();
        doubleTappedBehavior.Bind(InvokeCommandOnDoubleTappedDataGridBehavior.CommandProperty, new Binding("DataContext.RowActivatedCommand") { Source = gridPlayList });
        behaviors.Add(doubleTappedBehavior);

        // The event is named by a string and matched at runtime to the grid's CellEditEnding
        // event. Each firing invokes CellEditEndedCommand.
        var cellEditEndingTrigger = new EventTriggerBehavior { EventName = "CellEditEnding" };
        var cellEditEndingAction = new InvokeCommandAction();
        cellEditEndingAction.Bind(InvokeCommandActionBase.CommandProperty, new Binding("DataContext.CellEditEndedCommand") { Source = gridPlayList });
        cellEditEndingTrigger.Actions.Add(cellEditEndingAction);
        behaviors.Add(cellEditEndingTrigger);

        var multiSelectBehavior = new MultiSelectDataGridBehavior();
        multiSelectBehavior.Bind(MultiSelectDataGridBehavior.SelectedItemsProperty, new Binding("DataContext.SelectedItems") { Source = gridPlayList });
        behaviors.Add(multiSelectBehavior);

        behaviors.Add(new EditFirstEditableCellOfSelectedRowOnTab());

        var enterKeyBehavior = new KeyToCommandBehavior { Key = Key.Enter };
        enterKeyBehavior.Bind(KeyToCommandBehavior.CommandProperty, new Binding("DataContext.RowActivatedCommand") { Source = gridPlayList });
        behaviors.Add(enterKeyBehavior);

        behaviors.Add(new CancelStopEditingWithValidationErrorsBehavior());
        behaviors.Add(new SmartSortBehavior());
        behaviors.Add(new PreventingLeftClickDeselectionDataGridBehavior());
        behaviors.Add(new AutoScrollWhenDraggingBehavior());
        behaviors.Add(new PlaylistClipsDragDropBehavior());
        behaviors.Add(new PlaylistFileNamesDropBehavior());

        // The position and visibility behaviors share the grid name "Playlist" and the same
        // Placement binding.
        var columnsPositionBehavior = new PersistingColumnsPositionDataGridBehavior { GridName = "Playlist" };
        columnsPositionBehavior.Bind(PersistingColumnsDataGridBehavior.PlacementProperty, new Binding("DataContext.Placement") { Source = gridPlayList });
        behaviors.Add(columnsPositionBehavior);

        var columnsVisibilityBehavior = new PersistingColumnsVisibilityDataGridBehavior { GridName = "Playlist" };
        columnsVisibilityBehavior.Bind(PersistingColumnsDataGridBehavior.PlacementProperty, new Binding("DataContext.Placement") { Source = gridPlayList });
        behaviors.Add(columnsVisibilityBehavior);

        var restoreScrollBehavior = new RestoreVerticalScrollDataGridBehavior();
        // The binding is two way, so the scroll offset is written to the view model and read back
        // when the grid is restored.
        restoreScrollBehavior.Bind(RestoreVerticalScrollDataGridBehavior.VerticalScrollValueProperty,
            new Binding("DataContext.VerticalScrollValue") { Source = gridPlayList, Mode = BindingMode.TwoWay });
        behaviors.Add(restoreScrollBehavior);

        behaviors.Add(new ScrollToSelectedOnLoadDataGridBehavior());
    }

    /// <summary>
    /// The expander's expanded state and the latter pane's empty state point the same way.
    /// Expanding the sidebar marks the pane non-empty, which then flows through the pane's two-way
    /// binding into LayoutOptions.IsPaneExpanded. Collapsing it shrinks the pane back to its 15
    /// pixel collapsed length.
    /// </summary>
    private void InitializeShotChartSidebar(NameScope nameScope)
    {
        // Sets up the sidebar on the latter pane. It runs after SplitFoldersAndContentLaterContent
        // exists, because the IsExpanded binding uses that pane as its Source.
        ShotChartSidebar.Name = "ShotChartSidebar";
        nameScope.Register("ShotChartSidebar", ShotChartSidebar);
        ShotChartSidebar.HorizontalAlignment = HorizontalAlignment.Stretch;
        ShotChartSidebar.HorizontalContentAlignment = HorizontalAlignment.Stretch;
        ShotChartSidebar.Classes.Add("SideBarExpanderStyle");
        // The sidebar carries the Attention class while ShotChart.IsAttention is true.
        ShotChartSidebar.BindClass("Attention", new Binding("ShotChart.IsAttention"), null);
        ShotChartSidebar.ExpandDirection = ExpandDirection.Left;
        // The sidebar cannot be expanded or used unless ShotChart.IsSupportedSport is true.
        ShotChartSidebar.Bind(IsEnabledProperty, new Binding("ShotChart.IsSupportedSport"));
        ShotChartSidebar.Bind(Expander.IsExpandedProperty,
            new Binding("!IsEmpty") { Source = SplitFoldersAndContentLaterContent, Mode = BindingMode.TwoWay });
        ScrollViewer.SetHorizontalScrollBarVisibility(ShotChartSidebar, ScrollBarVisibility.Disabled);
        ScrollViewer.SetVerticalScrollBarVisibility(ShotChartSidebar, ScrollBarVisibility.Disabled);

        var shotChartGrid = new Grid();
        ShotChartSidebar.Content = shotChartGrid;

        ShotChartPresenter = new ShotChartPresenter();
        shotChartGrid.Children.Add(ShotChartPresenter);
        // The presenter's DataContext is the shot chart view model, not the panel's view model.
        ShotChartPresenter.Bind(DataContextProperty, new Binding("ShotChart"));
        ShotChartPresenter.Name = "ShotChartPresenter";
        nameScope.Register("ShotChartPresenter", ShotChartPresenter);
        // As in the Sequencer, a ShotChartView draws the chart, fed the view model's shot chart.
        var shotChartView = new ShotChartView { ShowLegend = true, ShowDeleteIcon = false, ShowZonesIcon = false, ShowRotateIcon = false, ShowCourtTypeLabel = false };
        ShotChartPresenter.SetView(shotChartView);
        // The view gets its view model in code, not by binding. On each data context change, the
        // current ViewModel's ShotChart is assigned; when ViewModel is null, the previous chart
        // stays.
        DataContextChanged += (_, _) => { if (ViewModel is { } vm) shotChartView.ViewModel = vm.ShotChart; };

        // Clips are dragged off the chart through the presenter's drag interaction.
        var shotChartDragDropBehavior = new ShotChartPresenterClipsDragDropBehavior();
        Interaction.GetBehaviors(ShotChartPresenter).Add(shotChartDragDropBehavior);

        // The view's own zones icon is hidden. This toggle sits in the same grid cell as the
        // presenter, runs ToggleZoningCommand and shows IsZoningEnabled.
        var zonesToggleButton = new ImageToggleButton();
        shotChartGrid.Children.Add(zonesToggleButton);
        zonesToggleButton.Classes.Add("ZonesIcon");
        zonesToggleButton.Bind(Button.CommandProperty, new Binding("ShotChart.ToggleZoningCommand"));
        zonesToggleButton.Bind(ImageToggleButton.IsToggledProperty, new Binding("ShotChart.IsZoningEnabled"));
    }

    /// <summary>
    /// Every style is built through AddStyle, so each brush and template is looked up once, at
    /// creation. The four helpers end in Template(), so selectors built on them reach named parts
    /// inside a ProgressCellStyle cell's template. Those parts are styled by row hover, and by
    /// selection while the grid has or lacks keyboard focus.
    /// </summary>
    private void InitializeStyles()
    {
        Func<Selector, Selector> rowNotPointerOverProgressCell = x => x
            .OfType<DataGridRow>().PropertyEquals(InputElement.IsPointerOverProperty, false)
            .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template();
        Func<Selector, Selector> rowPointerOverProgressCell = x => x
            .OfType<DataGridRow>().PropertyEquals(InputElement.IsPointerOverProperty, true)
            .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template();
        Func<Selector, Selector> unfocusedSelectedProgressCell = x => x
            .OfType<DataGrid>().PropertyEquals(InputElement.IsKeyboardFocusWithinProperty, false)
            .Descendant().OfType<DataGridRow>().Class(":selected")
            .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template();
        Func<Selector, Selector> focusedSelectedProgressCell = x => x
            .OfType<DataGrid>().PropertyEquals(InputElement.IsKeyboardFocusWithinProperty, true)
            .Descendant().OfType<DataGridRow>().Class(":selected")
            .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template();

        // The DarkStyle cell backgrounds cover idle, selected, hovered, and selected while
        // hovered.
        AddStyle(x => x.OfType<DataGridRow>().PropertyEquals(InputElement.IsPointerOverProperty, false)
                .Descendant().OfType<DataGridCell>().Class("DarkStyle"),
            (TemplatedControl.BackgroundProperty, "P10"));
        AddStyle(x => x.OfType<DataGridRow>().Class(":selected")
                .Descendant().OfType<DataGridCell>().Class("DarkStyle"),
            (TemplatedControl.BackgroundProperty, "RowSelectedBackgroundBrush"));
        AddStyle(x => x.OfType<DataGridRow>().PropertyEquals(InputElement.IsPointerOverProperty, true)
                .Descendant().OfType<DataGridCell>().Class("DarkStyle"),
            (TemplatedControl.BackgroundProperty, "RowActiveBackgroundBrush"));
        // This style is added after the separate selected and hover styles, so when both states
        // hold its brush applies, because later styles in the collection win.
        AddStyle(x => x.OfType<DataGridRow>().Class(":selected").PropertyEquals(InputElement.IsPointerOverProperty, true)
                .Descendant().OfType<DataGridCell>().Class("DarkStyle"),
            (TemplatedControl.BackgroundProperty, "RowSelectedActiveBackgroundBrush"));
        // A selected row in a grid without keyboard focus gets P7 instead of the selected brush.
        AddStyle(x => x.OfType<DataGrid>().PropertyEquals(InputElement.IsKeyboardFocusWithinProperty, false)
                .Descendant().OfType<DataGridRow>().Class(":selected")
                .Descendant().OfType<DataGridCell>().Class("DarkStyle"),
            (TemplatedControl.BackgroundProperty, "P7"));
        // This style needs ProgressCellTemplate to be in Resources already; otherwise the setter
        // would get null.
        AddStyle(x => x.OfType<DataGridCell>().Class("ProgressCellStyle"),
            (TemplatedControl.TemplateProperty, "ProgressCellTemplate"));

        // In rows without the pointer over them, the download bar and play icon use the P10
        // family.
        AddStyle(x => rowNotPointerOverProgressCell(x).OfType<ProgressBar>().Name("progressDownload"),
            (TemplatedControl.BackgroundProperty, "P9"),
            (TemplatedControl.ForegroundProperty, "P10"));
        AddStyle(x => rowNotPointerOverProgressCell(x).OfType<Path>().Name("playIcon"),
            (Shape.FillProperty, "P10T1"));

        AddStyle(x => unfocusedSelectedProgressCell(x).OfType<Path>().Name("playIcon"),
            (Shape.FillProperty, "P8T3"));
        AddStyle(x => unfocusedSelectedProgressCell(x).OfType<TextBlock>(),
            (TextBlock.ForegroundProperty, "P8T3"));
        AddStyle(x => unfocusedSelectedProgressCell(x).OfType<ProgressBar>().Name("progressDownload"),
            (TemplatedControl.BackgroundProperty, "P7"),
            (TemplatedControl.ForegroundProperty, "P8"));

        // Focus decides the palette: a focused grid's selected cells use the S colours, an
        // unfocused grid's cells use P8T3 and P7/P8.
        AddStyle(x => focusedSelectedProgressCell(x).OfType<Path>().Name("playIcon"),
            (Shape.FillProperty, "S8T3"));
        AddStyle(x => focusedSelectedProgressCell(x).OfType<TextBlock>(),
            (TextBlock.ForegroundProperty, "S8T3"));
        AddStyle(x => focusedSelectedProgressCell(x).OfType<ProgressBar>().Name("progressDownload"),
            (TemplatedControl.BackgroundProperty, "S7"),
            (TemplatedControl.ForegroundProperty, "S8"));

        AddStyle(x => rowPointerOverProgressCell(x).OfType<ProgressBar>().Name("progressDownload"),
            (TemplatedControl.BackgroundProperty, "P7"),
            (TemplatedControl.ForegroundProperty, "P8"));
        // Added after the hover style above, this restores S7/S8 for a hovered selected row.
        // Without it, hover on a focused selection would turn the bar P7/P8.
        AddStyle(x => x.OfType<DataGridRow>().PropertyEquals(InputElement.IsPointerOverProperty, true).Class(":selected")
                .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template()
                .OfType<ProgressBar>().Name("progressDownload"),
            (TemplatedControl.BackgroundProperty, "S7"),
            (TemplatedControl.ForegroundProperty, "S8"));
        AddStyle(x => rowPointerOverProgressCell(x).OfType<Path>().Name("playIcon"),
            (Shape.FillProperty, "P9T2"));
        AddStyle(x => rowPointerOverProgressCell(x).OfType<TextBlock>(),
            (TextBlock.ForegroundProperty, "P9T2"));

        // These selectors have no ProgressCellStyle or Template step, so they reach any playIcon
        // path or orderText block in a selected row.
        AddStyle(x => x.OfType<DataGridRow>().Class(":selected").Descendant().OfType<Path>().Name("playIcon"),
            (Shape.FillProperty, "P9T2"));
        AddStyle(x => x.OfType<DataGridRow>().Class(":selected").Descendant().OfType<TextBlock>().Name("orderText"),
            (TextBlock.ForegroundProperty, "S7T2"));
        AddStyle(x => x.OfType<DataGridRow>().Class(":selected").Class(":pointerover")
                .Descendant().OfType<Path>().Name("playIcon"),
            (Shape.FillProperty, "P9T2"));
        // Text carrying the MediaSyncFailed class uses the S7T2 foreground.
        AddStyle(x => x.OfType<TextBlock>().Class("MediaSyncFailed"),
            (TextBlock.ForegroundProperty, "S7T2"));
        // Restyles the frozen grid inside each row group header's template.
        AddStyle(x => x.OfType<DataGridRowGroupHeader>().Template().OfType<DataGridFrozenGrid>(),
            (Panel.BackgroundProperty, "P10"),
            (TextElement.ForegroundProperty, "P10T2"));
        // Is<> matches GridHeaderDecorator and any subclass, but only those with the
        // UserTagCategoryHeader class.
        AddStyle(x => x.Is<GridHeaderDecorator>().Class("UserTagCategoryHeader"),
            (TemplatedControl.BackgroundProperty, "P10"),
            (TemplatedControl.ForegroundProperty, "P10T1"));
    }

    /// <summary>
    /// Each tuple becomes a setter whose value is resolved now through FindStaticResource. A later
    /// change to that resource does not reach the style, and a key that is not found gives the
    /// setter a null value.
    /// </summary>
    private void AddStyle(Func<Selector, Selector> selector, params (AvaloniaProperty Property, string ResourceKey)[] setters)
    {
        var style = new Style(selector);
        foreach (var (property, resourceKey) in setters)
            style.Setters.Add(new Setter(property, FindStaticResource(resourceKey)));
        Styles.Add(style);
    }

    /// <summary>
    /// Tries the panel's TryFindResource first and then Application.Current's. Returns null when
    /// neither finds the key or there is no current application.
    /// </summary>
    private object FindStaticResource(string key)
    {
        object value = null;
        if (!this.TryFindResource(key, out value))
            Application.Current?.TryFindResource(key, out value);
        return value;
    }
}

/*
 * Builds, entirely in code, the visual tree of a control that shows an at-bat's details for
 * bullpen practice. On one side it shows a pitch chart: a batter image, a grid of selectable zones
 * and a list of pitches placed by position. On the other side it shows command buttons, a CSV menu
 * and a tab strip that drives a carousel of detail views. InitializeComponent creates one
 * NameScope and passes it to every builder, and each builder registers its named elements there.
 * That shared scope is what lets the element-name bindings (the zone scale and the carousel index)
 * find their targets. The scope is attached to the control and completed only after every child
 * has been built, because registering into a completed scope is not allowed.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Pelberia.Baseball.App.Resources;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Controls;
using MasterResources = Pelberia.Baseball.Resources.Core.Master;

namespace Pelberia.Baseball.App.Practice;

public partial class AtBatDetailsForBullpenControl : UserControl
{
    public AtBatDetailsForBullpenControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Order matters here: templates and styles go on first, then the tree is built and registered,
    /// and only then is the scope attached and completed. Any new named element must be registered
    /// before Complete, under a name not already used in this scope.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();

        DataTemplates.Add(new ValueDataTemplateSelector
        {
            DataType = typeof(PitchViewModelWrapper),
            ValueConverter = Game.AtBatDetailsControl.PitchWrapperTypeKeySelector,
            DefaultDataTemplate = new FuncDataTemplate<object>((_, _) => BuildPitchWrapperView()),
        });

        var toolTipStyle = new Style(x => x.OfType<ToolTip>());
        toolTipStyle.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, new DynamicResourceExtension("FontSizeRegular")));
        toolTipStyle.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, new DynamicResourceExtension("AppButtonHoverBrush")));
        Styles.Add(toolTipStyle);

        var root = new Grid
        {
            Name = "root",
            ColumnDefinitions = new ColumnDefinitions("*,Auto,*,Auto"),
        };
        Content = root;
        nameScope.Register("root", root);
        root.Bind(DataContextProperty, new Binding("AtBatDetails"));

        root.Children.Add(BuildChartGrid(nameScope));
        root.Children.Add(BuildDetailsGrid(nameScope));

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Lays out a three-row grid. Row 0 holds the player caption, row 1 holds the summary column
    /// (column 0) next to the pitch chart (column 2), and row 2 holds the view-switch buttons
    /// (column 2).
    /// </summary>
    private Grid BuildChartGrid(NameScope nameScope)
    {
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*"),
            Margin = new Thickness(0, 11, 0, 0),
            RowDefinitions = new RowDefinitions("24,*,Auto"),
        };

        var selectedPlayer = new TextBlock
        {
            Name = "selectedPlayer",
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        grid.Children.Add(selectedPlayer);
        nameScope.Register("selectedPlayer", selectedPlayer);
        selectedPlayer.Classes.Add("atBatDetailsPlayer");
        Grid.SetColumn(selectedPlayer, 2);
        // The caption is recomputed whenever the pitcher, the selected pitch or Model changes. The
        // pitcher's name has already been turned into a full name before
        // PitcherWithOptionalPitchHandConverter combines the three values.
        selectedPlayer.Bind(TextBlock.TextProperty, new MultiBinding
        {
            Converter = PitcherWithOptionalPitchHandConverter,
            Bindings =
            {
                new Binding("StateBeforePitch.PitcherShift.Player") { Converter = Converters.PlayerFullName },
                new Binding("SelectedPitch"),
                new Binding("Model"),
            },
        });

        var summaryPanel = new StackPanel
        {
            Margin = new Thickness(0, 5, 0, 0),
            MinWidth = 100,
        };
        grid.Children.Add(summaryPanel);
        Grid.SetRow(summaryPanel, 1);

        var squareInfo = new BullpenGroupSquareInfo
        {
            AtBatLabelForeground = new ImmutableSolidColorBrush(Colors.White),
            Height = 70,
            Margin = new Thickness(4),
            Width = 60,
        };
        summaryPanel.Children.Add(squareInfo);
        squareInfo.Bind(InningSquareInfo.AtBatProperty, new Binding("Model"));
        // Unlike the tooltip style, this brush is looked up once at build time, so it does not
        // follow later resource changes. If there is no current Application, the value set is
        // null.
        squareInfo.SetValue(InningSquareInfo.PlayerLabelForegroundProperty, Application.Current?.FindResource("AppDarkBlueBrush"));

        var pitchTypes = new ItemsControl
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            MaxWidth = 115,
            MinWidth = 80,
            ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildPitchTypeView()),
        };
        summaryPanel.Children.Add(pitchTypes);
        // One pitch-type row is built by BuildPitchTypeView for each entry of
        // Model.PitchTypesByCategory.
        pitchTypes.Bind(ItemsControl.ItemsSourceProperty, new Binding("Model.PitchTypesByCategory"));

        grid.Children.Add(BuildPitchChartPanel(nameScope));

        var viewSwitchPanel = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Orientation = Orientation.Horizontal,
            Spacing = 20,
        };
        grid.Children.Add(viewSwitchPanel);
        Grid.SetColumn(viewSwitchPanel, 2);
        Grid.SetRow(viewSwitchPanel, 2);
        // Both buttons bind their commands by path against AtBatDetails. Their order here sets
        // their left-to-right order in the panel.
        viewSwitchPanel.Children.Add(CreateViewSwitchButton("SwitchToPitchersViewCommand", MasterResources.PitchersView));
        viewSwitchPanel.Children.Add(CreateViewSwitchButton("SwitchToBattersViewCommand", MasterResources.BattersView));

        return grid;
    }

    /// <summary>
    /// Stacks three layers in one Panel, in this order: the batter image at the bottom, the zone
    /// grid above it, and the pitch list on top. Later children draw over earlier ones.
    /// </summary>
    private Panel BuildPitchChartPanel(NameScope nameScope)
    {
        var pitchChartPanel = new Panel
        {
            Name = "pitchChartPanel",
            Margin = new Thickness(20, 10, 20, 10),
            MinHeight = 150,
            MinWidth = 150,
        };
        nameScope.Register("pitchChartPanel", pitchChartPanel);
        Grid.SetColumn(pitchChartPanel, 2);
        Grid.SetRow(pitchChartPanel, 1);

        var batterImage = new Image
        {
            Name = "pitchChartBatterImage",
            HorizontalAlignment = HorizontalAlignment.Center,
            Opacity = 0.7,
            Stretch = Stretch.UniformToFill,
            VerticalAlignment = VerticalAlignment.Center,
        };
        pitchChartPanel.Children.Add(batterImage);
        nameScope.Register("pitchChartBatterImage", batterImage);
        ControlBoundsHelper.SetUpdateFromParentBounds(batterImage, UpdateFromParentBoundsMode.All);
        // The background image depends on the viewpoint, the batting hand of the selected pitch
        // and Model together. Any of the three changing re-runs PitchViewPointToBkImageForBullpen.
        batterImage.Bind(Image.SourceProperty, new MultiBinding
        {
            Converter = PitchViewPointToBkImageForBullpen,
            Bindings =
            {
                new Binding("PitchViewPoint"),
                new Binding("SelectedPitch.Model.BatHand"),
                new Binding("Model"),
            },
        });

        var zonesViewbox = new Viewbox
        {
            RenderTransformOrigin = new RelativePoint(0.499, 0.5, RelativeUnit.Relative),
        };
        pitchChartPanel.Children.Add(zonesViewbox);
        ControlBoundsHelper.SetUpdateFromParentBounds(zonesViewbox, UpdateFromParentBoundsMode.All);
        // The nearest UserControl ancestor of the viewbox is this control. So the zones bind to
        // this control's own DataContext, not to the AtBatDetails that root inherits. This is the
        // object whose PitchZones the zones index into.
        zonesViewbox.Bind(DataContextProperty, new Binding("DataContext") { RelativeSource = ParentUserControl() });

        var zonesScale = new ScaleTransform();
        // The X scale follows PitchViewPoint through BullpenInvertZones, so the zone grid can be
        // scaled or flipped horizontally about the origin set above. The path is resolved from
        // pitchChartPanel, which still inherits AtBatDetails, unlike the viewbox.
        zonesScale.Bind(ScaleTransform.ScaleXProperty, new Binding("DataContext.PitchViewPoint")
        {
            ElementName = "pitchChartPanel",
            NameScope = new WeakReference<INameScope>(nameScope),
            Converter = BullpenInvertZones,
        });
        zonesViewbox.RenderTransform = zonesScale;
        zonesViewbox.Child = BuildZonesCanvas(nameScope);

        pitchChartPanel.Children.Add(BuildPitchList());

        return pitchChartPanel;
    }

    /// <summary>
    /// Places the zones on a fixed 300×300 canvas that the Viewbox stretches to fit. AddZone takes
    /// height before width. For example, zone5 (index 4) sits at left 136, top 127, 34 high and 27
    /// wide, so it covers x 136–163 and y 127–161, the centre of the inner 3×3 block.
    /// </summary>
    private Canvas BuildZonesCanvas(NameScope nameScope)
    {
        var canvas = new Canvas
        {
            Height = 300,
            Width = 300,
        };

        // Every zone is drawn at opacity 0.1. Its background comes from the IsSelected flag of the
        // PitchZones entry it is bound to, mapped through PitchZoneBackground.
        var zoneStyle = new Style(x => x.OfType<ContentControl>().Class("bullpenZone"));
        zoneStyle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new Binding("IsSelected") { Converter = PitchZoneBackground }));
        zoneStyle.Setters.Add(new Setter(OpacityProperty, 0.1));
        canvas.Styles.Add(zoneStyle);

        // Indices 0–8 fill the inner 3×3 block row by row, with columns starting at x 109, 136 and
        // 163 and rows at y 93, 127 and 161. Indices 9–24 form a 14-unit ring around that block.
        AddZone(canvas, nameScope, "zone1", 109, 93, 0, 34, 27);
        AddZone(canvas, nameScope, "zone2", 136, 93, 1, 34, 27);
        AddZone(canvas, nameScope, "zone3", 163, 93, 2, 34, 27);
        AddZone(canvas, nameScope, "zone4", 109, 127, 3, 34, 27);
        AddZone(canvas, nameScope, "zone5", 136, 127, 4, 34, 27);
        AddZone(canvas, nameScope, "zone6", 163, 127, 5, 34, 27);
        AddZone(canvas, nameScope, "zone7", 109, 161, 6, 34, 27);
        AddZone(canvas, nameScope, "zone8", 136, 161, 7, 34, 27);
        AddZone(canvas, nameScope, "zone9", 163, 161, 8, 34, 27);
        AddZone(canvas, nameScope, "zone10", 95, 79, 9, 14, 14);
        AddZone(canvas, nameScope, "zone11", 109, 79, 10, 14, 27);
        AddZone(canvas, nameScope, "zone12", 136, 79, 11, 14, 27);
        AddZone(canvas, nameScope, "zone13", 163, 79, 12, 14, 27);
        AddZone(canvas, nameScope, "zone14", 190, 79, 13, 14, 14);
        AddZone(canvas, nameScope, "zone15", 95, 93, 14, 34, 14);
        AddZone(canvas, nameScope, "zone16", 190, 93, 15, 34, 14);
        AddZone(canvas, nameScope, "zone17", 95, 127, 16, 34, 14);
        AddZone(canvas, nameScope, "zone18", 190, 127, 17, 34, 14);
        AddZone(canvas, nameScope, "zone19", 95, 161, 18, 34, 14);
        AddZone(canvas, nameScope, "zone20", 190, 161, 19, 34, 14);
        AddZone(canvas, nameScope, "zone21", 95, 195, 20, 14, 14);
        AddZone(canvas, nameScope, "zone22", 109, 195, 21, 14, 27);
        AddZone(canvas, nameScope, "zone23", 136, 195, 22, 14, 27);
        AddZone(canvas, nameScope, "zone24", 163, 195, 23, 14, 27);
        AddZone(canvas, nameScope, "zone25", 190, 195, 24, 14, 14);
        // The four outer corners use their own control templates. They take indices 25, 27, 30 and
        // 32.
        AddTemplatedZone(canvas, nameScope, "zone26", 0, 0, 25, 93, 109, () => BuildZone26Template());
        AddTemplatedZone(canvas, nameScope, "zone28", 190, 0, 27, 93, 110, () => BuildZone28Template());
        AddTemplatedZone(canvas, nameScope, "zone31", 0, 195, 30, 105, 109, () => BuildZone31Template());
        AddTemplatedZone(canvas, nameScope, "zone33", 190, 195, 32, 105, 110, () => BuildZone33Template());
        // The remaining outer strips reuse the column or row positions of the ring they extend.
        // The highest PitchZones index bound on this canvas is 44.
        AddZone(canvas, nameScope, "zone27_11", 109, 0, 33, 79, 27);
        AddZone(canvas, nameScope, "zone27_12", 136, 0, 34, 79, 27);
        AddZone(canvas, nameScope, "zone27_13", 163, 0, 35, 79, 27);
        AddZone(canvas, nameScope, "zone29_15", 0, 93, 36, 34, 95);
        AddZone(canvas, nameScope, "zone30_16", 204, 93, 37, 34, 96);
        AddZone(canvas, nameScope, "zone29_17", 0, 127, 38, 34, 95);
        AddZone(canvas, nameScope, "zone30_18", 204, 127, 39, 34, 96);
        AddZone(canvas, nameScope, "zone29_19", 0, 161, 40, 34, 95);
        AddZone(canvas, nameScope, "zone30_20", 204, 161, 41, 34, 96);
        AddZone(canvas, nameScope, "zone32_22", 109, 209, 42, 91, 27);
        AddZone(canvas, nameScope, "zone32_23", 136, 209, 43, 91, 27);
        AddZone(canvas, nameScope, "zone32_24", 163, 209, 44, 91, 27);

        return canvas;
    }

    /// <summary>
    /// Creates, positions, registers and styles one zone, and binds its data context to a single
    /// PitchZones entry. The name passed in must be unique within the scope.
    /// </summary>
    private static ContentControl AddZone(Canvas canvas, NameScope nameScope, string name, double left, double top, int index, double height, double width)
    {
        var zone = new ContentControl
        {
            Name = name,
            Height = height,
            Width = width,
        };
        canvas.Children.Add(zone);
        nameScope.Register(name, zone);
        Canvas.SetLeft(zone, left);
        Canvas.SetTop(zone, top);
        zone.Classes.Add("bullpenZone");
        zone.Bind(DataContextProperty, new Binding($"PitchZones[{index}]"));
        return zone;
    }

    /// <summary>
    /// Gives the zone a class equal to its own name, plus a style in the zone's own Styles that
    /// matches only that class. This way each corner gets its own template without touching other
    /// zones. buildTemplate runs again each time the template is applied.
    /// </summary>
    private static void AddTemplatedZone(Canvas canvas, NameScope nameScope, string name, double left, double top, int index, double height, double width, Func<Control> buildTemplate)
    {
        var zone = AddZone(canvas, nameScope, name, left, top, index, height, width);
        zone.Classes.Add(name);

        var templateStyle = new Style(x => x.OfType<ContentControl>().Class(name));
        templateStyle.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate((_, _) => buildTemplate())));
        zone.Styles.Add(templateStyle);
    }

    /// <summary>
    /// Overlays the pitches on the chart. Each item's position is computed from the viewpoint and
    /// the pitch's X and Y through PitchPositionToRelativePoint. The list is hidden while
    /// IsSprayChartVisible is true.
    /// </summary>
    private PositionListBox BuildPitchList()
    {
        var pitchList = new PositionListBox
        {
            BorderThickness = new Thickness(0),
            HorizontalAlignment = HorizontalAlignment.Center,
            IsHighlightedBinding = new Binding("IsHighlighted"),
            ItemSizeBinding = Game.AtBatDetailsControl.ItemSize,
            MinHeight = 250,
            MinWidth = 250,
            VerticalAlignment = VerticalAlignment.Center,
        };
        ControlBoundsHelper.SetUpdateFromParentBounds(pitchList, UpdateFromParentBoundsMode.All);
        pitchList.Bind(IsVisibleProperty, new Binding("!IsSprayChartVisible"));
        pitchList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Pitches"));
        // The binding is two-way, so clicking a pitch writes SelectedPitch back to the view model.
        // That in turn changes the caption and the batter image, which both depend on
        // SelectedPitch.
        pitchList.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedPitch") { Mode = BindingMode.TwoWay });

        // Only items in the highlighted state (driven by IsHighlightedBinding) get their
        // layoutTransformRoot template part scaled by 1.5. The style only finds that part if the
        // item template contains a LayoutTransformControl with that name.
        var highlightedStyle = new Style(x => x.OfType<PositionListBoxItem>().Class(":highlighted").Template().OfType<LayoutTransformControl>().Name("layoutTransformRoot"));
        highlightedStyle.Setters.Add(new Setter(RenderTransformProperty, new ScaleTransform(1.5, 1.5)));
        pitchList.Styles.Add(highlightedStyle);

        pitchList.PositionBinding = new MultiBinding
        {
            Converter = Converters.PitchPositionToRelativePoint,
            Bindings =
            {
                new Binding("PitchViewPoint") { Mode = BindingMode.OneWay },
                new Binding("Model.PositionX") { Mode = BindingMode.OneWay },
                new Binding("Model.PositionY") { Mode = BindingMode.OneWay },
            },
        };
        pitchList.BackgroundTemplate = new FuncDataTemplate<object>((_, _) => BuildPitchChartBackground());
        pitchList.ItemTemplate = new FuncDataTemplate<PitchViewModel>((_, _) => BuildPitchView());

        return pitchList;
    }

    /// <summary>
    /// Row 0 holds the play and refresh buttons on the left and the export menu plus tab strip on
    /// the right. Row 1 is a themed separator, and row 2 is a carousel whose page follows the
    /// selected tab.
    /// </summary>
    private Grid BuildDetailsGrid(NameScope nameScope)
    {
        var grid = new Grid
        {
            RowDefinitions = new RowDefinitions("Auto,Auto,*"),
        };
        Grid.SetColumn(grid, 2);

        var gameButtons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
        };
        grid.Children.Add(gameButtons);
        Grid.SetRow(gameButtons, 0);

        var playButton = new Button { Margin = new Thickness(0) };
        gameButtons.Children.Add(playButton);
        playButton.Classes.Add("PlayToPlayer");
        playButton.Bind(Button.CommandProperty, new Binding("PlayGameCommand"));
        // The play button keeps working when faded. Only its opacity depends on IsVideoAssetId.
        playButton.Bind(OpacityProperty, new Binding("IsVideoAssetId") { Converter = Converters.OpacityPitchEventByNoVideoAssetIdInEditorMode });
        ToolTip.SetTip(playButton, MasterResources.PlayFullGame);

        var refreshButton = new Button { Margin = new Thickness(0) };
        gameButtons.Children.Add(refreshButton);
        refreshButton.Classes.Add("refreshGame");
        // RefreshCommand is read from the nearest UserControl ancestor (this control) itself, not
        // from its data context.
        refreshButton.Bind(Button.CommandProperty, new Binding("RefreshCommand") { RelativeSource = ParentUserControl() });
        ToolTip.SetTip(refreshButton, MasterResources.Refresh);

        var exportPanel = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            Orientation = Orientation.Horizontal,
            Spacing = 20,
        };
        grid.Children.Add(exportPanel);
        Grid.SetRow(exportPanel, 0);

        var csvComboBox = new ComboBox
        {
            Name = "csvComboBox",
            BorderThickness = new Thickness(0),
            MaxDropDownHeight = 250,
        };
        exportPanel.Children.Add(csvComboBox);
        nameScope.Register("csvComboBox", csvComboBox);
        csvComboBox.Classes.Add("iconCSVSymbol");

        var exportEventsText = new TextBlock { Text = MasterResources.CsvExportEvents };
        // The first menu entry only changes opacity with CanExportDataFromSingleGame. The PitchCom
        // entry is shown or hidden entirely by IsExportHomePitchComVisible.
        exportEventsText.Bind(OpacityProperty, new Binding("CanExportDataFromSingleGame") { Converter = Converters.OpacityPitchEventByNoVideoAssetIdInEditorMode });
        csvComboBox.Items.Add(new ComboBoxItem { Content = exportEventsText });

        var pitchComItem = new ComboBoxItem();
        pitchComItem.Bind(IsVisibleProperty, new Binding("IsExportHomePitchComVisible"));
        pitchComItem.Content = new TextBlock { Text = MasterResources.PitchCom };
        csvComboBox.Items.Add(pitchComItem);

        var tabStrip = new TabStrip
        {
            Name = "atBatDetailsTabStrip",
            HorizontalAlignment = HorizontalAlignment.Right,
        };
        exportPanel.Children.Add(tabStrip);
        nameScope.Register("atBatDetailsTabStrip", tabStrip);
        tabStrip.Classes.Add("atBatDetails");
        // The selected tab is kept two-way in sync with AtBatDetailsTabStripType, so the view
        // model can switch tabs and also sees the user's choice.
        tabStrip.Bind(SelectingItemsControl.SelectedIndexProperty, new Binding("AtBatDetailsTabStripType") { Mode = BindingMode.TwoWay });
        tabStrip.Items.Add(CreateTabStripItem(ApplicationIcons.PicturesList, MasterResources.ABSummary));
        tabStrip.Items.Add(CreateTabStripItem(ApplicationIcons.Pictures, MasterResources.PitchDetail));

        var separator = new Border { Margin = new Thickness(0, 12, 0, 16) };
        grid.Children.Add(separator);
        separator.Bind(Border.BackgroundProperty, new DynamicResourceExtension("AppBorderBrush"));
        Grid.SetRow(separator, 1);
        // The separator's colour and thickness both come from dynamic resources, so a theme change
        // restyles it.
        separator.Bind(Layoutable.HeightProperty, new DynamicResourceExtension("BorderThinThicknessDoubleValue"));

        var carousel = new Carousel();
        grid.Children.Add(carousel);
        Grid.SetRow(carousel, 2);
        // The carousel page index mirrors the tab strip's SelectedIndex, found by name through the
        // shared scope. Tab 0 (summary) shows the at-bat list, and tab 1 (pitch detail) shows the
        // combined view, so the tab order and the carousel item order must match.
        carousel.Bind(SelectingItemsControl.SelectedIndexProperty, new Binding("SelectedIndex")
        {
            ElementName = "atBatDetailsTabStrip",
            NameScope = new WeakReference<INameScope>(nameScope),
        });
        carousel.Items.Add(new Game.AtBatListViewControl());
        carousel.Items.Add(new AtBatCombinedViewForBullpenControl());

        return grid;
    }

    /// <summary>
    /// The command path is resolved against the button's inherited data context, which is
    /// AtBatDetails.
    /// </summary>
    private static Button CreateViewSwitchButton(string commandPath, object content)
    {
        var button = new Button();
        button.Classes.Add("atBatDetailsSwitch");
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        button.Content = content;
        return button;
    }

    private static TabStripItem CreateTabStripItem(object content, object toolTip)
    {
        var item = new TabStripItem();
        item.Classes.Add("atBatDetails");
        item.Content = content;
        ToolTip.SetTip(item, toolTip);
        return item;
    }

    /// <summary>
    /// A new RelativeSource is created on each call, so every binding that uses it gets its own
    /// instance.
    /// </summary>
    private static RelativeSource ParentUserControl() =>
        new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(UserControl) };
}

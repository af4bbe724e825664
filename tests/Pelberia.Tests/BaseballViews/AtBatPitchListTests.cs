using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using LanvaLix.Baseball.Consolidated.Source;
using Pelberia.Baseball.App;
using Pelberia.Baseball.App.Game;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.DataBuilders;
using Pelberia.Baseball.DataContracts;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Tests.Baseball;
using DbPitch = Pelberia.Baseball.DataContracts.Source.Pitch;
using Defense = Pelberia.Baseball.DataContracts.Source.Defense;
using DefensiveLineup = Pelberia.Baseball.DataContracts.Source.DefensiveLineup;
using EventType = LanvaLix.Baseball.Consolidated.Source.EventType;
using LineupEntry = Pelberia.Baseball.DataContracts.Source.LineupEntry;
using PitchType = Pelberia.Baseball.Model.Games.PitchType;
using Position = LanvaLix.Baseball.Consolidated.Source.Position;
using Runners = Pelberia.Baseball.DataContracts.Source.Runners;

namespace Pelberia.Tests.BaseballViews;

// The single game's at-bat pitch list (its Pictures List layout) draws a pitch row's Pitch Type
// cell from the list's own column template: the pitch's type, shown for a pitch.
public class AtBatPitchListTests
{
    // A pitch (a Ball) built as the game screen builds it, as a row of the at-bat's pitches.
    internal static PitchViewModel BallRow()
    {
        var league = new League(new EntityId("l", 1), "League", "L");
        var game = new Game(new EntityId("g", 1), new DateTime(2025, 6, 13), new Team(new EntityId("a", 1), "Away", "Away", "AW"),
            new Team(new EntityId("h", 1), "Home", "Home", "HO"), new Season(new EntityId("s", 1), "2025", league), new Competition(new EntityId("c", 1), "Season"));
        var pitcher = new LineupEntry { Id = "p1", NameLast = "Pitcher", Position = Position.Pitcher, GamePlayerRef = new DocumentRef { Id = "gp1" } };
        var batter = new LineupEntry { Id = "b1", NameLast = "Batter", BattingOrder = 1, Position = Position.Catcher, GamePlayerRef = new DocumentRef { Id = "gb1" } };
        new GameEventsBuilder(DataSourceType.Pelberia, game, null, new[]
        {
            new BatballEventEntity
            {
                Id = "e1", EventType = EventType.Pitch, EventId = "ab1", Inning = 1, InningTop = true, EventNumInGame = 1,
                InningHalfPlateAppearanceNumber = 1, Batter = batter, Runners = new Runners(),
                Defense = new Defense { Lineup = new DefensiveLineup { Pitcher = pitcher } }, Pitch = new DbPitch { PitchResult = global::LanvaLix.Baseball.Consolidated.Source.PitchResult.Ball },
            },
        }).BuildEvents();
        var pitch = game.AtBats.Single().Pitches.Single();
        pitch.PitchType = PitchType.Fastball;
        var row = new PitchViewModel(FakeOf.Create<INavigationStateProvider>());
        row.SetModel(pitch);
        return row;
    }

    [AvaloniaFact]
    public void A_pitch_rows_pitch_type_cell_shows_the_pitch_type()
    {
        var row = BallRow();

        var templates = (ColumnTemplateConverter)new AtBatPitcherListViewControl().Resources["ColumnTemplateConverter"]!;
        var cell = new ContentControl
        {
            ContentTemplate = (IDataTemplate)templates.Convert(SelectableColumn.PitchType, typeof(IDataTemplate), null, CultureInfo.InvariantCulture),
            Content = row,
        };
        var window = new Window { Content = cell };
        window.Show();

        var text = cell.GetVisualDescendants().OfType<TextBlock>().Single();
        Assert.True(text.IsVisible);
        Assert.StartsWith("Fastball", text.Text);
        window.Close();
    }

    // The Pictures layout's pitch row names the pitch's result (it showed "-" and nothing), and the
    // pitch results legend under the game names its categories (it was blank).
    [AvaloniaFact]
    public void A_pictures_row_names_the_pitch_result_and_the_legend_its_categories()
    {
        var list = (ListBox)new AtBatCombinedViewControl().Content!;
        var cell = new ContentControl { ContentTemplate = list.ItemTemplate, Content = new PitchViewModelWrapper { PitchViewModel = BallRow() } };
        var legendTemplate = ((ItemsControl)new PitchResultsLegend().Content!).DataTemplates[0];
        var legend = new StackPanel();
        foreach (var category in PitchResultsLegend.PitchResults)
            legend.Children.Add(new ContentControl { ContentTemplate = legendTemplate, Content = category });
        var window = new Window { Content = new StackPanel { Children = { cell, legend } } };
        window.Show();

        Assert.Equal(2, cell.GetVisualDescendants().OfType<TextBlock>().Count(t => t.Text == "Ball"));
        Assert.Equal(new[] { "Ball", "Strike", "Contact" }, legend.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text));
        window.Close();
    }

    // The Pictures layout's pitch row names the pitch's type and result modifier (the two values
    // its markup binds); a value not there yet leaves the text unset instead of stopping the program.
    [Fact]
    public void A_pictures_layout_row_names_the_pitch_type_and_modifier()
    {
        var names = Converters.PitchTypeWithModifierName;

        Assert.StartsWith("Fastball", (string)names.Convert(new object?[] { PitchType.Fastball, Pelberia.Baseball.Model.Games.PitchResultModifier.None }, typeof(string), null, CultureInfo.InvariantCulture)!);
        Assert.Same(Avalonia.AvaloniaProperty.UnsetValue, names.Convert(new object?[] { Avalonia.AvaloniaProperty.UnsetValue, Pelberia.Baseball.Model.Games.PitchResultModifier.None }, typeof(string), null, CultureInfo.InvariantCulture));
    }

    // A bullpen pitch's row in its Pictures layout names the pitch type alone and shows its speed
    // (a pitch without a result modifier read "Fastball / None" and hid the speed).
    [AvaloniaFact]
    public void A_bullpen_pictures_row_shows_the_pitch_type_and_speed()
    {
        var row = BallRow();
        row.Model.Speed = 88.6;
        var list = (ListBox)new Pelberia.Baseball.App.Practice.AtBatCombinedViewForBullpenControl().Content!;
        var cell = new ContentControl { ContentTemplate = list.ItemTemplate, Content = new PitchViewModelWrapper { PitchViewModel = row } };
        var window = new Window { Content = cell };
        window.Show();

        var texts = cell.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text).ToArray();
        Assert.Contains(texts, t => t?.StartsWith("Fastball") == true && !t.Contains(" / "));
        Assert.Contains("88", texts);
        window.Close();
    }

    // What an at-bat's details view binds for its pitch charts: the view point and the at-bat's pitches.
    public class PitchChartData
    {
        public PitchViewPoint PitchViewPoint { get; set; }
        public List<PitchViewModel> Pitches { get; set; } = [];
        public List<PitchViewModelWrapper> PitchesWrappers { get; set; } = [];
        public int AtBatDetailsTabStripType { get; set; } = 2;
        public bool IsSprayChartVisible { get; set; }
    }

    // A pitch 10 right of and 20 above the middle, in a window with the app's themes.
    static Window PitchChart(Control view, Func<PitchChartData, object> dataContext)
    {
        var row = BallRow();
        row.Model.PositionX = 10;
        row.Model.PositionY = -20;
        var data = new PitchChartData { Pitches = { row }, PitchesWrappers = { new PitchViewModelWrapper { PitchViewModel = row, PitchPresentationType = PitchPresentationType.Default } } };
        view.DataContext = dataContext(data);
        var window = new Window { Width = 1400, Height = 900 };
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Styles.Add(new Avalonia.Markup.Xaml.Styling.StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Styles/DefaultTheme.axaml") });
        window.Content = view;
        window.Show();
        for (var i = 0; i < 3; i++) { Avalonia.Threading.Dispatcher.UIThread.RunJobs(); window.UpdateLayout(); }
        return window;
    }

    // The single game's large pitch chart draws the at-bat's pitch where it was thrown (it had no
    // theme and drew nothing), and the Pictures layout's square puts its dot there too (the view's
    // three values, view point, x and y, were turned away and the dot sat in the corner).
    [AvaloniaFact]
    public void The_game_pitch_charts_place_the_pitch_at_its_location()
    {
        var view = new AtBatDetailsControl();
        var window = PitchChart(view, d => d);

        var item = view.FindControl<Pelberia.Controls.PositionListBox>("PitchChart")!.GetVisualDescendants().OfType<Pelberia.Controls.PositionListBoxItem>().Single();
        Assert.Equal(new RelativePoint(0.6, 0.3, RelativeUnit.Relative), item.Position);
        Assert.True(item.IsEffectivelyVisible);
        var square = view.GetVisualDescendants().OfType<Pelberia.Baseball.Controls.PitchPositionControl>().Single();
        Assert.Equal(new RelativePoint(0.6, 0.3, RelativeUnit.Relative), square.PitchPosition);
        window.Close();
    }

    // A pitch square that its layout sizes (no Width or Height of its own) puts its dot where the
    // pitch crossed the plate (it read its unset size and placed the dot at NaN).
    [AvaloniaFact]
    public void A_pitch_square_sized_by_its_layout_places_its_dot()
    {
        var square = new Pelberia.Baseball.Controls.PitchPositionControl { PitchPosition = new RelativePoint(0.15, 0.2, RelativeUnit.Relative) };
        var window = new Window { Width = 200, Height = 100, Content = square };
        window.Show();
        window.UpdateLayout();

        var dot = square.GetVisualDescendants().OfType<Avalonia.Controls.Shapes.Ellipse>().Single(e => e.Name == "pitch");
        Assert.Equal((20d, 10d, 20d), (Canvas.GetLeft(dot), Canvas.GetTop(dot), dot.Width));
        window.Close();
    }

    // The bullpen's pitch chart draws the session's pitch where it was thrown.
    [AvaloniaFact]
    public void The_bullpen_pitch_chart_places_the_pitch_at_its_location()
    {
        var view = new Pelberia.Baseball.App.Practice.AtBatDetailsForBullpenControl();
        var window = PitchChart(view, d => new { AtBatDetails = d });
        var item = view.GetVisualDescendants().OfType<Pelberia.Controls.PositionListBoxItem>().Single();
        Assert.Equal(new RelativePoint(0.6, 0.3, RelativeUnit.Relative), item.Position);
        Assert.True(item.IsEffectivelyVisible);
        window.Close();
    }
}

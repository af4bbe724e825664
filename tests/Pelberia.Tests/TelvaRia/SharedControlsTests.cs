using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Styling;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using Avalonia.VisualTree;
using IconHolder = Pelberia.Controls.IconHolder;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;
using ReactiveUI;
using TelvaRia.App.Views;
using TelvaRia.App.Views.Controls;
using TelvaRia.App.Views.Shared;
using TelvaRia.Core.ViewModels;
using TelvaRia.Core.ViewModels.HeatMap;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.BallHandlers;
using TelvaRia.Model.DataFilters.Lineup;
using TelvaRia.Model.DataFilters.PeriodTime;
using TelvaRia.Model.DataFilters.Players;
using TelvaRia.Model.DataFilters.ShotResults;
using TelvaRia.Model.Games;
using TelvaRia.Model.Services;
using EntityId = Pelberia.Baseball.Model.EntityId;

namespace Pelberia.Tests.TelvaRia;

// The shared controls of the app's views, shown with the program's themes over real filters and
// view models.
public class SharedControlsTests
{
    // The program's themes (App.axaml), in the application's styles for the length of a test: the
    // grid's theme takes the Fluent theme's resources from there.
    sealed class ProgramThemes : IDisposable
    {
        readonly IStyle[] _themes =
        {
            new FluentTheme(),
            new StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Avalonia.Controls.DataGrid/Themes/Fluent.xaml") },
        };

        public ProgramThemes() => Application.Current!.Styles.AddRange(_themes);

        public void Dispose()
        {
            foreach (var theme in _themes)
                Application.Current!.Styles.Remove(theme);
        }
    }

    static T Show<T>(T control) where T : Control
    {
        new Window { Content = control, Width = 800, Height = 600 }.Show();
        Dispatcher.UIThread.RunJobs();
        return control;
    }

    static IEnumerable<TChild> Find<TChild>(Control control) => control.GetVisualDescendants().OfType<TChild>();

    static ShotResultsFilter ShotResults()
    {
        var filter = new ShotResultsFilter();
        filter.CreateFacets(new[] { new EnumEntity<FiltrationShotResult>(FiltrationShotResult.Miss2Pts), new EnumEntity<FiltrationShotResult>(FiltrationShotResult.Make2Pts) });
        return filter;
    }

    // Ticking a value in the check-box list selects it in the filter the list shows.
    [AvaloniaFact]
    public void Check_box_list_filter_hands_on_the_ticked_values()
    {
        using var themes = new ProgramThemes();
        var filter = ShotResults();
        var view = Show(new CheckBoxListFilter { Label = "Shot results", DataContext = filter });

        Assert.Contains(Find<TextBlock>(view), t => t.Text == "Shot results");
        var made = filter.GetFacet(new EnumEntity<FiltrationShotResult>(FiltrationShotResult.Make2Pts));
        var boxes = Find<CheckBox>(view).ToList();
        Assert.Equal(2, boxes.Count);
        boxes.Single(b => b.DataContext == made).IsChecked = true;

        Assert.Equal(new[] { FiltrationShotResult.Make2Pts }, filter.Selected.Select(e => e.Value));
    }

    // The players grid shows a row per player of its filter, and ticking a row selects that player.
    [AvaloniaFact]
    public void Players_grid_shows_its_players_and_ticks_them()
    {
        using var themes = new ProgramThemes();
        var team = new Team(new EntityId("t", 1), "Home Team", "Home", "HOM", null, null, null);
        var ann = new Player(new EntityId("a", 1)) { FirstName = "Ann", LastName = "Able", Name = "Ann", Number = 7, Team = team };
        var bea = new Player(new EntityId("b", 2)) { FirstName = "Bea", LastName = "Baker", Name = "Bea", Number = 9, Team = team };
        var filter = new PlayersFilter();
        filter.CreateFacets(new[] { ann, bea });

        var view = Show(new PlayersDataGrid { DataContext = filter });

        Assert.Equal(2, Find<DataGridRow>(view).Count());
        var texts = Find<TextBlock>(view).Select(t => t.Text).ToList();
        Assert.Contains("Bea", texts);
        Assert.Contains("Home", texts);
        Find<DataGridRow>(view).Single(r => r.DataContext == filter.GetFacet(bea)).GetVisualDescendants().OfType<CheckBox>().Single().IsChecked = true;
        Assert.Equal(new[] { bea }, filter.Selected);
    }

    // The lineup and ball handler grids tick a player with his option: off the court, before a pass.
    [AvaloniaFact]
    public void Lineup_and_ball_handler_grids_tick_a_player_with_his_option()
    {
        using var themes = new ProgramThemes();
        var ann = new Player(new EntityId("a", 1)) { FirstName = "Ann", LastName = "Able", Name = "Ann" };
        var lineup = new OffensiveLineupFilter();
        lineup.CreateFacets(new[] { ann });
        var handlers = new BallHandlersFilter();
        handlers.CreateFacets(new[] { ann });

        Find<CheckBox>(Show(new LineupDataGrid { DataContext = lineup })).ElementAt(2).IsChecked = true;
        Find<CheckBox>(Show(new BallHandlersDataGrid { DataContext = handlers })).ElementAt(1).IsChecked = true;

        var inLineup = (LineupFilterFacet)lineup.GetFacet(ann);
        var handling = (BallHandlerFilterFacet)handlers.GetFacet(ann);
        Assert.Equal((true, true, false), (inLineup.IsSelected, inLineup.OffCourt, inLineup.OnCourt));
        Assert.Equal((true, true, false), (handling.IsSelected, handling.PrePass, handling.PostPass));
    }

    // The period time selection ticks a period and sets its minutes from and to.
    [AvaloniaFact]
    public void Period_time_selection_sets_the_period_and_its_range()
    {
        using var themes = new ProgramThemes();
        var filter = new PeriodTimeFilter();
        var first = new PeriodDefinition { Label = "Q1", Period = 1, Min = 0, Max = 10, SelectionStart = 0, SelectionEnd = 10 };
        filter.CreateFacets(new[] { first });

        var view = Show(new PeriodTimeSelection { Facets = filter.AllFacets });
        var bounds = Find<NumericUpDown>(view).ToList();
        bounds[0].Value = 2;
        bounds[1].Value = 8;
        Find<CheckBox>(view).Single().IsChecked = true;

        Assert.Equal((2, 8), (first.SelectionStart, first.SelectionEnd));
        Assert.Equal(new[] { first }, filter.Selected);
    }

    // Picking in the compare menu runs the command or flips the flag, and the box is cleared again.
    [AvaloniaFact]
    public void Compare_menu_runs_its_items_and_clears_the_choice()
    {
        using var themes = new ProgramThemes();
        var selected = 0;
        var view = Show(new CompareComboBox
        {
            SelectGamesCommand = ReactiveCommand.Create(() => { selected++; }),
            ClearCommand = ReactiveCommand.Create(() => { }),
        });
        var combo = view.FindControl<ComboBox>("ComboBox")!;

        combo.SelectedIndex = 0;
        Dispatcher.UIThread.RunJobs();
        combo.SelectedIndex = 2;
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(1, selected);
        Assert.True(view.ShowColors);
        Assert.Equal(-1, combo.SelectedIndex);
    }

    // A report cell stacks the main row's figure over the comparison row's, which shows only while
    // the comparison row is turned on.
    [AvaloniaFact]
    public void Report_cell_shows_the_comparison_row_only_when_turned_on()
    {
        using var themes = new ProgramThemes();
        var cell = new global::TelvaRia.Controls.StackedTemplatesPresenter
        {
            ContentItems = new[] { "12", "9" },
            ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<string>((v, _) => new TextBlock { Text = v }),
        };
        var window = new Window { Content = cell };
        window.Styles.Add(new global::TelvaRia.Controls.DefaultStyles());
        window.Show();
        Dispatcher.UIThread.RunJobs();
        string[] Shown() => Find<TextBlock>(cell).Where(t => t.IsEffectivelyVisible).Select(t => t.Text!).ToArray();

        Assert.Equal(new[] { "12" }, Shown());
        cell.ShowComparisonRow = true;
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(new[] { "12", "9" }, Shown());
    }

    // Ticking an item of the quick view underlines the shots that item matches.
    [AvaloniaFact]
    public void Quick_view_underlines_the_shots_of_the_ticked_item()
    {
        using var themes = new ProgramThemes();
        var filter = ShotResults();
        var made = new HeatMapShot { FG2Made = true };
        var missed = new HeatMapShot { FG2Miss = true };
        var quickView = new QVViewModel();
        quickView.Manager.HeatMapShots = new[] { made, missed };
        var category = new QVCategory(quickView.Manager, filter, filter.Name);
        category.AllItems = new[] { new QVItem(category, null, null, "Select All", null) }
            .Concat(filter.AllFacets.Select(f => new QVItem(category, f, null, f.Name, f))).ToList();
        quickView.Manager.AllCategories.Add(category);
        quickView.Manager.Refresh();

        var view = Show(new QuickViewSelectionControl { DataContext = quickView });
        var madeFacet = filter.GetFacet(new EnumEntity<FiltrationShotResult>(FiltrationShotResult.Make2Pts));
        Find<CheckBox>(view).Single(b => b.DataContext is QVItem item && item.Facet == madeFacet).IsChecked = true;

        Assert.True(made.UIState.IsUnderlined);
        Assert.False(missed.UIState.IsUnderlined);
    }

    sealed class SettingsProvider : IAppSettingsProvider
    {
        public AppSettings Settings { get; } = new() { UseGpu = false };
        public int Saved { get; private set; }
        public void SaveSettings() => Saved++;
    }

    // The application settings save the ticked GPU choice on OK.
    [AvaloniaFact]
    public void App_settings_save_the_gpu_choice_on_ok()
    {
        using var themes = new ProgramThemes();
        var settings = new SettingsProvider();
        var vm = new AppSettingsViewModel(settings);
        var view = Show(new AppSettingsView { DataContext = vm });

        view.GetLogicalDescendants().OfType<CheckBox>().Single().IsChecked = true;
        vm.YesCommand.Execute(null);

        Assert.Equal((true, 1), (settings.Settings.UseGpu, settings.Saved));
    }

    // The placeholder for no reports offers the clear-filters button, which runs its command.
    [AvaloniaFact]
    public void No_reports_placeholder_clears_the_filters()
    {
        using var themes = new ProgramThemes();
        var cleared = 0;
        var view = Show(new NoReportsPlaceholderView { NoDataText = "No reports", ClearFiltersText = "Clear filters", ClearFiltersCommand = ReactiveCommand.Create(() => { cleared++; }) });

        Assert.Contains(Find<TextBlock>(view), t => t.Text == "No reports");
        var button = Find<Button>(view).Single(b => (string?)b.Content == "Clear filters");
        button.Command!.Execute(null);

        Assert.Equal(1, cleared);
    }

    // An icon holder shows the icon its name points at, and nothing for a name with no icon.
    [AvaloniaFact]
    public void Icon_holder_shows_the_named_icon_and_nothing_for_an_unknown_name()
    {
        IconHolder.DefaultIconUriFmt = "avares://Pelberia/114_TelvaRiaApp/src/Styles/Icons/{0}.xaml";

        Assert.IsAssignableFrom<Control>(new IconHolder { IconType = "ArrowRight" }.Content);
        Assert.Null(new IconHolder { IconType = "NoSuchIcon" }.Content);
    }

    sealed record Club(string Name);
    sealed record ClubRow(Club? Club);

    // The search box filters its grid by the text at the field's path, and a row whose path holds
    // a null is shown.
    [AvaloniaFact]
    public void Search_box_shows_the_rows_whose_path_holds_a_null()
    {
        var mainThread = RxApp.MainThreadScheduler;
        RxApp.MainThreadScheduler = System.Reactive.Concurrency.ImmediateScheduler.Instance;
        try
        {
            var rows = new Avalonia.Collections.DataGridCollectionView(new[] { new ClubRow(new Club("Hawks")), new ClubRow(new Club("Bulls")), new ClubRow(null) });
            var box = new TextBox { Text = "haw" };
            global::TelvaRia.App.Behaviors.SearchFilterHelper.SetFilteredField(box, "Club.Name");
            global::TelvaRia.App.Behaviors.SearchFilterHelper.SetTargetDataGrid(box, new DataGrid { ItemsSource = rows });

            Assert.Equal(new[] { "Hawks", null }, rows.Cast<ClubRow>().Select(r => r.Club?.Name));
        }
        finally
        {
            RxApp.MainThreadScheduler = mainThread;
        }
    }

    // Narrowing the heat map time slider's window keeps the time the slider is set to.
    [AvaloniaFact]
    public void Time_slider_keeps_its_time_when_the_window_bounds_change()
    {
        var slider = new global::TelvaRia.Controls.HeatMap.TimeSpanSlider { ValueTimeSpan = TimeSpan.FromMinutes(10) };

        slider.MinTimeWindowPercent = 2;

        Assert.Equal(TimeSpan.FromMinutes(10), slider.ValueTimeSpan);
    }
}

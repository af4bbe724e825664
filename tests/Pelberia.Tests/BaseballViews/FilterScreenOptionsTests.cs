using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.Controls.HeatMap.Zones;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using Pelberia.Tests.Baseball;
using Pelberia.Tests.BaseballApp;
using ReactiveUI;

namespace Pelberia.Tests.BaseballViews;

// The Game day of the week and Pickoff attempts screens list their options as check boxes: the seven days with
// Midweek and Weekend, and the pitcher's and the catcher's attempts, outs and errors by base.
public class FilterScreenOptionsTests
{
    static int CheckBoxes(Control view, object viewModel)
    {
        view.DataContext = viewModel;
        var window = new Window();
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Content = view;
        window.Show();
        Dispatcher.UIThread.RunJobs();
        var count = view.GetVisualDescendants().OfType<CheckBox>().Count();
        window.Close();
        return count;
    }

    [AvaloniaFact]
    public void The_day_of_the_week_and_pickoff_screens_list_their_options()
    {
        var states = new MessageBusDataFilterStateProvider(new MessageBus());
        var days = new GameDayOfTheWeekDataFilterViewModel(states) { Model = RangeDataFilterViewModelTests.NewFilter() };
        var pickoffs = new PickoffAttemptsFilterViewModel(states, FakeOf.Create<IConfigurationProvider>(("IsBaseball", true))) { Model = RangeDataFilterViewModelTests.NewFilter() };

        Assert.Equal(9, CheckBoxes(new GameDayOfTheWeekFilterView(), days));
        Assert.Equal(24, CheckBoxes(new PickoffAttemptsFilterView(), pickoffs));
    }

    // The Games screen names its Home, Away, Wins and Losses check boxes (their label converter read another enum) and
    // keeps its Reset button, which shares the title's row, at the row's right, clear of the title.
    [AvaloniaFact]
    public void The_games_screen_names_its_options_and_keeps_reset_clear_of_its_title()
    {
        var games = new GamesDataFilterViewModel(FakeOf.Create<Pelberia.Baseball.Data.Service.IDataService>(), new MessageBusDataFilterStateProvider(new MessageBus())) { Model = RangeDataFilterViewModelTests.NewFilter() };
        var view = new GamesFilterView { DataContext = games };
        var window = new Window { Width = 900, Height = 600 };
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Content = view;
        window.Show();
        Dispatcher.UIThread.RunJobs();

        Assert.Equal(["All", "Home", "Away", "Wins", "Losses"], view.GetVisualDescendants().OfType<CheckBox>().Take(5).Select(b => b.Content?.ToString()));
        var title = view.GetVisualDescendants().OfType<TextBlock>().First(t => t.Classes.Contains("filterHeadline"));
        var reset = view.GetVisualDescendants().OfType<Button>().First(b => b.Classes.Contains("filterReset"));
        Assert.True(title.Bounds.X + title.DesiredSize.Width <= reset.Bounds.X);
        window.Close();
    }

    // Each pickoff option is named by its base under its kind's headline (they all read Unknown), and an option shows its
    // count (a count showed only where it was zero).
    [AvaloniaFact]
    public void The_pickoff_options_name_their_base_and_show_their_count()
    {
        var pickoffs = new PickoffAttemptsFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus()), FakeOf.Create<IConfigurationProvider>(("IsBaseball", true))) { Model = RangeDataFilterViewModelTests.NewFilter() };
        ((ValueFilterFacet<IMultiGameAtBatEvent, PickoffAttemptType>)pickoffs.Model.PickoffAttemptsFilter.PickoffAttemptsPitcher.AllFacets.First()).Count = 2;
        var view = new PickoffAttemptsFilterView { DataContext = pickoffs };
        var window = new Window();
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Content = view;
        window.Show();
        Dispatcher.UIThread.RunJobs();

        var boxes = view.GetVisualDescendants().OfType<CheckBox>().ToArray();
        Assert.Equal(["All", "First", "Second", "Third"], boxes.Take(4).Select(b => b.Content?.ToString()));
        var count = ((Panel)boxes[0].Parent!).Children.OfType<TextBlock>().Single();
        Assert.True(count.IsVisible);
        Assert.Equal("(2)", count.Text);
        window.Close();
    }

    // The Bip zone screen's field chart takes the filter's field zones (the control's zone group was implemented by
    // nothing): each zone's label shows its count.
    [AvaloniaFact]
    public void The_bip_zone_field_chart_shows_each_zones_count()
    {
        var zones = new BipZoneFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus()), FakeOf.Create<IConfigurationProvider>(("IsBaseball", true))) { Model = RangeDataFilterViewModelTests.NewFilter() };
        ((ValueFilterFacet<IMultiGameAtBatEvent, FieldZone>)zones.Model.BipZoneFilter.BipZoneById.AllFacets.Single(f => ((IFieldZoneFacet)f).Model == FieldZone.InfieldCenter)).Count = 3;
        var view = new BipZoneFilterView { DataContext = zones };
        var window = new Window();
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Content = view;
        window.Show();
        Dispatcher.UIThread.RunJobs();

        var label = view.GetVisualDescendants().OfType<ContentControl>().Single(c => c.Classes.Contains("fzLabel") && Equals(c.Tag, "InfieldCenter"));
        Assert.Equal("3", label.GetVisualDescendants().OfType<TextBlock>().Single().Text);
        window.Close();
    }

    // A click on a zone of that chart picks the zone and fills it, through the calculator the app hands the chart (nothing made one,
    // so a click ended the program).
    [AvaloniaFact]
    public void A_click_on_the_bip_zone_field_chart_picks_its_zone()
    {
        FieldZonesControl.Initialize(new Lazy<IFieldZoneCalculator>(() => new FieldZoneCalculator()));
        var zones = new BipZoneFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus()), FakeOf.Create<IConfigurationProvider>(("IsBaseball", true))) { Model = RangeDataFilterViewModelTests.NewFilter() };
        var view = new BipZoneFilterView { DataContext = zones };
        var window = new Window { Width = 900, Height = 1400, Content = view };
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Show();
        Dispatcher.UIThread.RunJobs();

        var chart = view.GetVisualDescendants().OfType<FieldZonesControl>().Single();
        window.MouseDown(chart.TranslatePoint(new Point(307, 388), window)!.Value, MouseButton.Left);
        Assert.True(zones.Model.BipZoneFilter.BipZoneById.AllFacets.Single(f => ((IFieldZoneFacet)f).Model == FieldZone.InfieldCenter).IsSelected);
        Dispatcher.UIThread.RunJobs();
        var zone = chart.GetVisualDescendants().OfType<Avalonia.Controls.Shapes.Path>().Single(p => p.Name == "InfieldCenter");
        Assert.Equal(Avalonia.Media.Color.Parse("#FF1C3E6D"), ((Avalonia.Media.ISolidColorBrush)zone.Fill!).Color);
        window.Close();
    }
}

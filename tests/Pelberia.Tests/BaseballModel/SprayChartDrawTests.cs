/*
 * Builds a multi-game spray chart view model over a parent that was never constructed, feeds it
 * hits placed from feet coordinates, and checks what a headless Avalonia presenter or view does
 * with them. Each test runs in the same order: make the parent, call the non-public constructor,
 * assign a ZoneSprayChart to Model, then give the view model's Items and HMGrid to a presenter, or
 * the view model itself to the SprayView as its DataContext. The window is shown before rendering
 * or hit-testing, so the presenter has a laid-out 300 by 300 area to draw into.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Pelberia.Baseball.Controls.HeatMap;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Tests.Baseball;

namespace Pelberia.Tests.BaseballModel;

// The multi-game spray chart draws the outfield balls in play too (they are drawn only inside the chart).
public class SprayChartDrawTests
{
    // A hit landing where the servers' stored contact says (feet from home plate), in the model's field units.
    private static AtBatEventEx Hit(HitTrajectory trajectory, double feetX, double feetY)
    {
        // FromMLB turns the feet into field units, with its flag set to true. The fake stores
        // those units, not the feet, as the at-bat's HitFallPosition X and Y.
        CoordinatesHelper.Field.FromMLB(true, feetX, feetY, out var x, out var y);
        // Each tuple names a property path and the value the fake gives it. This makes the event a
        // pitch hit into play whose at-bat ended in a single with the given trajectory.
        var hit = AtBatEventEx.Create(FakeOf.Create<IMultiGameAtBatEvent>(("AtBatEventType", AtBatEventType.Pitch), ("Result", PitchResult.HitIntoPlay),
            ("AtBat.Result", AtBatResult.Single), ("AtBat.HitTrajectory", trajectory), ("AtBat.HitFallPositionX", x), ("AtBat.HitFallPositionY", y)));
        // Every hit starts visible; the selection test clears this on one ball to hide it.
        hit.IsVisible = true;
        return hit;
    }

    [AvaloniaFact]
    public void The_spray_chart_draws_its_outfield_balls_in_play()
    {
        // GetUninitializedObject makes the parent without running any constructor, so none of its
        // services are needed and all of its fields keep their defaults.
        var parent = (ZoneSprayVisualizationViewModelBase)RuntimeHelpers.GetUninitializedObject(typeof(MultiGameVisualizationViewModel));
        // The parent never ran a constructor, so any finalizer it has is suppressed. Otherwise it
        // could run over default fields when the object is collected.
        GC.SuppressFinalize(parent);
        // This takes the first non-public instance constructor and passes it the parent, null, a
        // settings service whose two brush callbacks give red and blue, and a configuration fake
        // that reports baseball. The using statement disposes the view model when the test ends.
        using var spray = (SprayChartViewModel)typeof(SprayChartViewModel).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0]
            .Invoke([parent, null, new ChartsSettingsService(_ => Brushes.Red, _ => Brushes.Blue), FakeOf.Create<IConfigurationProvider>(("IsBaseball", true))]);
        var chart = new ZoneSprayChart();
        // Two hits at different spots should give two separate markers to count.
        chart.AllPitches.AddRange([Hit(HitTrajectory.LineDrive, -101.8, 210.5), Hit(HitTrajectory.FlyBall, 224.6, 290.5)]);
        // Model is set before the presenter is built, because the presenter takes Items and HMGrid
        // as they stand at that moment.
        spray.Model = chart;
        var presenter = new SprayChartPitchesPresenter { PitchGroups = spray.Items, HMGrid = spray.HMGrid };
        // Showing the window lays out the 300 by 300 panel, which gives the presenter its drawing
        // size.
        new Window { Content = new Panel { Width = 300, Height = 300, Children = { presenter } } }.Show();

        // Render writes into the DrawingGroup through its context, so afterwards the markers can
        // be counted as the group's children.
        var drawing = new DrawingGroup();
        using (var context = drawing.Open())
            presenter.Render(context);

        // Each hit's marker.
        Assert.Equal(2, drawing.Children.Count);
    }

    // An area selection on the spray chart takes the balls it shows, not those the filters hide.
    [AvaloniaFact]
    public void An_area_selection_takes_only_the_shown_balls_in_play()
    {
        var parent = (ZoneSprayVisualizationViewModelBase)RuntimeHelpers.GetUninitializedObject(typeof(MultiGameVisualizationViewModel));
        GC.SuppressFinalize(parent);
        using var spray = (SprayChartViewModel)typeof(SprayChartViewModel).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0]
            .Invoke([parent, null, new ChartsSettingsService(_ => Brushes.Red, _ => Brushes.Blue), FakeOf.Create<IConfigurationProvider>(("IsBaseball", true))]);
        var shown = Hit(HitTrajectory.LineDrive, -101.8, 210.5);
        // The hidden ball lands close to the shown one. A rectangle over the whole presenter would
        // take it too if visibility were ignored.
        var hidden = Hit(HitTrajectory.FlyBall, -95.0, 215.0);
        hidden.IsVisible = false;
        var chart = new ZoneSprayChart();
        chart.AllPitches.AddRange([shown, hidden]);
        spray.Model = chart;
        var presenter = new SprayChartPitchesPresenter { PitchGroups = spray.Items, HMGrid = spray.HMGrid };
        new Window { Content = new Panel { Width = 300, Height = 300, Children = { presenter } } }.Show();

        // GetPitchesFromSelection is non-public, so it is reached by reflection. The rectangle
        // covers the presenter's full 300 by 300 area.
        var selected = (List<IAtBatEventEx>)typeof(SprayChartPitchesPresenter).GetMethod("GetPitchesFromSelection", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(presenter, [new Avalonia.Rect(0, 0, 300, 300)])!;

        Assert.Equal([shown], selected);
    }

    // The multi-game and multi-practice spray view places each group of balls in play at its cell (its PositionBinding
    // named the balls' VisualHitFallPosition, which the groups don't have, and every group sat in the corner).
    [AvaloniaFact]
    public void The_spray_view_places_its_groups_at_their_cells()
    {
        var parent = (ZoneSprayVisualizationViewModelBase)RuntimeHelpers.GetUninitializedObject(typeof(MultiGameVisualizationViewModel));
        GC.SuppressFinalize(parent);
        using var spray = (SprayChartViewModel)typeof(SprayChartViewModel).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0]
            .Invoke([parent, null, new ChartsSettingsService(_ => Brushes.Red, _ => Brushes.Blue), FakeOf.Create<IConfigurationProvider>(("IsBaseball", true))]);
        var chart = new ZoneSprayChart();
        chart.AllPitches.AddRange([Hit(HitTrajectory.LineDrive, -101.8, 210.5)]);
        spray.Model = chart;
        // Setting the view model as DataContext lets the view's bindings read its Items.
        var view = new Pelberia.Baseball.App.MultiGame.SprayView { DataContext = spray, Width = 300 };
        // Both the Fluent theme and the app's theme are loaded, so the view's list items get their
        // templates and styles.
        var window = new Window { Width = 800, Height = 600, Styles = { new Avalonia.Themes.Fluent.FluentTheme(),
            new Avalonia.Markup.Xaml.Styling.StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Styles/DefaultTheme.axaml") } } };
        window.Content = view;
        window.Show();
        // Three rounds of queued dispatcher jobs plus layout let the bindings and the positioned
        // items settle before the visual tree is searched.
        for (var i = 0; i < 3; i++) { Avalonia.Threading.Dispatcher.UIThread.RunJobs(); window.UpdateLayout(); }

        // Single fails unless exactly one positioned item exists, which matches the one group made
        // from the one hit.
        var item = Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(view).OfType<Pelberia.Controls.PositionListBoxItem>().Single();
        // An item that was never positioned would also hold the default position, so the group's
        // position is first checked to be set.
        Assert.NotEqual(default, spray.Items[0].VisualPosition);
        Assert.Equal(spray.Items[0].VisualPosition, item.Position);
        window.Close();
    }
}

using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Controls;
using Pelberia.Tests.BaseballApp;
using ReactiveUI;

namespace Pelberia.Tests.Baseball;

// The Pop time and Launch angle screens list their ranges with min and max boxes, and a range typed in them narrows the filter.
public class RangeFilterScreensTests
{
    [AvaloniaFact]
    public void The_pop_time_and_launch_angle_boxes_narrow_their_filters()
    {
        var filter = RangeDataFilterViewModelTests.NewFilter();
        var events = new[] { 1.8, 2.0, 2.3 }.Select((s, i) => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("LaunchAngleDegrees", 10.0 + 10 * i), ("CatcherPopTime", TimeSpan.FromSeconds(s)))).ToArray();
        filter.BatterLaunchAngleFilter.CreateFacets(events, false);
        filter.CatcherPopTimeFilter.CreateFacets(events, false);
        filter.BatterLaunchAngleFilter.BeginEdit(); // as the menu does when it opens a screen
        filter.CatcherPopTimeFilter.BeginEdit();
        var states = new MessageBusDataFilterStateProvider(new MessageBus());

        TypeRange(new BatterLaunchAngleFilterView { DataContext = new BatterLaunchAngleDataFilterViewModel(states) { Model = filter } }, "15", "25");
        Assert.Equal(new[] { true, false, true }, events.Select(filter.BatterLaunchAngleFilter.IsFiltered).ToArray());

        TypeRange(new CatcherPopTimeFilterView { DataContext = new CatcherPopTimeDataFilterViewModel(states) { Model = filter } }, "1.9", "2.1");
        Assert.Equal(new[] { true, false, true }, events.Select(filter.CatcherPopTimeFilter.IsFiltered).ToArray());
    }

    static void TypeRange(Control view, string min, string max)
    {
        var window = new Window();
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Content = view;
        window.Show();
        Dispatcher.UIThread.RunJobs();
        var boxes = view.GetVisualDescendants().OfType<TextBoxRegex>().ToArray();
        Assert.Equal(2, boxes.Length);
        foreach (var (box, text) in boxes.Zip(new[] { min, max }))
        {
            box.Text = text;
            box.RaiseEvent(new RoutedEventArgs(InputElement.LostFocusEvent));
        }
        window.Close();
    }
}

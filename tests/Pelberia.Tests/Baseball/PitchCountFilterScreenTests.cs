using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Controls;
using Pelberia.Tests.BaseballApp;
using ReactiveUI;
using Res = Pelberia.Baseball.Resources.Core;

namespace Pelberia.Tests.Baseball;

// The Pitch count screen's range boxes narrow the filter (a minimum typed above the maximum is brought down to it), and
// its range error names the screen's field instead of showing '{0}'.
public class PitchCountFilterScreenTests
{
    [AvaloniaFact]
    public void The_range_boxes_narrow_the_pitch_count_and_the_range_error_names_the_field()
    {
        var filter = RangeDataFilterViewModelTests.NewFilter();
        var events = new[] { 10, 50, 120 }.Select(n => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("TotalPitcherPitchesAfter", n))).ToArray();
        filter.PitchCountFilter.CreateFacets(events, false);
        filter.PitchCountFilter.BeginEdit(); // as the menu does when it opens the screen
        var vm = new PitchCountDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus())) { Model = filter };
        var view = new PitchCountFilterView { DataContext = vm };
        var window = new Window();
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Content = view;
        window.Show();
        Dispatcher.UIThread.RunJobs();

        var boxes = view.GetVisualDescendants().OfType<TextBoxRegex>().ToArray();
        boxes[0].Text = "40";
        boxes[1].Text = "100";
        Assert.Equal(new[] { true, false, true }, events.Select(filter.PitchCountFilter.IsFiltered).ToArray());

        boxes[0].Text = "150";
        boxes[0].RaiseEvent(new RoutedEventArgs(InputElement.LostFocusEvent));
        Assert.Equal("100", boxes[0].Text);

        vm.AddRangeCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        var error = view.GetVisualDescendants().OfType<TextBlockFormatted>().Single(t => t.Classes.Contains("rangeValidationErrorText"));
        Assert.True(error.IsVisible);
        Assert.Equal(string.Format(Res.Master.RangeValidationError, Res.DataFilter.PitchCount), error.Text);
        window.Close();
    }

    // Under the app's theme the Pitch count screen's range slider draws its track and thumbs; dragging the max thumb
    // halfway back narrows the range, and the max box shows it.
    [AvaloniaFact]
    public void Dragging_the_pitch_count_slider_narrows_the_range_and_its_box()
    {
        var filter = RangeDataFilterViewModelTests.NewFilter();
        var events = new[] { 10, 50, 120 }.Select(n => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("TotalPitcherPitchesAfter", n))).ToArray();
        filter.PitchCountFilter.CreateFacets(events, false);
        filter.PitchCountFilter.BeginEdit();
        var view = new PitchCountFilterView { DataContext = new PitchCountDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus())) { Model = filter } };
        var window = new Window { Width = 800, Height = 600 };
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Styles.Add(new StyleInclude(new Uri("avares://Pelberia/")) { Source = new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Styles/DefaultTheme.axaml") });
        window.Content = view;
        window.Show();
        Dispatcher.UIThread.RunJobs();

        var track = view.GetVisualDescendants().OfType<DoubleTrack>().Single();
        var thumb = track.MaxThumb!;
        Assert.True(thumb.Bounds.Width > 0 && track.Bounds.Width > 100);
        var from = thumb.TranslatePoint(new Point(thumb.Bounds.Width / 2, thumb.Bounds.Height / 2), window)!.Value;
        var to = from - new Vector((track.Bounds.Width - thumb.Bounds.Width) / 2, 0);
        window.MouseDown(from, MouseButton.Left);
        window.MouseMove(to, RawInputModifiers.LeftMouseButton);
        window.MouseUp(to, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();

        var range = (RangeFilterFacet<int>)filter.PitchCountFilter.AllFacets.Single();
        Assert.InRange(range.Maximum, 60, 70);
        Assert.Equal(range.Maximum.ToString(), view.GetVisualDescendants().OfType<TextBoxRegex>().ToArray()[1].Text);
        Assert.Equal(new[] { false, false, true }, events.Select(filter.PitchCountFilter.IsFiltered).ToArray());
        window.Close();
    }

    // Cancel takes back a range added over the whole span, though such ranges never count as changed (they keep Apply off).
    // On the UI thread: its commands post there, and a post from a test thread can make a stand-in UI dispatcher between two UI tests.
    [AvaloniaFact]
    public void Cancel_takes_back_a_range_added_over_the_whole_pitch_count()
    {
        var filter = RangeDataFilterViewModelTests.NewFilter();
        filter.PitchCountFilter.CreateFacets(new[] { 1, 20, 55 }.Select(n => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("TotalPitcherPitchesAfter", n))).ToArray(), false);
        var range = (RangeFilterFacet<int>)filter.PitchCountFilter.AllFacets.Single();
        (range.Minimum, range.Maximum) = (20, 20);
        filter.BeginEdit();
        var vm = new PitchCountDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus())) { Model = filter };

        vm.AddRangeCommand.Execute(null);
        Assert.Equal("20-20, 1-55", filter.PitchCountFilter.ShortSummary);
        Assert.False(vm.IsValid);

        vm.CancelCommand.Execute(null);
        Assert.Equal("20-20", filter.PitchCountFilter.ShortSummary);
        Assert.True(vm.IsValid);
    }
}

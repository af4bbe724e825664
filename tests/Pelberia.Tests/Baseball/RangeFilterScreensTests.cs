/*
 * Checks the range filter screens for launch angle, pop time, bearing, hang time and the
 * pitch-type velocity, extension and release side. Each test fakes three pitch events, builds the
 * filter's facets from them, and then types or sets a range that keeps only the middle event. The
 * shared TypeRange helper hosts a screen in a themed headless window, fills the first min and max
 * boxes, and commits each by raising LostFocus. IsFiltered is true for an event the range drops,
 * so each expected pattern is true, false, true. The speed-unit test changes a static localization
 * setting and restores it in a finally block.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Controls;
using Pelberia.Tests.BaseballApp;
using ReactiveUI;
using Splat;

namespace Pelberia.Tests.Baseball;

// The Pop time and Launch angle screens list their ranges with min and max boxes, and a range typed in them narrows the filter.
public class RangeFilterScreensTests
{
    /// <summary>
    /// One filter carries both the launch-angle and pop-time filters, and each screen narrows only
    /// its own.
    /// </summary>
    [AvaloniaFact]
    public void The_pop_time_and_launch_angle_boxes_narrow_their_filters()
    {
        var filter = RangeDataFilterViewModelTests.NewFilter();
        // Launch angles are 10, 20 and 30 degrees and pop times are 1.8, 2.0 and 2.3 seconds, so
        // each test range can keep only the middle event.
        var events = new[] { 1.8, 2.0, 2.3 }.Select((s, i) => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("LaunchAngleDegrees", 10.0 + 10 * i), ("CatcherPopTime", TimeSpan.FromSeconds(s)))).ToArray();
        // Facets are built from the events before the screens open; each filter's range then spans
        // the events' values.
        filter.BatterLaunchAngleFilter.CreateFacets(events, false);
        filter.CatcherPopTimeFilter.CreateFacets(events, false);
        filter.BatterLaunchAngleFilter.BeginEdit(); // as the menu does when it opens a screen
        filter.CatcherPopTimeFilter.BeginEdit();
        // Both view models share one state provider.
        var states = new MessageBusDataFilterStateProvider(new MessageBus());

        // The range 15–25 keeps only the 20-degree event.
        TypeRange(new BatterLaunchAngleFilterView { DataContext = new BatterLaunchAngleDataFilterViewModel(states) { Model = filter } }, "15", "25");
        Assert.Equal(new[] { true, false, true }, events.Select(filter.BatterLaunchAngleFilter.IsFiltered).ToArray());

        // The range 1.9–2.1 keeps only the 2.0-second throw.
        TypeRange(new CatcherPopTimeFilterView { DataContext = new CatcherPopTimeDataFilterViewModel(states) { Model = filter } }, "1.9", "2.1");
        Assert.Equal(new[] { true, false, true }, events.Select(filter.CatcherPopTimeFilter.IsFiltered).ToArray());
    }

    // The pop time screen's min box shows a bound at or below the shortest pop time, so that throw stays in the range.
    [AvaloniaFact]
    public void The_pop_time_min_box_shows_a_bound_at_or_below_the_shortest_pop_time()
    {
        // The "Min" parameter selects the lower-bound form of the text.
        var text = CatcherPopTimeFilterView.TimeSpanToSecondsTextConverter.Convert(TimeSpan.FromSeconds(1.9567), typeof(string), "Min", null);

        // 1.9567 becomes 1.95 and not 1.96, so the shown minimum is cut down to two decimals and a
        // throw of exactly the shortest time still falls inside.
        Assert.Equal("1.95", text);
    }

    // The Batter bearing screen lists its range with min and max boxes (it showed the facet's type name), and a range typed in them narrows the filter.
    [AvaloniaFact]
    public void The_batter_bearing_boxes_narrow_its_filter()
    {
        var filter = RangeDataFilterViewModelTests.NewFilter();
        // Bearings of -30, 5 and 30 feet, including negative values, so the boxes must accept a
        // minus sign.
        var events = new[] { -30.0, 5.0, 30.0 }.Select(b => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("BearingFeetHorizontal", b))).ToArray();
        filter.BatterBearingFilter.CreateFacets(events, false);
        filter.BatterBearingFilter.BeginEdit();

        // The range -10 to 10 keeps only the 5-foot event.
        TypeRange(new BatterBearingFilterView { DataContext = new BatterBearingDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus())) { Model = filter } }, "-10", "10");
        Assert.Equal(new[] { true, false, true }, events.Select(filter.BatterBearingFilter.IsFiltered).ToArray());
    }

    // The Hang time screen's Range box reaches its filter: ticking it selects the filter, which then narrows by its range.
    [AvaloniaFact]
    public void The_hang_time_range_box_selects_its_filter()
    {
        var filter = RangeDataFilterViewModelTests.NewFilter();
        // Hang times of 2, 4 and 6 seconds.
        var events = new[] { 2.0, 4.0, 6.0 }.Select(s => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("BallHangTime", TimeSpan.FromSeconds(s)))).ToArray();
        filter.BatterHangTimeFilter.CreateFacets(events, false);
        // The range is narrowed to 3–5 seconds directly on the facet, before any screen exists.
        var facet = (Pelberia.Baseball.Model.DataFilters.RangeFilterFacet<TimeSpan>)filter.BatterHangTimeFilter.AllFacets.Single();
        (facet.Minimum, facet.Maximum) = (TimeSpan.FromSeconds(3), TimeSpan.FromSeconds(5));
        var window = new Window { Content = new BatterHangTimeFilterView { DataContext = new BatterHangTimeDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus())) { Model = filter } } };
        window.Show();
        Dispatcher.UIThread.RunJobs();
        // While the filter is not selected, the narrowed range drops nothing, not even the
        // 2-second event.
        Assert.False(filter.BatterHangTimeFilter.IsFiltered(events[0]));

        // Ticking the screen's only check box must set the filter's IsSelected.
        window.GetVisualDescendants().OfType<CheckBox>().Single().IsChecked = true;
        Assert.True(filter.BatterHangTimeFilter.IsSelected);
        // Once selected, the 3–5 second range keeps only the 4-second event.
        Assert.Equal(new[] { true, false, true }, events.Select(filter.BatterHangTimeFilter.IsFiltered).ToArray());
        window.Close();
    }

    // The pitch-type Velocity and Extension screens list each pitch type's ranges with min and max boxes; a range typed
    // in the All row's boxes narrows the filter.
    [AvaloniaFact]
    public void The_pitch_type_velocity_and_extension_boxes_narrow_their_filters()
    {
        // The velocity screen reads its unit from this service, so it must be registered before
        // the view is built.
        Locator.CurrentMutable.RegisterConstant<ILocalizationService>(new UsaLocalizationService());
        var filter = RangeDataFilterViewModelTests.NewFilter();
        // All three events are four-seam fastballs at 80, 88 and 95 mph, with extensions of 5.5,
        // 6.2 and 6.9 feet.
        var events = new[] { (80.0, 5.5), (88.0, 6.2), (95.0, 6.9) }.Select(v => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("PitchType", PitchType.FastballFourSeam), ("Speed", v.Item1), ("ExtensionFeet", v.Item2))).ToArray();
        filter.PitchTypeVelocityFilter.CreateFacets(events, false);
        filter.PitchTypeExtensionFeetFilter.CreateFacets(events, false);
        filter.PitchTypeVelocityFilter.BeginEdit();
        filter.PitchTypeExtensionFeetFilter.BeginEdit();
        var states = new MessageBusDataFilterStateProvider(new MessageBus());

        // The range 85–90 mph keeps only the 88 mph pitch.
        TypeRange(new PitchTypeVelocityFilterView { DataContext = new PitchTypeVelocityDataFilterViewModel(states, new MessageBusLocalizationStateProvider(new MessageBus()), new UsaLocalizationService()) { Model = filter } }, "85", "90");
        Assert.Equal(new[] { true, false, true }, events.Select(filter.PitchTypeVelocityFilter.IsFiltered).ToArray());

        // The range 6–6.5 feet keeps only the 6.2-foot extension.
        TypeRange(new PitchTypeExtensionFeetFilterView { DataContext = new PitchTypeExtensionFeetDataFilterViewModel(states) { Model = filter } }, "6", "6.5");
        Assert.Equal(new[] { true, false, true }, events.Select(filter.PitchTypeExtensionFeetFilter.IsFiltered).ToArray());
    }

    // The Release side screen (its markup is PitcherFilterView.axaml) lists each pitch type's ranges with min and max boxes.
    [AvaloniaFact]
    public void The_pitch_type_release_side_boxes_narrow_their_filter()
    {
        Locator.CurrentMutable.RegisterConstant<ILocalizationService>(new UsaLocalizationService());
        var filter = RangeDataFilterViewModelTests.NewFilter();
        // Release sides of -30, -20 and -10 inches, all negative.
        var events = new[] { -30.0, -20.0, -10.0 }.Select(v => FakeOf.Create<IMultiGameAtBatEvent>(
            ("AtBatEventType", AtBatEventType.Pitch), ("PitchType", PitchType.FastballFourSeam), ("ReleasePositionInchesHorizontal", v))).ToArray();
        filter.PitchTypeReleaseSideFilter.CreateFacets(events, false);
        filter.PitchTypeReleaseSideFilter.BeginEdit();

        // The range -25 to -15 keeps only the -20 inch release.
        TypeRange(new PitchTypeReleaseSideFilterView { DataContext = new PitchTypeReleaseSideDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus())) { Model = filter } }, "-25", "-15");
        Assert.Equal(new[] { true, false, true }, events.Select(filter.PitchTypeReleaseSideFilter.IsFiltered).ToArray());
    }

    // With the settings' speed unit at KPH the Velocity screen shows its bounds in km/h and takes typed km/h.
    [AvaloniaFact]
    public void The_pitch_type_velocity_boxes_show_and_take_the_settings_unit()
    {
        Locator.CurrentMutable.RegisterConstant<ILocalizationService>(new UsaLocalizationService());
        // Gets the converters' own nonpublic static localization service, so the unit change here
        // reaches the screen's converters.
        var localization = (ILocalizationService)typeof(Pelberia.Baseball.App.Converters).GetProperty("Localization", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.GetValue(null)!;
        localization.MeasureVelocity = MeasureVelocity.KPH;
        // The unit is static state shared with other tests, so the finally block puts it back to
        // MPH.
        try
        {
            var filter = RangeDataFilterViewModelTests.NewFilter();
            var events = new[] { 80.0, 88.0, 95.0 }.Select(v => FakeOf.Create<IMultiGameAtBatEvent>(
                ("AtBatEventType", AtBatEventType.Pitch), ("PitchType", PitchType.FastballFourSeam), ("Speed", v))).ToArray();
            filter.PitchTypeVelocityFilter.CreateFacets(events, false);
            filter.PitchTypeVelocityFilter.BeginEdit();
            var view = new PitchTypeVelocityFilterView { DataContext = new PitchTypeVelocityDataFilterViewModel(new MessageBusDataFilterStateProvider(new MessageBus()), new MessageBusLocalizationStateProvider(new MessageBus()), localization) { Model = filter } };

            var window = new Window();
            window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
            window.Content = view;
            window.Show();
            Dispatcher.UIThread.RunJobs();
            // The bounds from 80 and 95 mph show as 129 and 153: 80 × 1.609344 ≈ 128.7 and 95 ×
            // 1.609344 ≈ 152.9, each rounded to a whole km/h.
            Assert.Equal(new[] { "129", "153" }, view.GetVisualDescendants().OfType<TextBoxRegex>().Take(2).Select(b => b.Text).ToArray());
            // The view is taken out of this window before TypeRange places it in a new one, since
            // a control can have only one visual parent.
            window.Content = null;
            window.Close();

            // Typed values are km/h: 135–145 keeps the 88 mph pitch (about 141.6 km/h) and drops
            // 80 and 95 mph.
            TypeRange(view, "135", "145");
            Assert.Equal(new[] { true, false, true }, events.Select(filter.PitchTypeVelocityFilter.IsFiltered).ToArray());
        }
        finally
        {
            localization.MeasureVelocity = MeasureVelocity.MPH;
        }
    }

    /// <summary>
    /// Hosts the screen in a new Fluent-themed window and runs the UI jobs so its template is
    /// applied. It then checks the number of range boxes, types min and max into the first two, and
    /// closes the window.
    /// </summary>
    internal static void TypeRange(Control view, string min, string max)
    {
        var window = new Window();
        window.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        window.Content = view;
        window.Show();
        Dispatcher.UIThread.RunJobs();
        var boxes = view.GetVisualDescendants().OfType<TextBoxRegex>().ToArray();
        Assert.Equal(view is PitchTypeVelocityFilterView or PitchTypeExtensionFeetFilterView or PitchTypeReleaseSideFilterView ? 4 : 2, boxes.Length); // the pitch-type screens: the All and All (excluding unknown) rows
        // Zip stops at the two texts, so on the four-box pitch-type screens only the All row's
        // boxes are filled.
        foreach (var (box, text) in boxes.Zip(new[] { min, max }))
        {
            box.Text = text;
            // Raising LostFocus after setting the text makes the box commit its value as it would
            // when the user leaves it.
            box.RaiseEvent(new RoutedEventArgs(InputElement.LostFocusEvent));
        }
        window.Close();
    }
}

/*
 * Supplies the converters a time-span range slider binds to, and keeps a summary text block clear
 * of the list box's vertical scroll bar. The converters wrap a range facet in a view model, format
 * times, convert times to minutes and back, and turn a selected range into margins for the
 * highlighted band. The constructor waits for the list box's first ScrollViewer, then resets the
 * text block's margin whenever the scroll bar maximum changes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Threading;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls.Converters;
using Pelberia.Views;
using Splat;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitchTypeTiltFilterView : NavigationViewBase<PitchTypeTiltDataFilterViewModel>
{
    private const double _rightMarginWithVerticalScroll = 83;
    private const double _rightMarginWithoutVerticalScroll = 73;
    private const double _bottomMarginWithoutVerticalScroll = 8;
    public static IValueConverter FacetViewModelConverter { get; } =
        new FuncValueConverter<RangeFilterFacet<TimeSpan>?, TimeSpanRangeFacetViewModel?>
        (value =>
        {
            if (value == null)
                return null;
            return new TimeSpanRangeFacetViewModel(value);
        });
    public static IValueConverter TimeSpanToTextConverter { get; } =
        new FuncValueConverter<TimeSpan, string?>(value =>
            value != TimeSpan.Zero ? value.ToString(@"h\:mm") : "--");
    public static IMultiValueConverter TimeSpanRangeSliderMarginConverter { get; } =
        new FuncValuesConverter<double, TimeSpan, TimeSpan, TimeSpan, TimeSpan, Thickness>((maxWidth, totalMin, localMin, localMax, totalMax) =>
            TimeSpanToThickness(totalMax, totalMin, localMin, localMax, maxWidth));
    public static IValueConverter TimeSpanToMinutesConverter { get; } =
        new TwoWayFuncValueConverter<TimeSpan, double>(
            value => value.TotalMinutes,
            TimeSpan.FromMinutes);
    private ListBox tiltListBox = null!;
    private TextBlock AVGTextBlock = null!;

    private void InitializeComponent()
    {
        Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        tiltListBox = this.FindControl<ListBox>("tiltListBox")!;
        AVGTextBlock = this.FindControl<TextBlock>("AVGTextBlock")!;
    }

    public PitchTypeTiltFilterView()
    {
        InitializeComponent();

        var subs = new CompositeDisposable();
        _ = tiltListBox
            .GetObservable(ListBox.ScrollProperty)
            .OfType<ScrollViewer>()
            .Take(1)
            .Subscribe(scrollViewer =>
            {
                _ = scrollViewer
                    .GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                    .Subscribe(barMaximum =>
                    {
                        // A positive vertical maximum means the content is taller than the
                        // viewport, so a scroll bar takes space and the wider right margin is
                        // used.
                        AVGTextBlock.Margin = new Thickness(0, 8, barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, _bottomMarginWithoutVerticalScroll);
                    });
            });
        _ = Observable
            .FromEventPattern(tiltListBox, "DetachedFromLogicalTree")
            .Take(1)
            .Subscribe(_ => subs.Dispose());
    }
    private static Thickness TimeSpanToThickness(TimeSpan totalMaxTimeSpan, TimeSpan totalMinTimeSpan, TimeSpan localMinTimeSpan, TimeSpan localMaxTimeSpan, double maxWidth)
    {
        var totalMaxTicks = (double)totalMaxTimeSpan.Ticks;
        var totalMinTicks = (double)totalMinTimeSpan.Ticks;
        var localMinTicks = (double)localMinTimeSpan.Ticks;
        var localMaxTicks = (double)localMaxTimeSpan.Ticks;

        //fixed item width
        const double itemWidth = 40;

        var totalRange = totalMaxTicks - totalMinTicks;
        // An empty or inverted range yields zero margins, which also avoids dividing by zero.
        if (totalRange <= 0 || localMinTicks > localMaxTicks)
            return new Thickness();

        // Each margin is that end's share of the total range times the width; total 0–60 min,
        // local 15–30, width 200 gives left 50 and right 100.
        var leftMargin = (localMinTicks - totalMinTicks) / totalRange * maxWidth;
        var rightMargin = (totalMaxTicks - localMaxTicks) / totalRange * maxWidth;

        if (leftMargin < 0)
            leftMargin = 0;
        if (rightMargin < 0)
            rightMargin = 0;

        // Keeps at least 40 units for the band: a range touching one end grows inward, and a
        // single point such as 30–30 of 0–60 at width 200 (left 100, right 100) gets right reduced
        // to 60.
        if (maxWidth - rightMargin - leftMargin < itemWidth)
        {
            if (leftMargin == 0)
                rightMargin = maxWidth - itemWidth;
            else if (rightMargin == 0 || leftMargin + itemWidth > maxWidth)
                leftMargin = maxWidth - rightMargin - itemWidth;
            else if (Math.Abs(localMinTicks - localMaxTicks) > 0.001)
                rightMargin = maxWidth - leftMargin - itemWidth;
            else if (localMinTicks == localMaxTicks)
                rightMargin -= itemWidth;
        }

        return new Thickness(leftMargin, 0, rightMargin, 0);
    }
    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Clicking moves keyboard focus to the view itself.
        Focus();
    }
}

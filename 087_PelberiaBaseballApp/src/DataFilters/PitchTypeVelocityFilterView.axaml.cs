using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Input;
using ReactiveUI;
using Splat;
using static Pelberia.Baseball.App.Converters;
using Pelberia.Baseball.Core.Services.StateProvider.Localization;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls.Converters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitchTypeVelocityFilterView : NavigationViewBase<PitchTypeVelocityDataFilterViewModel>
{
    private static readonly double FloatingPointPrecision = 0.001;

    public static IValueConverter PitchTypeName { get; } =
        new FuncValueConverter<FilterPitchTypeOptions, string>(value => Converters.Localization.Localize(value, true));

    public static IValueConverter MeasureVelocityTextConverter { get; } =
        new FuncValueConverter<MeasureVelocity, string>(
            value => value switch
            {
                MeasureVelocity.MPH => Master.MPH,
                MeasureVelocity.KPH => Master.KPH,
                _ => string.Empty
            });

    public static IValueConverter FacetViewModelConverter { get; } = new FuncValueConverter<RangeFilterFacet<double>, VelocityFacetViewModel>(
        value => value is null ? null : new VelocityFacetViewModel(Converters.Localization, Locator.Current.GetService<ILocalizationStateProvider>(), value));

    public static IValueConverter AverageFormatVeloFilterConverter { get; } = new FuncValueConverter<double, string>(
        value => value == 0 ? "--" : value.ToString("F1"));

    /// <summary>
    /// Zero shows as "--" and "--" reads back as zero. Any other text goes through double.Parse.
    /// </summary>
    public static IValueConverter VelocityTextConverter { get; } = new TwoWayFuncValueConverter<double, string>(
        value => value != 0 ? value.ToString() : "--",
        value => value == "--" ? 0 : double.Parse(value));

    /// <summary>
    /// The delete marker shows only for a facet of this group, in delete mode, and never on the
    /// first range.
    /// </summary>
    public static IMultiValueConverter RangeGroupDeleteMode { get; } = new FuncValuesConverter<RangeFilterFacet<double>, PitchTypeFilterFacetGroup<double>, bool, bool, bool>(
        (model, group, isInDeleteMode, isNotFirst) => model is not null && group is not null && model.Parent == group && isInDeleteMode && isNotFirst);

    public static IMultiValueConverter RangeSliderMarginConverter { get; } = new FuncValuesConverter<double, double, double, double, double, Thickness>(
        (maxWidth, totalMin, localMin, localMax, totalMax) => GetThickness(totalMax, totalMin, localMin, localMax, maxWidth));

    private const double _rightMarginWithVerticalScroll = 53.0;
    private const double _rightMarginWithoutVerticalScroll = 43.0;

    public PitchTypeVelocityFilterView()
    {
        InitializeComponent();
        
        var subs = new CompositeDisposable();
        ListRoot.GetObservable(ListBox.ScrollProperty)
            .OfType<ScrollViewer>()
            .Take(1)
            .Subscribe(scrollViewer => scrollViewer.GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                .Subscribe(barMaximum =>
                {
                    // ScrollBarMaximum.Y above zero means the list overflows and a vertical bar is
                    // showing, so the AVG header moves left to stay over the row values.
                    AVGTextBlock.Margin = new Thickness(0, 0,
                        barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, 0);
                })
            );
        Observable.FromEventPattern(ListRoot, "DetachedFromLogicalTree").Take(1).Subscribe(_ => subs.Dispose());
    }

    /// <summary>
    /// Clicking the background takes focus off any text box being edited.
    /// </summary>
    private void InputElement_OnPointerPressed(object sender, PointerPressedEventArgs e) => Focus();

    private static Thickness GetThickness(double totalMax, double totalMin, double localMin, double localMax,
        double maxWidth)
    {
        const double minSliderSize = 40;
        var total = totalMax - totalMin;
        // An empty or inverted span gives a zero margin instead of dividing by zero.
        if(total <= 0 || localMin > localMax)
        {
            return new Thickness();
        }

        // Margins place the selected range inside the track: left and right offsets scale by
        // maxWidth over the full span. With span 60–100, range 70–90 and width 200: (50, 0, 50,
        // 0), leaving 100 for the range.
        double leftOffset = (localMin - totalMin) / total * maxWidth;
        double rightOffset = (totalMax - localMax) / total * maxWidth;
        if(leftOffset < 0)
        {
            leftOffset = 0;
        }
        
        if(rightOffset < 0)
        {
            rightOffset = 0;
        }
        
        // The range keeps at least minSliderSize (40) width, taken from whichever side has room.
        if(maxWidth - rightOffset - leftOffset < minSliderSize)
        {
            if(leftOffset == 0)
            {
                rightOffset = maxWidth - minSliderSize;
            }
            else if(rightOffset == 0 || leftOffset + minSliderSize > maxWidth)
            {
                leftOffset = maxWidth - rightOffset - minSliderSize;
            }
            else
            {
                // Min and max differ by more than the tolerance, so the range is anchored at its
                // left edge. Values within tolerance but not exactly equal are left as computed.
                if(Math.Abs(localMin - localMax) > FloatingPointPrecision)
                {
                    rightOffset = maxWidth - leftOffset - minSliderSize;
                }
                else if(localMin == localMax)
                {
                    rightOffset -= minSliderSize;
                }
            }
        }
        
        return new Thickness(leftOffset, 0, rightOffset, 0);
    }
}

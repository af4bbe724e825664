/*
 * Shows a pitch-type time-to-home-plate filter loaded from XAML, with converters that wrap double
 * range facets in view models and format times as seconds. The constructor waits for the list
 * box's scroll viewer, then keeps the average label's right margin matched to whether vertical
 * scrolling is possible.
 */
using Avalonia.Markup.Xaml;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data.Converters;
using Avalonia.Input;
using static Pelberia.Baseball.App.Converters;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitchTypeTimeToHomePlateFilterView
    : NavigationViewBase<PitchTypeTimeToHomePlateDataFilterViewModel>
{
    private global::Avalonia.Controls.TextBlock AVGTextBlock;
    private global::Avalonia.Controls.ListBox listBox;

    /// <summary>
    /// Loads the XAML and finds the named controls, which the constructor uses straight after this
    /// call.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        AVGTextBlock = this.FindControl<global::Avalonia.Controls.TextBlock>("AVGTextBlock");
        listBox = this.FindControl<global::Avalonia.Controls.ListBox>("listBox");
    }

    private const double _rightMarginWithVerticalScroll = 83;
    private const double _rightMarginWithoutVerticalScroll = 73;
    private const double _bottomMarginWithoutVerticalScroll = 8;

    /// <summary>
    /// Each conversion builds a new view model around the facet.
    /// </summary>
    public static IValueConverter FacetViewModelConverter { get; } =
        new FuncValueConverter<RangeFilterFacet<double>, DoubleFractionalDigitalRangeFacetViewModel>(
            value =>
            {
                return new DoubleFractionalDigitalRangeFacetViewModel(value);
            });

    public static IValueConverter TimeSpanToSecondTextConverter { get; } =
        new FuncValueConverter<TimeSpan, string>(value =>
        {
            // Zero shows as "--"; other values keep only seconds and hundredths, so 1.35 s reads
            // "1.35".
            return value == TimeSpan.Zero ? "--" : value.ToString("s\\.ff");
        });

    public PitchTypeTimeToHomePlateFilterView()
    {
        InitializeComponent();

        var subs = new CompositeDisposable();

        // OfType drops null values, and Take(1) hooks only the first scroll viewer the list box
        // reports.
        listBox!.GetObservable(ListBox.ScrollProperty)
            .OfType<ScrollViewer>()
            .Take(1)
            .Subscribe(scrollViewer =>
            {
                scrollViewer.GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                    .Subscribe(barMaximum =>
                    {
                        // A positive vertical maximum means the content overflows: Y = 120 gives
                        // margin (0, 8, 83, 8), and Y = 0 gives (0, 8, 73, 8).
                        AVGTextBlock!.Margin = new Thickness(0, _bottomMarginWithoutVerticalScroll,
                            barMaximum.Y > 0
                                ? _rightMarginWithVerticalScroll
                                : _rightMarginWithoutVerticalScroll, _bottomMarginWithoutVerticalScroll);
                    });
            });

        Observable.FromEventPattern(listBox!, "DetachedFromLogicalTree")
            .Take(1)
            .Subscribe(_ =>
            {
                subs.Dispose();
            });
    }
    
    /// <summary>
    /// A pointer press moves keyboard focus onto the view.
    /// </summary>
    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        Focus();
    }
}

/*
 * Avalonia view for a pitch-type vertical release angle filter that loads its XAML layout, finds
 * its named controls and keeps the average text block's right margin matched to whether the list
 * box shows a vertical scroll bar. It also moves focus to the view on pointer press and exposes a
 * converter that wraps range facets in view models.
 */
using Avalonia.Markup.Xaml;
using System;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Pelberia.Baseball.Core.ViewModels.DataFilters;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitchTypeVerticalReleaseAngleFilterView : NavigationViewBase<PitchTypeVerticalReleaseAngleDataFilterViewModel>
{
    private global::Avalonia.Controls.TextBlock AVGTextBlock;
    private global::Avalonia.Controls.ListBox listBox;

    /// <summary>
    /// The constructor needs this to run first, because it reads listBox, which is only set here.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        AVGTextBlock = this.FindControl<global::Avalonia.Controls.TextBlock>("AVGTextBlock");
        listBox = this.FindControl<global::Avalonia.Controls.ListBox>("listBox");
    }

    /// <summary>
    /// The extra 10 units of right margin make room for the vertical scroll bar.
    /// </summary>
    private const double _rightMarginWithVerticalScroll = 51d;
    private const double _rightMarginWithoutVerticalScroll = 41d;

    public PitchTypeVerticalReleaseAngleFilterView()
    {
        InitializeComponent();
        var subs = new System.Reactive.Disposables.CompositeDisposable();

        // OfType skips null values and Take(1) keeps only the first scroll viewer; a
        // ScrollBarMaximum.Y of 120 gives a margin of 51, and 0 gives 41.
        listBox.GetObservable(ListBox.ScrollProperty)
            .OfType<ScrollViewer>()
            .Take(1)
            .Subscribe(
                scrollViewer => scrollViewer.GetObservable(ScrollViewer.ScrollBarMaximumProperty).Subscribe(
                    barMaximum => this.AVGTextBlock.Margin = new Thickness(0, 0, barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, 0)
                )
            );

        Observable.FromEventPattern(listBox, nameof(listBox.DetachedFromLogicalTree))
            .Take(1)
            .Subscribe(_ => subs.Dispose());
    }

    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e) => this.Focus();
    /// <summary>
    /// A null facet converts to null; any other facet gets a new view model on each conversion.
    /// </summary>
    public static IValueConverter FacetViewModelConverter { get; } = new FuncValueConverter<RangeFilterFacet<double>, DoubleFractionalDigitalRangeFacetViewModel>(value =>
    {
        if (value is null) return default;
        return new DoubleFractionalDigitalRangeFacetViewModel(value);
    });
}

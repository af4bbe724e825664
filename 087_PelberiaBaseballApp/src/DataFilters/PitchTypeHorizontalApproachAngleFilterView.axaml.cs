/*
 * Loads the filter view's XAML and shifts the average text block's right margin depending on
 * whether the list box can scroll vertically. The subscription that tracks the scroll bar lives in
 * a composite disposable, which is released when the list box leaves the logical tree.
 */
using Avalonia.Markup.Xaml;
using System;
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
using Pelberia.Views;

namespace Pelberia.Baseball.App.DataFilters;

public sealed partial class PitchTypeHorizontalApproachAngleFilterView : NavigationViewBase<PitchTypeHorizontalApproachAngleDataFilterViewModel>
{
    private global::Avalonia.Controls.TextBlock AVGTextBlock;
    private global::Avalonia.Controls.ListBox listBox;
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
        AVGTextBlock = this.FindControl<global::Avalonia.Controls.TextBlock>("AVGTextBlock");
        listBox = this.FindControl<global::Avalonia.Controls.ListBox>("listBox");
    }

    private const double _rightMarginWithVerticalScroll = 80.0;
    private const double _rightMarginWithoutVerticalScroll = 70.0;
    private const double _bottomMarginWithoutVerticalScroll = 8.0;

    public PitchTypeHorizontalApproachAngleFilterView()
    {
        InitializeComponent();

        var subs = new CompositeDisposable();
        // Only the first ScrollViewer is tracked. A scroll bar maximum Y of 120 means the content
        // overflows vertically, so the right margin becomes 80; a maximum Y of 0 gives 70.
        listBox.GetObservable(ListBox.ScrollProperty)
            .OfType<ScrollViewer>()
            .Take(1)
            .Subscribe(scrollViewer =>
                subs.Add(scrollViewer.GetObservable(ScrollViewer.ScrollBarMaximumProperty)
                    .Subscribe(barMaximum =>
                        AVGTextBlock.Margin = new Thickness(0, _bottomMarginWithoutVerticalScroll, barMaximum.Y > 0 ? _rightMarginWithVerticalScroll : _rightMarginWithoutVerticalScroll, _bottomMarginWithoutVerticalScroll))));

        // Disposing the subscriptions on detach ends the scroll bar subscription, and it happens
        // only once.
        Observable.FromEventPattern(listBox, "DetachedFromLogicalTree")
            .Take(1)
            .Subscribe(_ => subs.Dispose());
    }

    /// <summary>
    /// A null facet maps to a null view model.
    /// </summary>
    public static IValueConverter FacetViewModelConverter { get; } =
        new FuncValueConverter<RangeFilterFacet<double>?, DoubleFractionalDigitalRangeFacetViewModel?>(
            value => value is null ? null : new(value));

    private void InputElement_OnPointerPressed(object? sender, PointerPressedEventArgs e) => Focus();
}
